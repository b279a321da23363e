/*
 * Maps cost records to stored procedures run through Database.Execute. Add, Edit and Remove send a
 * cost with its cost center and account, GetById and the two instance lookups read single rows
 * from GetCosts, and GetCosts returns a filtered table. Each method builds a SqlParameter list,
 * runs one procedure and reads the first row only when exactly one row came back. Write methods
 * return the result's Exception, so null means no error was reported; read methods return null
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Process;

namespace Log
{
    public class Cost
    {

        // PRIVATE ATTRIBUTES
        private int _CostId;
        private Date _Date;
        private decimal _Price;
        private string _Description;


        // PUBLIC ATTRIBUTES
        public int CostId { get { return _CostId; } }
        public Date Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        public decimal Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }


        // STATIC METHODS
        public static Exception Add(Database Database, Cost Cost, CostCenter CostCenter, Account Account)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@CostCenterId", CostCenter.CostCenterId));
            l.Add(new SqlParameter("@AccountId", Account.AccountId));
            // Date is sent as its string form; a null Date throws here before any call is made.
            l.Add(new SqlParameter("@Date", Cost.Date.ToString()));
            l.Add(new SqlParameter("@Cost", Cost.Price));
            l.Add(new SqlParameter("@Description", Cost.Description));
            CommandResult r = Database.Execute("AddNewCost", CommandType.StoredProcedure, true, l);
            
            // The id is taken only when exactly one row came back, otherwise _CostId keeps its old
            // value. AddNewCost returns CostId typed as decimal, so it is read as decimal and
            // narrowed to int.
            if(r != null && r.Exception == null &&
                r.DataTable != null && r.DataTable.Rows.Count == 1)
                Cost._CostId = (int)r.DataTable.Rows[0].Field<decimal>("CostId");

            return r != null ? r.Exception : null;      // Return exception
        }
        public static Exception Edit(Database Database, Cost Cost, CostCenter CostCenter, Account Account)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            // CostId must come from an earlier Add or GetById; on a fresh Cost it is 0.
            l.Add(new SqlParameter("@CostId", Cost.CostId));
            l.Add(new SqlParameter("@CostCenterId", CostCenter.CostCenterId));
            l.Add(new SqlParameter("@AccountId", Account.AccountId));
            l.Add(new SqlParameter("@Date", Cost.Date.ToString()));
            l.Add(new SqlParameter("@Cost", Cost.Price));
            l.Add(new SqlParameter("@Description", Cost.Description));
            CommandResult r = Database.Execute("EditCost", CommandType.StoredProcedure, false, l);
            return r != null ? r.Exception : null;      // Return exception
        }
        public static Exception Remove(Database Database, Cost Cost)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@CostId", Cost.CostId));
            CommandResult r = Database.Execute("DeleteCost", CommandType.StoredProcedure, false, l);
            return r != null ? r.Exception : null;      // Return exception
        }
        public static Cost GetById(Database Database, int Id)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@CostId", Id));

            // Zero or several rows, an error or no result all give null, so the caller cannot tell
            // a missing id from a failed query.
            CommandResult r = Database.Execute("GetCosts", CommandType.StoredProcedure, true, l);

            if (r != null && r.Exception == null && r.DataTable != null
                && r.DataTable.Rows.Count == 1)
            {

                Cost Cost = new Cost();

                // Here GetCosts returns CostId typed as int, unlike the decimal id read in Add;
                // Field<T> throws if the column type differs.
                Cost._CostId = r.DataTable.Rows[0].Field<int>("CostId");
                Cost._Date = Process.Date.Parse(r.DataTable.Rows[0].Field<string>("Date"));
                Cost._Description = r.DataTable.Rows[0].Field<string>("Description");
                Cost._Price = r.DataTable.Rows[0].Field<decimal>("Cost");

                return Cost;
            }

            return null;
        }
        /// <summary>
        /// Runs GetCosts again for this cost's id to read its CostCenterId, then loads that center
        /// with a second query through CostCenter.GetById; returns null if the cost row is not
        /// found exactly once.
        /// </summary>
        public CostCenter GetCostCenter(Database Database)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@CostId", _CostId));

            CommandResult r = Database.Execute("GetCosts", CommandType.StoredProcedure, true, l);

            if (r != null && r.Exception == null && r.DataTable != null
                && r.DataTable.Rows.Count == 1)
            {
                int CostCenterId = r.DataTable.Rows[0].Field<int>("CostCenterId");
                return CostCenter.GetById(Database, CostCenterId);
            }

            return null;
        }
        /// <summary>
        /// Same two-step lookup as GetCostCenter, reading AccountId and loading it through
        /// Account.GetById.
        /// </summary>
        public Account GetAccount(Database Database)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@CostId", _CostId));

            CommandResult r = Database.Execute("GetCosts", CommandType.StoredProcedure, true, l);

            if (r != null && r.Exception == null && r.DataTable != null
                && r.DataTable.Rows.Count == 1)
            {
                int AccountId = r.DataTable.Rows[0].Field<int>("AccountId");
                return Account.GetById(Database, AccountId);
            }

            return null;
        }
        public static DataTable GetCosts(Database Database,
            int CostId = 0, Date StartDate = null, Date DateOut = null,
            Account Account = null, CostCenter CostCenter = null, string Keyword = null)
        {
            List<SqlParameter> l = new List<SqlParameter>();

            // Each filter is added only when set: CostId 0, a null or invalid date, a null account
            // or center and a null or empty keyword all leave that parameter out, and with no
            // filters the procedure runs with an empty list.
            if (CostId != 0)
                l.Add(new SqlParameter("@CostId", CostId));

            if (StartDate != null && StartDate.IsValid())
                l.Add(new SqlParameter("@StartDate", StartDate.ToString()));

            if (DateOut != null && DateOut.IsValid())
                l.Add(new SqlParameter("@DateOut", DateOut.ToString()));

            if (Account != null)
                l.Add(new SqlParameter("@AccountId", Account.AccountId));

            if (CostCenter != null)
                l.Add(new SqlParameter("@CostCenterId", CostCenter.CostCenterId));

            if(Keyword != null && Keyword != "")
                l.Add(new SqlParameter("@Keyword", Keyword));

            CommandResult r = Database.Execute("GetCosts", CommandType.StoredProcedure, true, l);
            // Only the table is passed back; any Exception in the result is not returned from
            // here.
            return r != null ? r.DataTable : null;
        }
        public override string ToString()
        {
            // The three labelled parts are appended in order; Date?.ToString() leaves just the
            // label when Date is null.
            string s = "";
            s += "تاریخ : " + Date?.ToString();
            s += "مبلغ : " + Price.ToString();
            s += "توضیحات : " + Description;
            return s;
        }

    }
}
