/*
 * Represents one money transaction tied to a member and an account (amount, date, time, direction
 * and description) and saves, changes, deletes and looks it up through stored procedures. Add and
 * Edit send the fields and keep the object's read-only id and account id in step with what was
 * written. GetById rebuilds an object from one row. GetTransactions, GetTotalPayments and
 * GetTotalReceipts run filtered or total queries. At the database, direction is a bool that is
 * true for Payment, while the extra All value only means no filter.
 */
using Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Log 
{
    public class Transaction
    {
        /// <summary>
        /// Payment and Receipt are stored as one bool, true for Payment. All exists only as the
        /// no-filter value for GetTransactions; Add or Edit given All would send false, the same as
        /// Receipt.
        /// </summary>
        public enum Transaction_Type
        {
              Payment =0
            , Receipt =1
            , All
        }

        #region Fields :

        decimal _transactionId;
        int _price;
        /// <summary>
        /// Read-only outside the class. It is set by Add and Edit from the Account passed in and by
        /// GetById from the row, so GetAccount on a new, unsaved transaction asks for account 0.
        /// </summary>
        int _AccountId;
        Date _date;
        Process.Time _time;
        Transaction_Type _type;
        string _Description;

        #endregion

        #region Properties :

        public decimal TransactionId
        {
            get { return _transactionId; }
        }

        public int AccountId
        {
            get { return _AccountId; }
        }

        public int Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public Date Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public Process.Time Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public Transaction_Type Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        #endregion

        #region Methods Static : 
        /// <summary>
        /// Member, User and Account are all required. Time goes as ToShortString rather than
        /// ToString, which Date uses, and Type goes as the bool result of the Payment test.
        /// </summary>
        public static Exception Add(Database Database, Transaction Transaction, Member Member, User User, Account Account)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@AccountId", Account.AccountId));
            ParameterList.Add(new SqlParameter("@MemberId", Member.MemberId));
            ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            ParameterList.Add(new SqlParameter("@Price", Transaction.Price));
            ParameterList.Add(new SqlParameter("@Date", Transaction.Date.ToString()));
            ParameterList.Add(new SqlParameter("@Time", Transaction.Time.ToShortString()));
            ParameterList.Add(new SqlParameter("@Description", Transaction.Description));
            ParameterList.Add(new SqlParameter("@Type", Transaction.Type == Transaction_Type.Payment));
            CommandResult Result = Database.Execute("AddNewTransaction", System.Data.CommandType.StoredProcedure, true, ParameterList);
            // When exactly one row comes back without error, the new id and the account are copied
            // onto the object. Otherwise both keep their old values, and the exception, if any, is
            // returned.
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Transaction._transactionId = Result.DataTable.Rows[0].Field<decimal>("TransactionId");
                Transaction._AccountId = Account.AccountId;
            }
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Targets the row by TransactionId, so the object must come from Add or GetById. There is
        /// no Member parameter, so the transaction's member is not sent. The cached AccountId is
        /// updated whenever no exception comes back, even if no row is returned.
        /// </summary>
        public static Exception Edit(Database Database, Transaction Transaction, User User,Account Account)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TransactionId", Transaction.TransactionId));
            ParameterList.Add(new SqlParameter("@AccountId", Account.AccountId));
               ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            ParameterList.Add(new SqlParameter("@Price", Transaction.Price));
            ParameterList.Add(new SqlParameter("@Date", Transaction.Date.ToString()));
            ParameterList.Add(new SqlParameter("@Time", Transaction.Time.ToShortString()));
            ParameterList.Add(new SqlParameter("@Description", Transaction.Description));
            ParameterList.Add(new SqlParameter("@Type", Transaction.Type == Transaction_Type.Payment));
            CommandResult Result = Database.Execute("EditTransaction", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result!=null && Result.Exception == null)
                Transaction._AccountId = Account.AccountId;
            return Result != null ? Result.Exception : null;
           
        }

        /// <summary>
        /// Deletes by TransactionId only, so an unsaved transaction sends 0.
        /// </summary>
        public static Exception Remove(Database Database, Transaction Transaction)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TransactionId", Transaction.TransactionId));
            CommandResult Result = Database.Execute("DeleteTransaction", System.Data.CommandType.StoredProcedure, false, ParameterList);
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Returns 0 for a failed query, a row count other than one, or a value Field&lt;int&gt;
        /// cannot read, such as a database null or a non-int column. So a 0 result does not tell an
        /// error apart from a real zero total.
        /// </summary>
        public static int GetTotalPayments(Database Database,Member  Member)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@MemberId", Member.MemberId));
            CommandResult Result = Database.Execute("GetTotalPayments", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                try 
                {
                    return Result.DataTable.Rows[0].Field<int>("totalPayments");
                }
                catch { return 0; }
            }
            else return 0;
        }

        /// <summary>
        /// Mirrors GetTotalPayments, using the GetTotalReceipts procedure and the totalReceipts
        /// column, with the same 0 fallback.
        /// </summary>
        public static int GetTotalReceipts(Database Database, Member Member)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@MemberId", Member.MemberId));
            CommandResult Result = Database.Execute("GetTotalReceipts", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                try 
                {
                    return Result.DataTable.Rows[0].Field<int>("totalReceipts");
                }
                catch { return 0; }
            }
            else return 0;
        }

        /// <summary>
        /// Sends only the filters that are set: MemberID 0, null or empty strings, null objects and
        /// Type All all mean no filter. A chosen Type is sent as the same bool Add uses, so Receipt
        /// becomes false. A date is skipped when it is null or its text is empty, which is a
        /// different test from the IsValid check in Ticket.GetTickets. The table is returned
        /// without checking Result.Exception.
        /// </summary>
        public static System.Data.DataTable GetTransactions(Database Database, int MemberID = 0, string CardId = null, string FirstName = null, string LastName = null, Gender ObjGender = null, Date StartDate = null, Date DateOut = null, Account ObjAccount = null, Transaction_Type ObjTransaction_Type = Transaction_Type.All)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            if (MemberID != 0) ParameterList.Add(new SqlParameter("@MemberID", MemberID));
            if (ObjGender != null) ParameterList.Add(new SqlParameter("@Gender", ObjGender.ToBoolean()));
            if (CardId != "" && CardId != null) ParameterList.Add(new SqlParameter("@CardId", CardId));
            if (FirstName != "" && FirstName != null) ParameterList.Add(new SqlParameter("@FirstName", FirstName));
            if (LastName != "" && LastName != null) ParameterList.Add(new SqlParameter("@LastName", LastName));
            if (ObjAccount != null) ParameterList.Add(new SqlParameter("@AccountId", ObjAccount.AccountId));
            if (ObjTransaction_Type != Transaction_Type.All) ParameterList.Add(new SqlParameter("@TransactionType", ObjTransaction_Type == Transaction_Type.Payment));
            if (StartDate != null && StartDate.ToString() != "") ParameterList.Add(new SqlParameter("@StartDate", StartDate.ToString()));
            if (DateOut != null && DateOut.ToString() != "") ParameterList.Add(new SqlParameter("@DateOut", DateOut.ToString()));
            CommandResult Result = Database.Execute("GetTransactions", System.Data.CommandType.StoredProcedure, true, ParameterList);
            return Result != null ? Result.DataTable : null;
        }

        /// <summary>
        /// Returns null unless exactly one row comes back. The stored bool maps back to Payment
        /// when true and Receipt when false, so All never comes out. MemberId is not kept on the
        /// object, so GetMember has to query again for it.
        /// </summary>
        public static Transaction GetById(Database Database, decimal TransactionId)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TransactionId", TransactionId));
            CommandResult Result = Database.Execute("GetTransactionById", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Transaction ObjTransaction = new Transaction();
                ObjTransaction._transactionId = Result.DataTable.Rows[0].Field<decimal>("TransactionId");
                ObjTransaction.Price = Result.DataTable.Rows[0].Field<int>("Price");
                ObjTransaction.Date = Date.Parse(Result.DataTable.Rows[0].Field<string>("Date"));
                ObjTransaction.Time = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("Time"));
                ObjTransaction.Type = Result.DataTable.Rows[0].Field<bool>("Type") ? Transaction_Type.Payment : Transaction_Type.Receipt;
                ObjTransaction._AccountId = Result.DataTable.Rows[0].Field<int>("AccountId");
                ObjTransaction._Description = Result.DataTable.Rows[0].Field<string>("Description");
                return ObjTransaction;
            }
            else return null;
        }
        #endregion

        #region Methods : 

        /// <summary>
        /// Re-runs GetTransactionById to read the MemberId int column and then loads that member.
        /// It therefore needs a saved TransactionId and costs two queries.
        /// </summary>
        public Member GetMember(Database Database)
        {

            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TransactionId", TransactionId));
            CommandResult Result = Database.Execute("GetTransactionById", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                return Member.GetMemberById(Database, Result.DataTable.Rows[0].Field<int>("MemberId"));
            }
            else return null;
        }

        /// <summary>
        /// Uses the cached AccountId without querying the transaction row, so the result reflects
        /// the last Add, Edit or GetById on this object.
        /// </summary>
        public Account GetAccount(Database Database)
        {
            return Account.GetById(Database, AccountId);
        }
        /// <summary>
        /// Prints the amount, type, date and time on separate lines with Persian labels, joined
        /// with CRLF. Any Type other than Payment, whether Receipt or All, gets the second type
        /// label.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s += "مبلغ : " + Price.ToString();
            s += "\r\nنوع : " + (Type == Transaction_Type.Payment ? "پرداخت عضو به مجموعه" : " پرداخت مجموعه به عضو");
            s += "\r\nتاریخ : " + Date?.ToString();
            s += "\r\nساعت : " + Time?.ToString();
            return s;
        }

        #endregion
    }
}
