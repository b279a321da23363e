/*
 * Keeps one member's profile in memory and moves it to and from the database through stored
 * procedures, each run by Database.Execute and answered with a CommandResult. Add, Edit and Remove
 * return that result's Exception, or null, and Add also copies the new id back onto the instance
 * it was given. GetMemberById, GetByCardId and GetByNationalId each call the GetMember procedure
 * with a different single key, and they map its row onto a new Member only when exactly one row
 * comes back. GetMembers sends only the search filters that are set and returns the table as it
 * comes. GetDebtor and GetLedger both reduce costs, sales and transactions to one balance, and
 * GetLedger also returns the entries in date order with a running total. No static state is
 * shared, because every call builds its own parameter list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Drawing;
using Process;

namespace Log
{
    /// <summary>
    /// Instances hold no connection or cache, so every static helper below takes the Database to
    /// run against. A Member can be built or changed in memory and saved later with Add or Edit.
    /// </summary>
    public class Member
    {
        /// <summary>
        /// Backing fields for the properties below. Add writes _memberId directly after an insert
        /// and reads email directly, and ToString reads email and expirationDate directly; these
        /// reach the same values the properties expose.
        /// </summary>
        private int _memberId;
        private String _CardId;
        private String _firstname;
        private String _lastname;
        private String _fatherName;
        private Date _birthday;
        private Date _marriageDate;
        private String _nationalid;
        private bool _enabled;
        private Gender _gender;
        /// <summary>
        /// System.Drawing image. Process.Picture.ToBytes turns it into bytes on save, and
        /// Process.Picture.ToImage rebuilds it on read.
        /// </summary>
        private Image _picture;
        private String _jobtitle;
        private Phone _homephone;
        private Phone _mobile;
        private String _address;
        private String _reagent;
        private String _description;
        private String email;
        private String insurance;
        private Date expirationDate;
        private Date date;
        /// <summary>
        /// Edit sends this flag but Add does not, and all three lookups read it back.
        /// </summary>
        private bool _ShopEnabled;
        /// <summary>
        /// Edit, Remove, GetTotalCost, IsValid and GetLedger use this value to find the row. It
        /// stays 0 on a new instance until Add reads the generated id, and GetMembers treats 0 as
        /// "no id filter".
        /// </summary>
        public int MemberId
        {
            set
            {
                _memberId = value;
            }
            get
            {
                return _memberId;
            }
        }
        /// <summary>
        /// GetByCardId matches this value, and GenerateCard can supply one built from the clock.
        /// </summary>
        public String CardId
        {
            set
            {
                _CardId = value;
            }
            get
            {
                return _CardId;
            }
        }
        public String FirstName
        {
            set
            {
                _firstname = value;
            }
            get
            {
                return _firstname;
            }
        }
        public String LastName
        {
            set
            {
                _lastname = value;
            }
            get
            {
                return _lastname;
            }
        }
        public String FatherName
        {
            set
            {
                _fatherName = value;
            }
            get
            {
                return _fatherName;
            }
        }
        /// <summary>
        /// Sent as Date.ToString() and read back through Date.Parse, so the stored column must hold
        /// a string form that Date.Parse accepts.
        /// </summary>
        public Date BirthDay
        {
            get
            {
                return _birthday;
            }
            set
            {
                _birthday = value;
            }
        }
        public Date MarriageDate
        {
            set
            {
                _marriageDate = value;
            }
            get
            {
                return _marriageDate;
            }
        }
        public String NationalId
        {
            set
            {
                _nationalid = value;
            }
            get
            {
                return _nationalid;
            }
        }
        public bool Enabled
        {
            set
            {
                _enabled = value;
            }
            get
            {
                return _enabled;
            }
        }
        /// <summary>
        /// Stored as a bool: Add and Edit send Gender.ToBoolean(), and the lookups rebuild the
        /// value with new Gender(bool).
        /// </summary>
        public Gender Gender
        {
            set
            {
                _gender = value;
            }
            get
            {
                return _gender;
            }
        }
        public Image Picture
        {
            set
            {
                _picture = value;
            }
            get
            {
                return _picture;
            }
        }
        public String JobTitle
        {
            set
            {
                _jobtitle = value;
            }
            get
            {
                return _jobtitle;
            }
        }
        /// <summary>
        /// Saved with Phone.ToString() and rebuilt with Phone.Parse, so these two must round-trip
        /// for the number to survive a save and a reload.
        /// </summary>
        public Phone HomePhone
        {
            set
            {
                _homephone = value;
            }
            get
            {
                return _homephone;
            }
        }
        public Phone Mobile
        {
            set
            {
                _mobile = value;
            }
            get
            {
                return _mobile;
            }
        }
        public String Address
        {
            set
            {
                _address = value;
            }
            get
            {
                return _address;
            }
        }
        public String Reagent
        {
            set
            {
                _reagent = value;
            }
            get
            {
                return _reagent;
            }
        }
        public String Description
        {
            set
            {
                _description = value;
            }
            get
            {
                return _description;
            }
        }
        public String Email
        {
            set
            {
                email = value;
            }
            get
            {
                return email;
            }
        }
        public String Insurance
        {
            set
            {
                insurance = value;
            }
            get
            {
                return insurance;
            }
        }
        public Date ExpirationDate
        {
            set
            {
                expirationDate = value;
            }
            get
            {
                return expirationDate;
            }
        }
        /// <summary>
        /// Filled from the Date column on lookup. Add sends the current Date.Now() in place of this
        /// property, so a value set here before Add is not stored.
        /// </summary>
        public Date Date
        {
            set
            {
                date = value;
            }
            get
            {
                return date;
            }
        }
        public bool ShopEnabled
        {
            set
            {
                _ShopEnabled = value;
            }
            get
            {
                return _ShopEnabled;
            }
        }

        /// <summary>
        /// Null means no group. Add and Edit pass it as it is. The lookups leave it null when the
        /// GroupID column can't be read as an int, such as when it holds DBNull.
        /// </summary>
        public int? GroupID
        {
            set;
            get;
        }

        /// <summary>
        /// Same rules as GroupID, but for the presentation.
        /// </summary>
        public int? PresentationID
        {
            set;
            get;
        }

        /// <summary>
        /// This function adds new member in database
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static Exception Add(Database Database, Member Member)
        {
            // The parameter names must match those of the AddNewMember procedure. For a stored
            // procedure, SqlClient binds parameters by name, so the order of the Add calls does
            // not matter.
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@CardId", Member.CardId));
            // The registration date comes from the clock, not from Member.Date.
            Parameters.Add(new SqlParameter("@Date", Date.Now().ToString()));
            Parameters.Add(new SqlParameter("@FirstName", Member.FirstName));
            Parameters.Add(new SqlParameter("@LastName", Member.LastName));
            // BirthDay, MarriageDate, HomePhone, Mobile, ExpirationDate and Gender are
            // dereferenced here without null checks. Each must be set before Add is called, or a
            // NullReferenceException is thrown before any database work.
            Parameters.Add(new SqlParameter("@BirthDay", Member.BirthDay.ToString()));
            Parameters.Add(new SqlParameter("@MarriageDate", Member.MarriageDate.ToString()));
            Parameters.Add(new SqlParameter("@NationalId", Member.NationalId));
            Parameters.Add(new SqlParameter("@Enabled", Member.Enabled));
            Parameters.Add(new SqlParameter("@Gender", Member.Gender.ToBoolean()));
            byte[] picturebyte = Process.Picture.ToBytes(Member.Picture);
            // A null picture gives a parameter with a null Value.
            Parameters.Add(new SqlParameter("@Picture", picturebyte));
            Parameters.Add(new SqlParameter("@JobTitle", Member.JobTitle));
            Parameters.Add(new SqlParameter("@HomePhone", Member.HomePhone.ToString()));
            Parameters.Add(new SqlParameter("@Mobile", Member.Mobile.ToString()));
            Parameters.Add(new SqlParameter("@Address", Member.Address));
            Parameters.Add(new SqlParameter("@Reagent", Member.Reagent));
            Parameters.Add(new SqlParameter("@Description", Member.Description));
            Parameters.Add(new SqlParameter("@FatherName",Member.FatherName));
            Parameters.Add(new SqlParameter("@Email", Member.email));
            Parameters.Add(new SqlParameter("@Insurance", Member.Insurance));
            Parameters.Add(new SqlParameter("@ExpirationDate", Member.ExpirationDate.ToString()));
            // A null GroupID or PresentationID gives a parameter whose Value is null. SqlClient
            // leaves such a parameter out of the call, so the procedure's own default for it
            // applies, and the call fails if the procedure has none.
            Parameters.Add(new SqlParameter("@GroupID",Member.GroupID));
            Parameters.Add(new SqlParameter("@PresentationID", Member.PresentationID));
            // Like every call here that reads result.DataTable, this one passes true. Edit and
            // Remove read nothing back and pass false.
            CommandResult result = Database.Execute("AddNewMember", CommandType.StoredProcedure, true, Parameters);
            // The id is copied only when the call succeeded and returned exactly one row;
            // otherwise MemberId keeps its old value, which is 0 on a new instance. The column is
            // read as decimal and then cast to int, so a non-decimal column throws
            // InvalidCastException and an id beyond int range throws OverflowException.
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
                Member._memberId = (int)result.DataTable.Rows[0].Field<decimal>("MemberId");
            // Returns null both when the call succeeded and when Execute gave back no result at
            // all.
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// This function modifies member in database
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static Exception Edit(Database Database, Member Member)
        {
            // Sends every column, with MemberId as the key, so the instance should be a complete
            // copy, such as one from GetMemberById. The same ToString and ToBoolean calls as in
            // Add require BirthDay, MarriageDate, HomePhone, Mobile, ExpirationDate and Gender to
            // be set.
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MemberId",Member.MemberId));
            Parameters.Add(new SqlParameter("@CardId", Member.CardId));
            Parameters.Add(new SqlParameter("@FirstName", Member.FirstName));
            Parameters.Add(new SqlParameter("@LastName", Member.LastName));
            Parameters.Add(new SqlParameter("@BirthDay", Member.BirthDay.ToString()));
            Parameters.Add(new SqlParameter("@MarriageDate", Member.MarriageDate.ToString()));
            Parameters.Add(new SqlParameter("@NationalId", Member.NationalId));
            Parameters.Add(new SqlParameter("@Enabled", Member.Enabled));
            Parameters.Add(new SqlParameter("@Gender", Member.Gender.ToBoolean()));
            byte[] picturebyte = Process.Picture.ToBytes(Member.Picture);
            Parameters.Add(new SqlParameter("@Picture", picturebyte));
            Parameters.Add(new SqlParameter("@JobTitle", Member.JobTitle));
            Parameters.Add(new SqlParameter("@HomePhone", Member.HomePhone.ToString()));
            Parameters.Add(new SqlParameter("@Mobile", Member.Mobile.ToString()));
            Parameters.Add(new SqlParameter("@Address", Member.Address));
            Parameters.Add(new SqlParameter("@Reagent", Member.Reagent));
            Parameters.Add(new SqlParameter("@Description", Member.Description));
            Parameters.Add(new SqlParameter("@FatherName",Member.FatherName));
            Parameters.Add(new SqlParameter("@Email", Member.email));
            Parameters.Add(new SqlParameter("@Insurance", Member.Insurance));
            Parameters.Add(new SqlParameter("@ShopEnabled",Member.ShopEnabled));
            Parameters.Add(new SqlParameter("@ExpirationDate", Member.ExpirationDate.ToString()));
            Parameters.Add(new SqlParameter("@GroupID", Member.GroupID));
            Parameters.Add(new SqlParameter("@PresentationID", Member.PresentationID));
            CommandResult result = Database.Execute("EditMember",CommandType.StoredProcedure, false, Parameters);
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// This function removes member from database
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static Exception Remove(Database Database, Member Member)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            // Only MemberId is sent, so the other fields of the instance make no difference. A new
            // instance that was never added still carries 0 here.
            Parameters.Add(new SqlParameter("@MemberId", Member.MemberId));
            CommandResult result = Database.Execute("DeleteMember",CommandType.StoredProcedure,false,Parameters);
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// This function returns the remaining balance of the member
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static decimal GetDebtor(Database Database, Member Member)
        {
            // Expands to cost + receipts - payments. Example: cost 300, receipts 100 and payments
            // 500 give -((500 - 100) - 300) = -100. This uses the same sign as the Remained total
            // in GetLedger, where charges and receipts count up and payments count down, so a
            // positive result means charges and receipts exceed payments. Three separate queries
            // run, and any failure inside GetTotalCost counts as zero cost.
            return -((Transaction.GetTotalPayments(Database, Member) - Transaction.GetTotalReceipts(Database,Member)) - GetTotalCost(Database, Member));
        }

        /// <summary>
        /// Gets total cost
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        private static decimal GetTotalCost(Database Database, Member Member)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MemberId", Member.MemberId));
            CommandResult result = Database.Execute("GetTotalCosts", CommandType.StoredProcedure, true, Parameters);
            // A missing result, an exception, or a row count other than one skips the read and
            // falls to zero, the same value a member with no costs gets.
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                try
                {
                    // A DBNull or a wrong column type throws here and ends up as zero.
                    return result.DataTable.Rows[0].Field<decimal>("totalCosts");
                }
                catch
                {

                }
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Checks the member validity
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static bool IsValid(Database Database, Member Member)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MemberId", Member.MemberId));
            // The current date is sent with the id, so the answer can change over time for the
            // same stored data.
            Parameters.Add(new SqlParameter("@Date", Date.Now().ToString()));
            CommandResult result = Database.Execute("MemberIsValid", CommandType.StoredProcedure, true, Parameters);
            if(result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                // Field<int> throws on DBNull or on a column of another type, and nothing in this
                // method catches it, so such a value reaches the caller as an exception and not as
                // false.
                int Validation = result.DataTable.Rows[0].Field<int>("Validation");
                // Any positive count means valid. Zero, a negative count, no row or several rows
                // all give false.
                if (Validation > 0)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// This function gets data of one member
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="MemberId"></param>
        /// <returns></returns>
        public static Member GetMemberById(Database Database,int MemberId)
        {
            // Stays null unless exactly one row comes back, so null stands for a missing id, a
            // failed call and duplicate rows alike.
            Member Member = null;
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MemberId", MemberId));
            // GetMember is called with only one of @MemberId, @CardId or @NationalId at a time, so
            // the procedure has to handle each key on its own.
            CommandResult result = Database.Execute("GetMember", CommandType.StoredProcedure, true, Parameters);
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                Member = new Member();
                // Field<string> returns null for a DBNull column, and the Date and Phone columns
                // go to Date.Parse and Phone.Parse as they are.
                Member.Date = Date.Parse(result.DataTable.Rows[0].Field<string>("Date"));
                Member.Address = result.DataTable.Rows[0].Field<String>("Address");
                Member.BirthDay = Date.Parse(result.DataTable.Rows[0].Field<string>("BirthDay"));
                Member.MarriageDate = Date.Parse(result.DataTable.Rows[0].Field<string>("MarriageDate"));
                // Enabled, Gender, ShopEnabled and MemberId are read with non-nullable Field<T>,
                // which throws on DBNull. These reads are not wrapped, so such a row makes the
                // lookup throw rather than return null.
                Member.Enabled = result.DataTable.Rows[0].Field<bool>("Enabled");
                Member.CardId = result.DataTable.Rows[0].Field<String>("CardId");
                Member.Description = result.DataTable.Rows[0].Field<String>("Description");
                Member.FirstName = result.DataTable.Rows[0].Field<String>("FirstName");
                Member.LastName = result.DataTable.Rows[0].Field<String>("LastName");
                Member.FatherName = result.DataTable.Rows[0].Field<String>("FatherName");
                Member.Gender = new Gender(result.DataTable.Rows[0].Field<bool>("Gender"));
                Member.HomePhone = Phone.Parse(result.DataTable.Rows[0].Field<string>("HomePhone"));
                Member.JobTitle = result.DataTable.Rows[0].Field<String>("JobTitle");
                // The id is read as int here, while Add reads the MemberId column of
                // AddNewMember's result as decimal.
                Member.MemberId = result.DataTable.Rows[0].Field<int>("MemberId");
                Member.Mobile = Phone.Parse(result.DataTable.Rows[0].Field<string>("Mobile"));
                Member.NationalId = result.DataTable.Rows[0].Field<String>("NationalId");
                Member.Reagent = result.DataTable.Rows[0].Field<String>("Reagent");
                Member.Email = result.DataTable.Rows[0].Field<String>("Email");
                Member.ExpirationDate = Date.Parse(result.DataTable.Rows[0].Field<string>("ExpirationDate"));
                Member.Insurance = result.DataTable.Rows[0].Field<String>("Insurance");
                Member.ShopEnabled = result.DataTable.Rows[0].Field<bool>("ShopEnabled");
                // GroupID and PresentationID are read in separate try blocks. A DBNull makes
                // Field<int> throw, and this leaves only that one property null while the rest of
                // the member stays filled.
                try
                {
                    Member.GroupID = result.DataTable.Rows[0].Field<int>("GroupID");
                }
                catch
                {

                }
                try
                {
                    Member.PresentationID = result.DataTable.Rows[0].Field<int>("PresentationID");
                }
                catch
                {

                }
                // Any failure reading or converting the picture bytes is swallowed, and Picture is
                // left null.
                try
                {
                    Member.Picture = Process.Picture.ToImage(result.DataTable.Rows[0].Field<byte[]>("Picture"));
                }
                catch
                {

                }
            }
            return Member;
        }

        /// <summary>
        /// This function gets data of one member
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="CardId"></param>
        /// <returns></returns>
        public static Member GetByCardId (Database Database,String CardId)
        {
            // A null or empty card id returns null at once, with no database call.
            if (CardId == "" || CardId == null)
                return null;
            Member Member = null;
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@CardId", CardId));
            // Uses the same procedure and row mapping as GetMemberById, keyed by @CardId. The
            // mapping is repeated in all three lookups, so a new column has to be added to each
            // copy.
            CommandResult result = Database.Execute("GetMember", CommandType.StoredProcedure, true, Parameters);
            // A card id that matches more than one row gives null, the same as no match.
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                Member = new Member();
                Member.Date = Date.Parse(result.DataTable.Rows[0].Field<string>("Date"));
                Member.Address = result.DataTable.Rows[0].Field<String>("Address");
                Member.BirthDay = Date.Parse(result.DataTable.Rows[0].Field<string>("BirthDay"));
                Member.MarriageDate = Date.Parse(result.DataTable.Rows[0].Field<string>("MarriageDate"));
                Member.Enabled = result.DataTable.Rows[0].Field<bool>("Enabled");
                Member.CardId = result.DataTable.Rows[0].Field<String>("CardId");
                Member.Description = result.DataTable.Rows[0].Field<String>("Description");
                Member.FirstName = result.DataTable.Rows[0].Field<String>("FirstName");
                Member.LastName = result.DataTable.Rows[0].Field<String>("LastName");
                Member.FatherName = result.DataTable.Rows[0].Field<String>("FatherName");
                Member.Gender = new Gender(result.DataTable.Rows[0].Field<bool>("Gender"));
                Member.HomePhone = Phone.Parse(result.DataTable.Rows[0].Field<string>("HomePhone"));
                Member.JobTitle = result.DataTable.Rows[0].Field<String>("JobTitle");
                Member.MemberId = result.DataTable.Rows[0].Field<int>("MemberId");
                Member.Mobile = Phone.Parse(result.DataTable.Rows[0].Field<string>("Mobile"));
                Member.NationalId = result.DataTable.Rows[0].Field<String>("NationalId");
                Member.Reagent = result.DataTable.Rows[0].Field<String>("Reagent");
                Member.Email = result.DataTable.Rows[0].Field<String>("Email");
                Member.ExpirationDate = Date.Parse(result.DataTable.Rows[0].Field<string>("ExpirationDate"));
                Member.Insurance = result.DataTable.Rows[0].Field<String>("Insurance");
                Member.ShopEnabled = result.DataTable.Rows[0].Field<bool>("ShopEnabled");
                try
                {
                    Member.GroupID = result.DataTable.Rows[0].Field<int>("GroupID");
                }
                catch
                {

                }
                try
                {
                    Member.PresentationID = result.DataTable.Rows[0].Field<int>("PresentationID");
                }
                catch
                {

                }
                try
                {
                    Member.Picture = Process.Picture.ToImage(result.DataTable.Rows[0].Field<byte[]>("Picture"));
                }
                catch
                {

                }
            }
            return Member;
        }

        /// <summary>
        /// Generates a new card number
        /// </summary>
        /// <returns></returns>
        public static String GenerateCard()
        {
            // Reads DateTime.Now once, so every part comes from the same moment.
            DateTime Now = DateTime.Now;
            int Year = Now.Year;
            int Month = Now.Month;
            int Day = Now.Day;
            int Hour = Now.Hour;
            int Minute = Now.Minute;
            int Second = Now.Second;
            // Builds a 14-digit string: the year padded to four digits, then the month, day, hour,
            // minute and second each padded to two, so a month of 3 becomes "03". Two calls within
            // the same second return the same value, and this method does not compare it with
            // existing cards.
            return String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", Year, Month, Day, Hour, Minute, Second);
        }


        /// <summary>
        /// Looks a member up by national id, with the same null-or-empty shortcut, the same
        /// procedure and the same row mapping as GetByCardId.
        /// </summary>
        public static Member GetByNationalId(Database Database, String NationalId)
        {
            if (NationalId == "" || NationalId == null)
                return null;
            Member Member = null;
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@NationalId", NationalId));
            CommandResult result = Database.Execute("GetMember", CommandType.StoredProcedure, true, Parameters);
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                Member = new Member();
                Member.Date = Date.Parse(result.DataTable.Rows[0].Field<string>("Date"));
                Member.Address = result.DataTable.Rows[0].Field<String>("Address");
                Member.BirthDay = Date.Parse(result.DataTable.Rows[0].Field<string>("BirthDay"));
                Member.MarriageDate = Date.Parse(result.DataTable.Rows[0].Field<string>("MarriageDate"));
                Member.Enabled = result.DataTable.Rows[0].Field<bool>("Enabled");
                Member.CardId = result.DataTable.Rows[0].Field<String>("CardId");
                Member.Description = result.DataTable.Rows[0].Field<String>("Description");
                Member.FirstName = result.DataTable.Rows[0].Field<String>("FirstName");
                Member.LastName = result.DataTable.Rows[0].Field<String>("LastName");
                Member.FatherName = result.DataTable.Rows[0].Field<String>("FatherName");
                Member.Gender = new Gender(result.DataTable.Rows[0].Field<bool>("Gender"));
                Member.HomePhone = Phone.Parse(result.DataTable.Rows[0].Field<string>("HomePhone"));
                Member.JobTitle = result.DataTable.Rows[0].Field<String>("JobTitle");
                Member.MemberId = result.DataTable.Rows[0].Field<int>("MemberId");
                Member.Mobile = Phone.Parse(result.DataTable.Rows[0].Field<string>("Mobile"));
                Member.NationalId = result.DataTable.Rows[0].Field<String>("NationalId");
                Member.Reagent = result.DataTable.Rows[0].Field<String>("Reagent");
                Member.Email = result.DataTable.Rows[0].Field<String>("Email");
                Member.ExpirationDate = Date.Parse(result.DataTable.Rows[0].Field<string>("ExpirationDate"));
                Member.Insurance = result.DataTable.Rows[0].Field<String>("Insurance");
                Member.ShopEnabled = result.DataTable.Rows[0].Field<bool>("ShopEnabled");
                try
                {
                    Member.GroupID = result.DataTable.Rows[0].Field<int>("GroupID");
                }
                catch
                {

                }
                try
                {
                    Member.PresentationID = result.DataTable.Rows[0].Field<int>("PresentationID");
                }
                catch
                {

                }
                try
                {
                    Member.Picture = Process.Picture.ToImage(result.DataTable.Rows[0].Field<byte[]>("Picture"));
                }
                catch
                {

                }

            }
            return Member;
        }
        public enum AccountStatus
        {
            // انتخاب کلیه اعضاء
            All = 0,
            Normal = 1,
            // بدهکاران
            Debtor = 2,
            // بستانکاران
            Creditor = 3
        }

        public enum RegisterStatus
        {
            // کلیه حالات
            All = 0,
            // ثبت نام های معتبر
            Valid = 1,
            // ثبت نام های نامعتبر
            Invalid = 2
        }

        public enum InsuranceStatus
        {
            // کلیه وضعیت های ممکن
            All = 0,
            // بیمه های معتبر
            Valid = 1,
            // بیمه های نامعتبر
            Invalid =2
        }

        /// <summary>
        /// This function gets members by the given parameters
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="MemberId"></param>
        /// <param name="CardId"></param>
        /// <param name="FirstName"></param>
        /// <param name="LastName"></param>
        /// <param name="Gender"></param>
        /// <param name="Group"></param>
        /// <param name="Presentation"></param>
        /// <param name="Reagent"></param>
        /// <param name="JobTitle"></param>
        /// <param name="StartBirthDay"></param>
        /// <param name="EndBirthDay"></param>
        /// <param name="MarriageDate"></param>
        /// <param name="StartInsuranceDate"></param>
        /// <param name="EndInsuranceDate"></param>
        /// <param name="AccountStatus"></param>
        /// <param name="RegisterStatus"></param>
        /// <param name="InsuranceStatus"></param>
        /// <param name="Planning"></param>
        /// <param name="ExpireStartDate"></param>
        /// <param name="ExpireEndDate"></param>
        /// <param name="RegisterStartDate"></param>
        /// <param name="RegisterEndDate"></param>
        /// <returns></returns>
        public static DataTable GetMembers(Database Database, int MemberId = 0,
            String CardId = null, String FirstName = null, String LastName = null, Gender Gender = null, Group Group = null
            , Presentation Presentation = null, String Reagent = null, String JobTitle = null, Date StartBirthDay = null
            , Date EndBirthDay = null, Date MarriageDate = null, Date StartInsuranceDate = null, Date EndInsuranceDate = null,
            AccountStatus AccountStatus = AccountStatus.All, RegisterStatus RegisterStatus = RegisterStatus.All,
            InsuranceStatus InsuranceStatus = InsuranceStatus.All, Planning Planning = null,Date ExpireStartDate = null
            ,Date ExpireEndDate = null,Date RegisterStartDate = null,Date RegisterEndDate = null)
        {
            // Every argument except Database is optional. A filter is sent only when its argument
            // is set, when strings are also non-empty and when dates also pass IsValid(), so a
            // call with just Database applies no filters. Strings are passed exactly as given, and
            // any partial matching happens inside the procedure.
            List<SqlParameter> Parameters = new List<SqlParameter>();
            // The current date is sent on every call, whatever filters are set.
            Parameters.Add(new SqlParameter("@Date", Date.Now().ToString()));
            // فقط عضوی که خواسته شده وجود داشته باشد
            if (MemberId != 0)
                Parameters.Add(new SqlParameter("@MemberId", MemberId));
            // فقط اعضای با جنسیت فلان
            if (Gender != null)
                Parameters.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
            // فقط عضو با شماره کارت فلان 
            if (CardId != null && CardId != "")
                Parameters.Add(new SqlParameter("@CardId", CardId));
            // فقط عضویی که نام وی فوق فلان کلمه باشد
            if (FirstName != null && FirstName != "")
                Parameters.Add(new SqlParameter("@FirstName", FirstName));
            // فقط عضویی که فامیل وی فوق فلان کلمه باشد
            if (LastName != null && LastName != "")
                Parameters.Add(new SqlParameter("@LastName", LastName));
            // فقط اعضائی که عنوان شغلی وی شامل فلان کلمه باشد
            if (JobTitle != null && JobTitle != "")
                Parameters.Add(new SqlParameter("@JobTitle", JobTitle));
            // عضو مربوطه فلان پرزنتاسیون را به عنوان نام خود ثبت کرده باشد
            if (Presentation != null)
                Parameters.Add(new SqlParameter("@PresentationID", Presentation.PresentationId));
            // عضو باید زیر مجموعه این گروه باشد
            if (Group != null)
                Parameters.Add(new SqlParameter("@GroupID", Group.GroupId));
            // معرفی
            if (Reagent != null && Reagent != "")
                Parameters.Add(new SqlParameter("@Reagent", Reagent));
            // تولد بین این مقدار باشد
            if (EndBirthDay != null && StartBirthDay !=null && EndBirthDay.Sub(StartBirthDay) == 0)
            {
                // Reached when both birthday bounds are set and EndBirthDay.Sub(StartBirthDay)
                // returns 0. Each bound is then sent as the six characters that start at index 4
                // of Date.ToString(), while the else branch sends the full strings. Substring
                // throws ArgumentOutOfRangeException if that string is shorter than ten
                // characters.
                if (StartBirthDay != null && StartBirthDay.IsValid())
                    Parameters.Add(new SqlParameter("@StartBirthDay", StartBirthDay.ToString().Substring(4, 6)));
                if (EndBirthDay != null && EndBirthDay.IsValid())
                    Parameters.Add(new SqlParameter("@EndBirthDay", EndBirthDay.ToString().Substring(4, 6)));
            }
            else
            {
                // Used when only one bound is given or when Sub is not zero; each valid bound is
                // sent as the full Date string.
                if (StartBirthDay != null && StartBirthDay.IsValid())
                    Parameters.Add(new SqlParameter("@StartBirthDay", StartBirthDay.ToString()));
                if (EndBirthDay != null && EndBirthDay.IsValid())
                    Parameters.Add(new SqlParameter("@EndBirthDay", EndBirthDay.ToString()));
            }
            // The marriage date always uses the same six-character slice as the equal-birthday
            // case above, never the full string.
            if (MarriageDate != null && MarriageDate.IsValid())
                Parameters.Add(new SqlParameter("@MarriageDate", MarriageDate.ToString().Substring(4,6)));
            // The insurance, expiry and registration bounds are each sent on their own, so one
            // side of a range can be given without the other.
            if (StartInsuranceDate != null && StartInsuranceDate.IsValid())
                Parameters.Add(new SqlParameter("@StartInsurance", StartInsuranceDate.ToString()));
            if (EndInsuranceDate != null && EndInsuranceDate.IsValid())
                Parameters.Add(new SqlParameter("@EndInsurance", EndInsuranceDate.ToString()));
            if (ExpireStartDate != null && ExpireStartDate.IsValid())
                Parameters.Add(new SqlParameter("@ExpireStartDate", ExpireStartDate.ToString()));
            if (ExpireEndDate != null && ExpireEndDate.IsValid())
                Parameters.Add(new SqlParameter("@ExpireEndDate", ExpireEndDate.ToString()));
            if (RegisterStartDate != null && RegisterStartDate.IsValid())
                Parameters.Add(new SqlParameter("@RegisterStartDate", RegisterStartDate.ToString()));
            if (RegisterEndDate != null && RegisterEndDate.IsValid())
                Parameters.Add(new SqlParameter("@RegisterEndDate", RegisterEndDate.ToString()));
            // Each status other than All adds @Debtor with a fixed text label in place of the
            // enum's number. The procedure receives these exact strings.
            switch (AccountStatus)
            {
                case AccountStatus.Debtor:
                    Parameters.Add(new SqlParameter("@Debtor", "بدهکار"));
                    break;
                case AccountStatus.Creditor:
                    Parameters.Add(new SqlParameter("@Debtor", "بستانکار"));
                    break;
                case AccountStatus.Normal:
                    Parameters.Add(new SqlParameter("@Debtor", "عادی"));
                    break;
            }
            // @Validation gets a text label for Valid or Invalid, and nothing for All.
            switch (RegisterStatus)
            {
                case RegisterStatus.Invalid:
                    Parameters.Add(new SqlParameter("@Validation", "نامعتبر"));
                    break;
                case RegisterStatus.Valid:
                    Parameters.Add(new SqlParameter("@Validation", "معتبر"));
                    break;
            }
            // Here @Insurance carries a status label, not an insurance value as it does in Add and
            // Edit.
            switch (InsuranceStatus)
            {
                case InsuranceStatus.Invalid:
                    Parameters.Add(new SqlParameter("@Insurance", "نامعتبر"));
                    break;
                case InsuranceStatus.Valid:
                    Parameters.Add(new SqlParameter("@Insurance", "معتبر"));
                    break;
            }
            if (Planning != null)
                Parameters.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
            CommandResult result = Database.Execute("GetMembers",CommandType.StoredProcedure,true,Parameters);
            // Returns the result's DataTable as it is, or null when Execute gives back no result.
            // The caller receives the procedure's columns directly, with no mapping to Member.
            return result != null ? result.DataTable : null;
        }

        /// <summary>
        /// Builds a statement for one member from three sources. Registrations and sales become
        /// charges in the Debtor column, and transactions go to Debtor when they are receipts and
        /// to Creditor otherwise. The entries are then put in order by their date strings and given
        /// a running Remained balance.
        /// </summary>
        public static List<Ledger> GetLedger (Database Database, Member Member)
        {
            List<Ledger> Ledgers = new List<Ledger>();
            // Each source gives a table of ids, and each id is reloaded through its own GetById. A
            // statement therefore costs one query per source plus one per entry, and rows whose
            // object can't be loaded are skipped.
            DataTable sports = Register.GetRegisters(Database, Member.MemberId);
            int i = 0;
            while (sports != null && i < sports.Rows.Count)
            {
                // The id columns are read as decimal, and a column of another type throws here
                // without being caught.
                decimal id = sports.Rows[i].Field<decimal>("RegisterId");
                Register reg = Register.GetById(Database, id);
                if (reg == null)
                {
                    i++;
                    continue;
                }
                Planning p = reg.GetPlanning(Database);
                Ledger led = new Ledger();
                // Without a planning, each of the three parts is empty, but the " - " separators
                // remain.
                led.Title = "بابت فاکتور فروش خدمت " +  ((p == null)?"":p.Sport) + " - " + ((p==null)?"":p.Coach) + " - " + ((p==null)?"":p.Title);
                // The charge is cost minus discount, so a cost of 300 with a discount of 50 gives
                // Debtor 250.
                led.Debtor = reg.Cost - reg.Discount;
                led.Creditor = decimal.Zero;
                led.Date = reg.RegisterDate.ToString();
                Ledgers.Add(led);
                i++;
            }

            DataTable normalSales = Sale.GetSales(Database, decimal.Zero, Member.MemberId);
            i = 0;
            while (normalSales != null && i < normalSales.Rows.Count)
            {
                decimal id = normalSales.Rows[i].Field<decimal>("SaleId");
                Sale sale = Sale.GetById(Database, id);
                if (sale == null)
                {
                    i++;
                    continue;
                }
                Ledger led = new Ledger();
                led.Title = $"بابت فاکتور فروش کالا به شماره فاکتور  {sale.SaleId}";
                led.Debtor = sale.Cost - sale.Discount;
                led.Creditor = decimal.Zero;
                led.Date = sale.Date.ToString();
                Ledgers.Add(led);
                i++;
            }

            DataTable normalPayments = Transaction.GetTransactions(Database, Member.MemberId);
            i = 0;
            while (normalPayments != null && i < normalPayments.Rows.Count)
            {
                decimal id = normalPayments.Rows[i].Field<decimal>("TransactionId");
                Transaction Transaction = Transaction.GetById(Database, id);
                if (Transaction == null)
                {
                    i++;
                    continue;
                }
                Ledger led = new Ledger();
                // A receipt goes in the Debtor column and raises Remained like a charge does;
                // every other transaction type goes in Creditor and lowers it.
                if (Transaction.Type == Log.Transaction.Transaction_Type.Receipt)
                {
                    led.Title = "دریافت مبلغ از مجموعه";
                    led.Debtor = Transaction.Price;
                    led.Creditor = decimal.Zero;
                }
                else
                {
                    led.Title = "پرداخت مبلغ به مجموعه";
                    led.Debtor = decimal.Zero;
                    led.Creditor = Transaction.Price;
                }
                led.Date = Transaction.Date.ToString();
                Ledgers.Add(led);
                i++;
            }

            // Exchange sort on the Date strings: for each position i, any later entry with a
            // smaller date is swapped in, which gives ascending order in about n²/2 comparisons.
            // String.CompareTo compares text in a culture-aware way, so the order is chronological
            // only when every source's date string sorts as text in time order. Entries with equal
            // dates may change their relative order.
            for (i = 0; i < Ledgers.Count - 1; i++)
            {
                for (int j = i + 1; j < Ledgers.Count; j++)
                {
                    if (Ledgers[i].Date.CompareTo(Ledgers[j].Date) > 0)
                    {
                        // Fields are swapped one by one instead of swapping the list entries.
                        // Remained is left out because it is computed after sorting, but any field
                        // added to Ledger must also be swapped here.
                        String Tmptitle = Ledgers[i].Title;
                        String Tmpdate = Ledgers[i].Date;
                        decimal Tmpdebtor = Ledgers[i].Debtor;
                        decimal Tmpcreditor = Ledgers[i].Creditor;

                        Ledgers[i].Title = Ledgers[j].Title;
                        Ledgers[i].Date = Ledgers[j].Date;
                        Ledgers[i].Debtor = Ledgers[j].Debtor;
                        Ledgers[i].Creditor = Ledgers[j].Creditor;

                        Ledgers[j].Title = Tmptitle;
                        Ledgers[j].Date = Tmpdate;
                        Ledgers[j].Debtor = Tmpdebtor;
                        Ledgers[j].Creditor = Tmpcreditor;
                           
                    }
                }
            }
            // The running balance starts at zero and is only correct once the list is sorted.
            decimal Remained = decimal.Zero;
            for (int j = 0; j < Ledgers.Count; j++)
            {
                decimal Debtor = Ledgers[j].Debtor;
                decimal Creditor = Ledgers[j].Creditor;
                // Example: a 250 charge, then a 200 payment, then a 20 receipt give Remained
                // values of 250, 50 and 70.
                Remained = Remained - Creditor + Debtor;
                Ledgers[j].Remained = Remained;
            }
            // The last entry's Remained is the member's balance according to this statement. An
            // empty list means no source returned a loadable entry.
            return Ledgers;
        }

        /// <summary>
        /// Returns one label per line, joined with CRLF. Null strings and null Date or Phone values
        /// concatenate as empty text. MemberId, Insurance, ShopEnabled, the group and presentation
        /// ids and the picture are not included.
        /// </summary>
        public override string ToString()
        {
            String rst = "";
            rst += " نام : " + FirstName;
            rst += "\r\n نام خانوادگی : " + LastName;
            rst += "\r\n شماره کارت : " + CardId;
            rst += "\r\n نام پدر : " + FatherName;
            rst += "\r\n تاریخ تولد : " + BirthDay;
            rst += "\r\n تاریخ ازدواج  : " + MarriageDate;
            rst += "\r\n شماره ملی  : " + NationalId;
            rst += "\r\n فعال  : " + Enabled.ToString();
            rst += "\r\n جنسیت  : " + Gender;
            rst += "\r\n عنوان شغلی : " + JobTitle;
            rst += "\r\n شماره تلفن : " + HomePhone;
            rst += "\r\n شماره همراه : " + Mobile;
            rst += "\r\n آدرس  : " + Address;
            rst += "\r\n معرف : " + Reagent;
            rst += "\r\n ایمیل  : " + email;
            rst += "\r\n تاریخ انقضاء  : " + expirationDate;
            rst += "\r\n تاریخ ثبت نام  : " + Date;
            rst += "\r\n توضیحات  : " + Description;
            return rst;
        }

    }
}
