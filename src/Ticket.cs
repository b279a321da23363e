/*
 * Holds one ticket record (card id, gender, name, mobile, count, cost, discount, date and time,
 * and login and logout times) and moves it to and from the database through stored procedures.
 * Add, Edit and Remove write through AddNewTicket, EditTicket and DeleteTicket. GetById,
 * GetByCardId, GetTickets and the GetPlanning, GetAccount and GetUser helpers all read through
 * GetTickets with different filters. The ticket id comes only from the database: Add copies it
 * back from the returned row, and the two single-ticket readers copy it from the row they map, so
 * Edit, Remove and the helpers act on the intended row only for a ticket obtained one of those
 * ways. Status is computed from the login and logout times, not stored.
 */
using Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;


namespace Log
{
    public class Ticket
    {

        #region Fields :
        /// <summary>
        /// Has no public setter; only Add, GetById and GetByCardId assign it, so a ticket built
        /// with new Ticket() keeps 0 until it is saved or loaded.
        /// </summary>
        decimal _ticketId;
        string _cardId;
        Gender _gender;
        string _fullName;
        Phone _mobile;
        int _number;
        decimal _cost;
        decimal _discount;
        Date _date;
        Process.Time _time;
        Date _loginDate;
        Process.Time _loginTime;
        Process.Time _logoutTime;
        #endregion

        #region Properties :
        /// <summary>
        /// These values are never stored; Status derives one from LoginTime and LogoutTime each
        /// time it is read.
        /// </summary>
        public enum TicketStatus { None, Login , Logout }

      public decimal TicketId
        {
            get { return _ticketId; }
        }
      
        public string CardId
        {
            get { return _cardId; }
            set { _cardId = value; }
        }

