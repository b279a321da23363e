/*
 * Maps registration records to and from stored procedures run through Database.Execute. Each
 * static method builds a list of SqlParameter, runs one procedure, and reports failure by
 * returning the CommandResult's Exception instead of throwing; lookups return null when nothing
 * fits. Dates travel as the text from Date.ToString and come back through Date.Parse. Add writes
 * the new RegisterId back onto the passed object, and Edit, Remove, GetPlanning and GetMember then
 * key on that id. The search methods return raw DataTables and send only the filters that are set.
 */
using System;
using System.Collections.Generic;
using Process;
using System.Data.SqlClient;
using System.Data;
namespace Log
{
    public class Register
    {
		/// <summary>
		/// Database key, held as decimal, while GetPlanning and GetMember read the related planning
		/// and member ids as int.
		/// </summary>
		private decimal _id;
		/// <summary>
		/// The four dates are Process.Date objects; Add and Edit call ToString on each with no null
		/// check, so all four must be set before saving.
		/// </summary>
		private Date _startdate;
		
		private Date _dateout;
		
		private Date _logDate;
		
		private Date registerDate;
		
		/// <summary>
		/// Three separate discount amounts; nothing here computes one from another or derives Cost
		/// from them, they are only stored, sent and loaded as given.
		/// </summary>
		private decimal clubDiscount;
		
		private decimal coachDiscount;
		
		private decimal discount;
		
		private decimal cost;
		
		/// <summary>
		/// sessionCount and number are both sent on save and filled on load; ToString prints number
		/// before sessionCount.
		/// </summary>
		private int sessionCount;
		
		private int number;

