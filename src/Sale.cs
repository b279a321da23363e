/*
 * Maps a sale to stored procedures through Database.Execute. Date and Time travel as text: Add
 * sends their ToString output and GetById rebuilds them with Date.Parse and Time.Parse, so the two
 * forms must round-trip. A Sale keeps no member. Add takes the Member as an argument, and
 * GetMember finds it again by rereading the sale row for its MemberId. GetSales returns the raw
 * filtered table, and ToString formats a sale as labelled lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Process;

namespace Log
{
    public class Sale
    {
        /// <summary>
        /// A decimal read from result rows as decimal, without the int cast the other entities use.
        /// It is 0 until Add or GetById sets it, and SaleLineItem.Add sends it as the parent id.
        /// </summary>
        private decimal _SaleId;
        public decimal SaleId
        {
            get { return _SaleId; }
        }

        private Date _Date;
        public Date Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        private Time _Time;
        public Time Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        private decimal _Cost;
        public decimal Cost
        {
            get { return _Cost; }
            set { _Cost = value; }
        }

        private decimal _Discount;
        public decimal Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        public static Exception Add(Database Database, Sale Sale, Member Member)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Date and Time are called without a null check, so both must be set, and Member must
            // be non-null too.
            parameters.Add(new SqlParameter("@Date", Sale.Date.ToString()));
            parameters.Add(new SqlParameter("@Time", Sale.Time.ToString()));
            parameters.Add(new SqlParameter("@Cost", Sale.Cost));
            parameters.Add(new SqlParameter("@Discount", Sale.Discount));
            parameters.Add(new SqlParameter("@MemberId", Member.MemberId));

            CommandResult Result = Database.Execute("AddNewSale", CommandType.StoredProcedure, true, parameters);

            // The new SaleId is taken only when exactly one row comes back. Otherwise it keeps its
            // old value, and line items added afterwards would carry that value.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                        Sale._SaleId = Result.DataTable.Rows[0].Field<decimal>("SaleId");

            return Result == null ? null : Result.Exception;
        }

        public static Exception Remove(Database Database, Sale Sale)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleId", Sale.SaleId));

            // Removes the sale by id only; nothing here touches the sale's line items first.
            CommandResult Result = Database.Execute("DeleteSale", CommandType.StoredProcedure, false, parameters);

            return Result == null ? null : Result.Exception;
        }

        public static Sale GetById(Database Database, decimal SaleId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleId", SaleId));

            CommandResult Result = Database.Execute("GetSales", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        Sale Sale = new Sale();
                        Sale._SaleId = Result.DataTable.Rows[0].Field<decimal>("SaleId");
                        Sale.Cost = Result.DataTable.Rows[0].Field<decimal>("Cost");
                        Sale.Discount = Result.DataTable.Rows[0].Field<decimal>("Discount");
                        // Date.Parse and Time.Parse receive the stored text, and a DBNull column
                        // reaches them as null.
                        Sale.Date = Date.Parse(Result.DataTable.Rows[0].Field<string>("Date"));
                        Sale.Time = Time.Parse(Result.DataTable.Rows[0].Field<string>("Time"));

                        return Sale;
                    }

            return null;
        }

        public Member GetMember(Database Database)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleId", this.SaleId));

            CommandResult Result = Database.Execute("GetSales", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        // Field<int> throws if MemberId is DBNull; if the row is missing, null is
                        // returned before Member.GetMemberById is called.
                        int MemberId = Result.DataTable.Rows[0].Field<int>("MemberId");

                        return Member.GetMemberById(Database, MemberId);
                    }

            return null;
        }

        public static DataTable GetSales(Database Database, decimal SaleId, decimal MemberId, Process.Gender Gender = null, string CardId = null, string FirstName = null, string LastName = null, Date StartDate = null, Date DateOut = null)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (SaleId != 0) parameters.Add(new SqlParameter("@SaleId", SaleId));
            if (MemberId != 0) parameters.Add(new SqlParameter("@MemberId", MemberId));
            if (Gender != null) parameters.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
            if (CardId != null && CardId != "") parameters.Add(new SqlParameter("@CardId", CardId));
            if (FirstName != null && FirstName != "") parameters.Add(new SqlParameter("@FirstName", FirstName));
            if (LastName != null && LastName != "") parameters.Add(new SqlParameter("@LastName", LastName));
            if (StartDate != null) parameters.Add(new SqlParameter("@StartDate", StartDate.ToString()));
            if (DateOut != null) parameters.Add(new SqlParameter("@DateOut", DateOut.ToString()));

            CommandResult Result = Database.Execute("GetSales", CommandType.StoredProcedure, true, parameters);
            return Result == null ? null : Result.DataTable;
        }

        public override string ToString()
        {
            string str = "";

            // The null-conditional calls leave the value blank for an unset Date or Time, so a new
            // Sale still prints. Lines are joined with CRLF in the order date, time, discount,
            // cost.
            str += "تاریخ : " + this.Date?.ToString();
            str += "\r\nساعت : " + this.Time?.ToString();
            str += "\r\nتخفیف : " + this.Discount.ToString();
            str += "\r\nپرداخت : " + this.Cost.ToString();

            return str;
        }
    }
}