        public Gender Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public Phone Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public decimal Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        public decimal Discount
        {
            get { return _discount; }
            set { _discount = value; }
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

        public Date LoginDate
        {
            get { return _loginDate; }
            set { _loginDate = value; }
        }

        public Process.Time LoginTime
        {
            get { return _loginTime; }
            set { _loginTime = value; }
        }
        public Process.Time LogoutTime
        {
            get { return _logoutTime; }
            set { _logoutTime = value; }
        }

        /// <summary>
        /// A logout time other than "00:00:00" wins over everything. A nonzero login time with a
        /// zero logout time means Login, and both zero means None. For example, LoginTime 08:30:00
        /// with LogoutTime 00:00:00 gives Login; setting LogoutTime to 10:15:00 gives Logout; a
        /// logout time with a zero login time still gives Logout. Both times must be non-null,
        /// which the constructor arranges.
        /// </summary>
        public TicketStatus Status
        {
            get
            {
                TicketStatus Status = TicketStatus.None;
                if (LoginTime.ToString() != "00:00:00" && LogoutTime.ToString() == "00:00:00") Status =  TicketStatus.Login;
                if (LogoutTime.ToString() != "00:00:00") Status = TicketStatus.Logout;
                return Status;
            }
        }
        #endregion
        //========================================================================
        #region Ctor : 
        public Ticket()
        {
            // Gives the login and logout fields non-null objects so Status and the ToString calls
            // in Add and Edit work on a fresh ticket. Date, Time, Mobile and Gender stay null and
            // must be set before Add or Edit.
            LoginTime = new Process.Time();
            LogoutTime = new Process.Time();
            LoginDate = new Date();
        }
        
        #endregion
       //========================================================================

        #region Methods static :
        public static Exception Add(Database Database, Ticket Ticket, User User, Planning Planning,Account Account)
        {
            // Every ticket field is sent, and User, Account and Planning are all required here,
            // unlike in Edit. Gender goes in its boolean form and the dates, times and mobile go
            // as text, so Date, Time, Mobile and Gender must all be set.
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@CardId", Ticket.CardId));
            ParameterList.Add(new SqlParameter("@Gender", Ticket.Gender.ToBoolean()));
            ParameterList.Add(new SqlParameter("@FullName", Ticket.FullName));
            ParameterList.Add(new SqlParameter("@Mobile", Ticket.Mobile.ToString()));
            ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            ParameterList.Add(new SqlParameter("@AccountId", Account.AccountId));
            ParameterList.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
            ParameterList.Add(new SqlParameter("@Number", Ticket.Number));
            ParameterList.Add(new SqlParameter("@Cost", Ticket.Cost));
            ParameterList.Add(new SqlParameter("@Discount", Ticket.Discount));
            ParameterList.Add(new SqlParameter("@Date", Ticket.Date.ToString()));
            ParameterList.Add(new SqlParameter("@Time", Ticket.Time.ToString()));
            ParameterList.Add(new SqlParameter("@LoginDate", Ticket.LoginDate.ToString()));
            ParameterList.Add(new SqlParameter("@LoginTime", Ticket.LoginTime.ToString()));
            ParameterList.Add(new SqlParameter("@LogoutTime", Ticket.LogoutTime.ToString()));
            // This call passes true, and the result table it returns is read below for the new
            // ticket's id.
            CommandResult Result = Database.Execute("AddNewTicket", System.Data.CommandType.StoredProcedure, true, ParameterList);
            // The id is taken only when exactly one row comes back without error. Otherwise
            // TicketId keeps its old value (0 for a new ticket), and the method still returns the
            // exception, or null if there was none.
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
                Ticket._ticketId = Result.DataTable.Rows[0].Field<decimal>("TicketId");
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// User, Account and Planning are sent only when given; one left out keeps the ticket's own.
        /// </summary>
        public static Exception Edit(Database Database, Ticket Ticket, User User = null, Planning Planning = null, Account Account = null)
        {
            // Targets the row by TicketId, so the ticket must have come from Add, GetById or
            // GetByCardId; with the default 0 it sends @TicketId 0.
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", Ticket.TicketId));
            ParameterList.Add(new SqlParameter("@CardId", Ticket.CardId));
            ParameterList.Add(new SqlParameter("@Gender", Ticket.Gender.ToBoolean()));
            ParameterList.Add(new SqlParameter("@FullName", Ticket.FullName));
            ParameterList.Add(new SqlParameter("@Mobile", Ticket.Mobile.ToString()));
            if (User != null) ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            if (Account != null) ParameterList.Add(new SqlParameter("@AccountId", Account.AccountId));
            if (Planning != null) ParameterList.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
            ParameterList.Add(new SqlParameter("@Number", Ticket.Number));
            ParameterList.Add(new SqlParameter("@Cost", Ticket.Cost));
            ParameterList.Add(new SqlParameter("@Discount", Ticket.Discount));
            ParameterList.Add(new SqlParameter("@Date", Ticket.Date.ToString()));
            ParameterList.Add(new SqlParameter("@Time", Ticket.Time.ToString()));
            ParameterList.Add(new SqlParameter("@LoginDate", Ticket.LoginDate.ToString()));
            ParameterList.Add(new SqlParameter("@LoginTime", Ticket.LoginTime.ToString()));
            ParameterList.Add(new SqlParameter("@LogoutTime", Ticket.LogoutTime.ToString()));
            CommandResult Result = Database.Execute("EditTicket", System.Data.CommandType.StoredProcedure, false, ParameterList);
            return Result != null ? Result.Exception : null;
        }

        public static Exception Remove(Database Database, Ticket Ticket)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", Ticket.TicketId));
            CommandResult Result = Database.Execute("DeleteTicket", System.Data.CommandType.StoredProcedure, false, ParameterList);
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Returns null when the query fails or yields zero or more than one row. Field&lt;T&gt;
        /// throws if a column is missing, or if one of the bool, int or decimal columns holds a
        /// database null. The string columns come back as null instead and are passed straight to
        /// the Parse methods.
        /// </summary>
        public static Ticket GetById(Database Database, decimal TicketId)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", TicketId));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                // The mapping below is repeated in GetByCardId, so a column that is added or
                // renamed must be changed in both places.
                Ticket ObjTicket = new Ticket();
                ObjTicket._ticketId = Result.DataTable.Rows[0].Field<decimal>("TicketId");
                ObjTicket.CardId = Result.DataTable.Rows[0].Field<string>("CardId");
                // The stored gender is a bool, the reverse of the ToBoolean call in Add and Edit.
                ObjTicket.Gender = new Gender(Result.DataTable.Rows[0].Field<bool>("Gender"));
                ObjTicket.FullName = Result.DataTable.Rows[0].Field<string>("FullName");
                ObjTicket.Mobile = Phone.Parse(Result.DataTable.Rows[0].Field<string>("Mobile"));
                ObjTicket.Number = Result.DataTable.Rows[0].Field<int>("Number");
                ObjTicket.Cost = Result.DataTable.Rows[0].Field<decimal>("Cost");
                ObjTicket.Discount = Result.DataTable.Rows[0].Field<decimal>("Discount");
                ObjTicket.Date = Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("Date"));
                ObjTicket.Time = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("Time"));
                ObjTicket.LoginDate =Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("LoginDate"));
                ObjTicket.LoginTime = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("LoginTime"));
                ObjTicket.LogoutTime = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("LogoutTime"));
                return ObjTicket;
            }
            else return null;
        }
        #endregion

        #region Methods :
        /// <summary>
        /// Costs a second query: it re-reads this ticket's row by TicketId just to get its
        /// PlanningId, an int column, and then loads the Planning from that id. Returns null unless
        /// the row is found exactly once.
        /// </summary>
        public Planning GetPlanning(Database Database)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", TicketId));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
                return Planning.GetById(Database, Result.DataTable.Rows[0].Field<int>("PlanningId"));
            else return null;
        }

        /// <summary>
        /// Same pattern as GetPlanning, but reads the AccountId int column.
        /// </summary>
        public Account GetAccount(Database Database)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", TicketId));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
                return Account.GetById(Database, Result.DataTable.Rows[0].Field<int>("AccountId"));
            else return null;
        }

        /// <summary>
        /// Same pattern again, reading the Username column and loading the User by that name.
        /// </summary>
        public User GetUser(Database Database)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@TicketId", TicketId));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
                return User.GetByUserName(Database, Result.DataTable.Rows[0].Field<string>("Username"));
            else return null;
        }
        /// <summary>
        /// Filters by card id instead of ticket id. If the card matches more than one ticket, the
        /// row count is not 1 and null is returned, just as it is for no match.
        /// </summary>
        public static Ticket GetByCardId(Database Database, string CardId)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@CardId", CardId));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Ticket ObjTicket = new Ticket();
                ObjTicket._ticketId = Result.DataTable.Rows[0].Field<decimal>("TicketId");
                ObjTicket.CardId = Result.DataTable.Rows[0].Field<string>("CardId");
                ObjTicket.Gender = new Gender(Result.DataTable.Rows[0].Field<bool>("Gender"));
                ObjTicket.FullName = Result.DataTable.Rows[0].Field<string>("FullName");
                ObjTicket.Mobile = Phone.Parse(Result.DataTable.Rows[0].Field<string>("Mobile"));
                ObjTicket.Number = Result.DataTable.Rows[0].Field<int>("Number");
                ObjTicket.Cost = Result.DataTable.Rows[0].Field<decimal>("Cost");
                ObjTicket.Discount = Result.DataTable.Rows[0].Field<decimal>("Discount");
                ObjTicket.Date = Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("Date"));
                ObjTicket.Time = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("Time"));
                ObjTicket.LoginDate = Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("LoginDate"));
                ObjTicket.LoginTime = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("LoginTime"));
                ObjTicket.LogoutTime = Process.Time.Parse(Result.DataTable.Rows[0].Field<string>("LogoutTime"));
                return ObjTicket;
            }
            else return null;

        }
        /// <summary>
        /// Builds a search from whichever filters are set: TicketId 0, a null or empty FullName,
        /// and null object or text filters all mean no filter. Gender has no default but may be
        /// passed as null. Dates are sent only when IsValid accepts them, so an invalid date
        /// quietly drops that bound.
        /// </summary>
        public static System.Data.DataTable GetTickets(Database Database, Gender Gender, Process.Date StartDate = null, Process.Date DateOut = null, decimal TicketId = 0, string FullName = null,Account Account = null,string Sport=null,string Coach=null,Planning Planning=null)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            if (TicketId != 0) ParameterList.Add(new SqlParameter("@TicketId", TicketId));
            if (FullName != "" && FullName != null) ParameterList.Add(new SqlParameter("@FullName", FullName));
            if (Gender != null) ParameterList.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
            if (Account != null)ParameterList.Add(new SqlParameter("@AccountId", Account.AccountId));
            if (Planning != null) ParameterList.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
            if (Coach != null) ParameterList.Add(new SqlParameter("@Coach", Coach));
            if (Sport != null) ParameterList.Add(new SqlParameter("@Sport", Sport));
            if (StartDate != null && StartDate.IsValid()) ParameterList.Add(new SqlParameter("@StartDate", StartDate.ToString()));
            if (DateOut != null && DateOut.IsValid()) ParameterList.Add(new SqlParameter("@DateOut", DateOut.ToString()));
            CommandResult Result = Database.Execute("GetTickets", System.Data.CommandType.StoredProcedure, true, ParameterList);
            // Unlike GetActivities, this returns the table without checking Result.Exception.
            return Result != null ? Result.DataTable : null;
        }
       
     
        /// <summary>
        /// Builds a multi-line summary with Persian labels, one value per line, joined with CRLF.
        /// The ?. on Gender, Mobile and Date prints an empty value instead of throwing when one is
        /// unset. Cost is printed under its own label after the discount.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s += "جنسیت : " + Gender?.ToString();
            s += "\r\nنام و نام خانوادگی : " + FullName;
            s += "\r\nهمراه : " + Mobile?.ToString();
            s += "\r\nتعداد : " + Number.ToString();
            s += "\r\nتخفیف : " + Discount.ToString();
            s += "\r\nقابل پرداخت : " + Cost.ToString();
            s += "\r\nتاریخ : " + Date?.ToString();
            return s;
        }

        #endregion
    }
}