        public decimal RegisterId
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public Date StartDate
        {
            get
            {
                return _startdate;
            }
            set
            {
                _startdate = value;
            }
        }
        public Date DateOut
        {
            get
            {
                return _dateout;
            }
            set
            {
                _dateout = value;
            }
        }
        public Date LogDate
        {
            get
            {
                return _logDate;
            }
            set
            {
                _logDate = value;
            }
        }
        public Date RegisterDate
        {
            get
            {
                return registerDate;
            }
            set
            {
                registerDate = value;
            }
        }
        public decimal ClubDiscount
        {
            get
            {
                return clubDiscount;
            }
            set
            {
                clubDiscount = value;
            }
        }
        public decimal CoachDiscount
        {
            get
            {
                return coachDiscount;
            }
            set
            {
                coachDiscount = value;
            }
        }
        public decimal Discount
        {
            get
            {
                return discount;
            }
            set
            {
                discount = value;
            }
        }
        public decimal Cost
        {
            get
            {
                return cost;
            }
            set
            {
                cost = value;
            }
        }
        public int SessionCount
        {
            get
            {
                return sessionCount;
            }
            set
            {
                sessionCount = value;
            }
        }
        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
            }
        }

		/// <summary>
		/// Inserts a registration tied to the given Planning and Member through AddNewRegister.
		/// When the procedure returns exactly one row, its RegisterId column is copied onto
		/// Register, so the caller's object gains its key; with zero or several rows the id stays
		/// as it was. Errors come back as the returned Exception rather than being thrown, and a
		/// null CommandResult also yields null, the same as success.
		/// </summary>
		public static Exception Add(Database Database, Register Register, Planning Planning, Member Member)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
            // Dates go as text from Date.ToString, the same form GetById turns back into Date
            // objects with Date.Parse.
            parameters.Add(new SqlParameter("@Startdate", Register.StartDate.ToString()));
            parameters.Add(new SqlParameter("@Dateout", Register.DateOut.ToString()));
            parameters.Add(new SqlParameter("@LogDate", Register.LogDate.ToString()));
            parameters.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
            parameters.Add(new SqlParameter("@MemberId", Member.MemberId));
            parameters.Add(new SqlParameter("@RegisterDate", Register.registerDate.ToString()));
            parameters.Add(new SqlParameter("@ClubDiscount", Register.ClubDiscount));
            parameters.Add(new SqlParameter("@CoachDiscount", Register.CoachDiscount));
            parameters.Add(new SqlParameter("@Discount", Register.Discount));
            parameters.Add(new SqlParameter("@Cost", Register.Cost));
			parameters.Add(new SqlParameter("@Sessioncount", Register.SessionCount));
            parameters.Add(new SqlParameter("@Number", Register.number));
			
			CommandResult result = Database.Execute( "AddNewRegister", System.Data.CommandType.StoredProcedure, true, parameters );

			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1 )
				Register.RegisterId = result.DataTable.Rows[0].Field< decimal >( "RegisterId" );
			
			return (result != null ? result.Exception : null);
		}
		
		/// <summary>
		/// Updates the row keyed by Register.RegisterId, so the object must already carry the id
		/// set by Add or a lookup. No MemberId is passed, so this method cannot change which member
		/// the register belongs to, while the planning id is sent and can change. Returns the
		/// command's Exception, or null.
		/// </summary>
		public static Exception Edit(Database Database, Register Register, Planning Planning)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            parameters.Add(new SqlParameter("@RegisterDate", Register.registerDate.ToString()));
            parameters.Add(new SqlParameter("@StartDate", Register.StartDate.ToString()));
            parameters.Add(new SqlParameter("@Dateout", Register.DateOut.ToString()));
            parameters.Add(new SqlParameter("@LogDate", Register.LogDate.ToString()));
            parameters.Add(new SqlParameter("@Sessioncount", Register.SessionCount));
            parameters.Add(new SqlParameter("@Number", Register.Number));
            parameters.Add(new SqlParameter("@Cost", Register.Cost));
            parameters.Add(new SqlParameter("@ClubDiscount", Register.ClubDiscount));
            parameters.Add(new SqlParameter("@CoachDiscount", Register.CoachDiscount));
            parameters.Add(new SqlParameter("@Discount", Register.Discount));
            parameters.Add(new SqlParameter("@PlanningId", Planning.PlanningId));

            CommandResult result = Database.Execute("EditRegister", System.Data.CommandType.StoredProcedure, true, parameters);

			return (result != null ? result.Exception : null);
		}
		
		/// <summary>
		/// Deletes by RegisterId alone; every other field of Register is ignored. Returns the
		/// command's Exception, or null.
		/// </summary>
		public static Exception Remove(Database Database, Register Register)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@RegisterId", Register.RegisterId));

            CommandResult result = Database.Execute("DeleteRegister", System.Data.CommandType.StoredProcedure, true, parameters);
			
			return ( result != null ? result.Exception : null);
		}
		
		/// <summary>
		/// Runs GetExpireRegister with a session count and a date range and maps each row to a new
		/// Register. Only the id, three dates, Discount, Cost, sessionCount and number are read;
		/// LogDate, ClubDiscount and CoachDiscount stay unset. Returns null, not an empty list,
		/// when the call fails or finds no rows, so callers must check for null.
		/// </summary>
		public static List<Register> GetExpireRegisters(Database Database, int SessionCount, Date StartDate, Date DateOut)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SessionCount", SessionCount));
            parameters.Add(new SqlParameter("@StartDate", StartDate.ToString()));
            parameters.Add(new SqlParameter("@DateOut", DateOut.ToString()));

            CommandResult result = Database.Execute("GetExpireRegister", System.Data.CommandType.StoredProcedure, true, parameters);

			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count > 0 )
			{
				List< Register > list = new List<Register>();
				for(int i = 0; i < result.DataTable.Rows.Count; i++)
				{
					Register Register = new Register();
                    Register.RegisterId = result.DataTable.Rows[i].Field<decimal>("RegisterId");
                    // Dates are stored as text, so each column is read as a string and turned back
                    // into a Date with Date.Parse.
                    Register.StartDate = Date.Parse(result.DataTable.Rows[i].Field<string>("StartDate"));
                    Register.DateOut = Date.Parse(result.DataTable.Rows[i].Field<string>("DateOut"));
                    Register.registerDate = Date.Parse(result.DataTable.Rows[i].Field<string>("registerDate"));
                    Register.Discount = result.DataTable.Rows[i].Field<decimal>("Discount");
                    Register.Cost = result.DataTable.Rows[i].Field<decimal>("Cost");
					// Field<int> needs the column to hold an int; a column of another type makes
					// Field throw an InvalidCastException.
					Register.sessionCount = result.DataTable.Rows[i].Field< int >( "sessionCount" );
                    Register.number = result.DataTable.Rows[i].Field<int>("Number");

					list.Add(Register);
				}
				
				return list;
			}
			
			return null;
		}
		
		/// <summary>
		/// Calls GetValidationRegisters with today's date from Process.Date.Now. CardId is sent
		/// only when the member exists and has a non-empty card id, and SalonId only when a salon
		/// is given; otherwise the procedure receives no such value. The table is returned as is,
		/// even when the result also holds an Exception, and null only when no CommandResult comes
		/// back.
		/// </summary>
		public static DataTable GetValidationRegisters(Database Database, Member Member, Salon Salon = null)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add( new SqlParameter( "@Date", Process.Date.Now().ToString() ) );

            if (Member != null && Member.CardId != "" && Member.CardId != null)
				parameters.Add(new SqlParameter("@CardId", Member.CardId));
			
			if( Salon != null )
				parameters.Add( new SqlParameter( "@SalonId", Salon.SalonId ) );
			
			CommandResult result = Database.Execute( "GetValidationRegisters", System.Data.CommandType.StoredProcedure, true, parameters );
		
			return (result != null ? result.DataTable : null);
		}
		
		/// <summary>
		/// Turns the rows from GetValidationRegisters into full Register objects by running GetById
		/// once per row, so 3 rows cost 4 database calls in all. Because GetById returns null
		/// unless exactly one row matches, the list can contain null entries. Returns null when the
		/// table is null or has no rows.
		/// </summary>
		public static List<Register> GetListOfValidationRegisters(Database Database, Member Member, Salon Salon = null)
		{
			DataTable table = GetValidationRegisters(Database, Member, Salon);
			if( table != null && table.Rows.Count > 0 )
			{
				List<Register> list = new List<Register>();

				for( int row = 0; row < table.Rows.Count; row++ )
				{
					// Takes the first column of each row as the register id; decimal.Parse throws
					// if that value's text is not a number.
					decimal registerid = decimal.Parse( table.Rows[ row ].ItemArray[ 0 ].ToString());
					list.Add( Register.GetById( Database, registerid ) );
				}
				
				return list;
			}
			
			return null;
		}
		
		/// <summary>
		/// Reloads this register by RegisterId only to read its PlanningId, then loads the planning
		/// through Planning.GetById. Returns null unless the register comes back as exactly one
		/// row; otherwise returns whatever Planning.GetById returns.
		/// </summary>
		public Planning GetPlanning(Database Database)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@RegisterId", RegisterId));
			
			CommandResult result = Database.Execute("GetRegisterById",System.Data.CommandType.StoredProcedure , true, parameters);
			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1 )
			{
				// PlanningId is read as int, so the column must be an int for Field to succeed.
				int planningid = result.DataTable.Rows[0].Field< int >("PlanningId");
				return Planning.GetById(Database, planningid);
			}
			
			return null;

		}
		
		/// <summary>
		/// Same lookup as GetPlanning, but reads MemberId and loads the member through
		/// Member.GetMemberById; asking for both planning and member reads the same register row
		/// twice.
		/// </summary>
		public Member GetMember(Database Database)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@RegisterId", RegisterId));
			
			CommandResult result = Database.Execute("GetRegisterById",System.Data.CommandType.StoredProcedure , true, parameters);
			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1 )
			{
				int memberid = result.DataTable.Rows[0].Field< int >("MemberId");
				
				return Member.GetMemberById( Database, memberid );
			}
			
			return null;
		}
		
		/// <summary>
		/// Loads one register by id and fills every field, including LogDate and the club and coach
		/// discounts that GetExpireRegisters leaves unset. Any outcome other than exactly one row,
		/// including an error, yields null, so a missing id and a failed call look the same to the
		/// caller.
		/// </summary>
		public static Register GetById( Database Database, decimal RegisterId )
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add( new SqlParameter( "@RegisterId", RegisterId ) );
			
			CommandResult result = Database.Execute( "GetRegisterById", System.Data.CommandType.StoredProcedure, true, parameters );
			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1 )
			{
				Register Register = new Register();
				Register.RegisterId = result.DataTable.Rows[ 0 ].Field< decimal >( "RegisterId" );
				Register.StartDate = Date.Parse( result.DataTable.Rows[ 0 ].Field< string >( "StartDate" ) );
				Register.DateOut = Date.Parse( result.DataTable.Rows[ 0 ].Field< string >( "DateOut" ) );
				Register.LogDate = Date.Parse( result.DataTable.Rows[ 0 ].Field< string >( "LogDate" ) );
				Register.registerDate = Date.Parse( result.DataTable.Rows[ 0 ].Field< string >( "registerDate" ) );
				Register.CoachDiscount = result.DataTable.Rows[ 0 ].Field< decimal >( "CoachDiscount" );
				Register.ClubDiscount = result.DataTable.Rows[ 0 ].Field< decimal >( "ClubDiscount" );
				Register.Discount = result.DataTable.Rows[ 0 ].Field< decimal >( "Discount" );
				Register.Cost = result.DataTable.Rows[ 0 ].Field< decimal >( "Cost" );
				Register.sessionCount = result.DataTable.Rows[ 0 ].Field< int >( "sessionCount" );
				Register.number = result.DataTable.Rows[ 0 ].Field< int >( "Number" );
				return Register;
			}
			
			return null;
		}
		
		public static DataTable GetRegisters(Database Database, int MemberID =0, string CardId = null, string FirstName = null, string LastName = null, Gender Gender = null, Salon Salon = null, string Sport = null, string Coach = null, Planning Planning = null, Member.RegisterStatus RegisterStatus = Member.RegisterStatus.All, Date RegisterDateFrom = null, Date RegisterDateTo = null, Date StartDateFrom = null, Date StartDateTo = null, Date ExpireDateFrom = null, Date ExpireDateTo = null )
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@Today", Process.Date.Now().ToString()));
			
			if(MemberID != 0)
				parameters.Add(new SqlParameter("@MemberID", MemberID));

            if (CardId != "" && CardId != null)
				parameters.Add(new SqlParameter("@CardId", CardId));
				
			if( FirstName != "" && FirstName != null )
				parameters.Add(new SqlParameter("@FirstName", FirstName));

			if( LastName != "" && LastName != null)
				parameters.Add(new SqlParameter("@LastName", LastName));
			
			// Gender goes as the bool from Gender.ToBoolean, not as text.
			if( Gender != null )
				parameters.Add(new SqlParameter("@Gender", Gender.ToBoolean()));

			if( Salon != null )
				parameters.Add(new SqlParameter("@SalonId", Salon.SalonId));
			
			if( Sport != null)
				parameters.Add(new SqlParameter("@Sport", Sport));
			
			if( Coach != null )
				parameters.Add(new SqlParameter("@Coach", Coach));
			
			if( Planning != null )
				parameters.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
			
			if( RegisterDateFrom != null && RegisterDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@RegisterDateFrom", RegisterDateFrom.ToString() ) );
        
			if( RegisterDateTo != null && RegisterDateTo.IsValid())
				parameters.Add( new SqlParameter( "@RegisterDateTo", RegisterDateTo.ToString() ) );
			
			if( StartDateFrom != null && StartDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@StartDateFrom", StartDateFrom.ToString()) );
        
			if( StartDateTo != null && StartDateTo.IsValid())
				parameters.Add( new SqlParameter( "@StartDateTo", StartDateTo.ToString() ) );
			
			if( ExpireDateFrom != null && ExpireDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@ExpireDateFrom", ExpireDateFrom.ToString() ) );
        
			if( ExpireDateTo != null && ExpireDateTo.IsValid())
				parameters.Add( new SqlParameter( "@ExpireDateTo", ExpireDateTo.ToString() ) );
			
			// Invalid and Valid each send a fixed text value as @Validation; All, the default,
			// adds no @Validation parameter at all.
			switch( RegisterStatus )
			{
				case Member.RegisterStatus.Invalid:
					parameters.Add(new SqlParameter("@Validation", "نامعتبر"));
					break;
				case Member.RegisterStatus.Valid:
					parameters.Add(new SqlParameter("@Validation", "معتبر"));
					break;
			}
			
			CommandResult result = Database.Execute( "GetRegisters", System.Data.CommandType.StoredProcedure, true, parameters );
		
			return (result != null ? result.DataTable : null);
		}

		/// <summary>
		/// Sends the same filters with the same skip rules as GetRegisters, minus MemberID, to the
		/// GetGroupRegisters procedure. Each method builds its own parameter list, so a filter
		/// added to one is not picked up by the other.
		/// </summary>
		public static DataTable GetGroupRegisters( Database Database, string CardId = null, string FirstName = null, string LastName = null, Gender Gender = null, Salon Salon = null, string Sport = null, string Coach = null, Planning Planning = null, Member.RegisterStatus RegisterStatus = Member.RegisterStatus.All, Date RegisterDateFrom = null, Date RegisterDateTo = null, Date StartDateFrom = null, Date StartDateTo = null, Date ExpireDateFrom = null, Date ExpireDateTo = null )
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@Today", Process.Date.Now().ToString()));

			if (CardId != "" && CardId != null)
				parameters.Add(new SqlParameter("@CardId", CardId));
				
			if( FirstName != "" && FirstName != null )
				parameters.Add(new SqlParameter("@FirstName", FirstName));

			if( LastName != "" && LastName != null)
				parameters.Add(new SqlParameter("@LastName", LastName));
			
			if( Gender != null )
				parameters.Add(new SqlParameter("@Gender", Gender.ToBoolean()));

			if( Salon != null )
				parameters.Add(new SqlParameter("@SalonId", Salon.SalonId));
			
			if( Sport != null)
				parameters.Add(new SqlParameter("@Sport", Sport));
			
			if( Coach != null )
				parameters.Add(new SqlParameter("@Coach", Coach));
			
			if( Planning != null )
				parameters.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
			
			if( RegisterDateFrom != null && RegisterDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@RegisterDateFrom", RegisterDateFrom.ToString() ) );
        
			if( RegisterDateTo != null && RegisterDateTo.IsValid())
				parameters.Add( new SqlParameter( "@RegisterDateTo", RegisterDateTo.ToString() ) );
			
			if( StartDateFrom != null && StartDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@StartDateFrom", StartDateFrom.ToString()) );
        
			if( StartDateTo != null && StartDateTo.IsValid())
				parameters.Add( new SqlParameter( "@StartDateTo", StartDateTo.ToString() ) );
			
			if( ExpireDateFrom != null && ExpireDateFrom.IsValid()) 
				parameters.Add( new SqlParameter( "@ExpireDateFrom", ExpireDateFrom.ToString() ) );
        
			if( ExpireDateTo != null && ExpireDateTo.IsValid())
				parameters.Add( new SqlParameter( "@ExpireDateTo", ExpireDateTo.ToString() ) );
			
			switch( RegisterStatus )
			{
				case Member.RegisterStatus.Invalid:
					parameters.Add(new SqlParameter("@Validation", "نامعتبر"));
					break;
				case Member.RegisterStatus.Valid:
					parameters.Add(new SqlParameter("@Validation", "معتبر"));
					break;
			}
			
			CommandResult result = Database.Execute( "GetGroupRegisters", System.Data.CommandType.StoredProcedure, true, parameters );
		
			return (result != null ? result.DataTable : null);
		}
        /// <summary>
        /// Builds a multi-line summary with one labelled field per line, separated by CR LF and
        /// with no break after the last line. Only Discount is shown, not the club or coach
        /// discounts, and the counts, discount and cost are value types that always print.
        /// </summary>
        public override string ToString()
        {
            string text = "";
            // The ?. binds to the date alone, so a null date gives null, which string
            // concatenation treats as empty; the label and line break are still added.
            text += "تاریخ ثبت نام : " + RegisterDate ?.ToString()+"\r\n";
                    text += "تاریخ شروع : " + StartDate ?.ToString()+"\r\n";
                            text += "تاریخ پایان : " + DateOut ?.ToString()+"\r\n";
                                    text += "تعداد جلسات : " + number.ToString()+"\r\n";
                                            text += "جلسات مانده : " + sessionCount.ToString()+"\r\n";
                                                    text += "تخفیف : " + discount.ToString()+"\r\n";
                                                            text += "پرداخت نهایی : " + Cost.ToString();
            return text;
            }
    }
}
