/*
 * Represents one attendance record for a register: a date, a login time and a logout time. It also
 * offers static methods that run stored procedures through `Database.Execute`. Each method builds
 * a list of `SqlParameter` values, sending dates and times as their `ToString()` text, and turns
 * the returned rows back into objects through `Date.Parse` and `Time.Parse`. Write methods return
 * the `Exception` from the `CommandResult`. List readers return null instead of an empty list.
 * `DataTable` readers hand back the raw table so the caller can bind or filter it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

using Process;

namespace Log
{
    public class Rollcall
    {
        /// <summary>
        /// Stays 0 unless the four-argument constructor or the setter assigns it. `GetLastRollCall`
        /// and `GetType` both build records without it.
        /// </summary>
        decimal registerId;
        public decimal RegisterId
        {
            get { return registerId; }
            set { registerId = value; }
        }

        Date date;
        public Date Date
        {
            get { return date; }
            set { date = value; }
        }

        Time loginTime;
        public Time LoginTime
        {
            get { return loginTime; }
            set { loginTime = value; }
        }

        Time logoutTime;
        public Time LogoutTime
        {
            get { return logoutTime; }
            set { logoutTime = value; }
        }

        public Rollcall()
        {

        }

        /// <summary>
        /// The properties are plain wrappers, so assigning through `Date` or through the
        /// `loginTime` field has the same effect.
        /// </summary>
        public Rollcall(decimal RegisterID, Date Date, Time LoginTime, Time LogoutTime)
        {
            this.RegisterId = RegisterID;
            this.Date = Date;
            this.loginTime = LoginTime;
            this.logoutTime = LogoutTime;
        }

        /// <summary>
        /// Used when the register comes back separately, as in `GetType`, so `registerId` keeps its
        /// default of 0.
        /// </summary>
        public Rollcall(Date Date, Time LoginTime, Time LogoutTime)
        {
            this.Date = Date;
            this.loginTime = LoginTime;
            this.logoutTime = LogoutTime;
        }

        /// <summary>
        /// The register id comes from the `Register` argument, not from `Rollcall.RegisterId`, so
        /// the two may differ. All three time fields must be non-null, because `ToString()` is
        /// called on each one. A null return means success, but it is also what comes back when
        /// `Execute` yields no result at all.
        /// </summary>
        public static Exception Add(Database Database, Rollcall Rollcall, Register Register)
        {
            List<SqlParameter> list = new List<SqlParameter>();

            list.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            list.Add(new SqlParameter("@Date", Rollcall.date.ToString()));
            list.Add(new SqlParameter("@LoginTime", Rollcall.loginTime.ToString()));
            list.Add(new SqlParameter("@LogoutTime", Rollcall.logoutTime.ToString()));

            CommandResult Result = Database.Execute("AddNewRollCall", CommandType.StoredProcedure, false, list);

            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Sends the same four values as `Add`, but to `EditRollCall`. Which stored row gets
        /// changed, and how, is decided inside that procedure.
        /// </summary>
        public static Exception Edit(Database Database, Rollcall Rollcall, Register Register)
        {
            List<SqlParameter> list = new List<SqlParameter>();

            list.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            list.Add(new SqlParameter("@Date", Rollcall.date.ToString()));
            list.Add(new SqlParameter("@LoginTime", Rollcall.loginTime.ToString()));
            list.Add(new SqlParameter("@LogoutTime", Rollcall.logoutTime.ToString()));

            CommandResult Result = Database.Execute("EditRollCall", CommandType.StoredProcedure, false, list);

            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// The old values taken from `Rollcall` pick out the stored row, and the three separate
        /// arguments supply its replacement. The `Rollcall` object itself is not updated, so a
        /// caller holding it must apply the new values or reload.
        /// </summary>
        public static Exception Edit(Database Database, Rollcall Rollcall, Date Date, Time LoginTime, Time LogoutTime, Register Register)
        {
            List<SqlParameter> list = new List<SqlParameter>();

            list.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            list.Add(new SqlParameter("@OldDate", Rollcall.date.ToString()));
            list.Add(new SqlParameter("@OldLoginTime", Rollcall.loginTime.ToString()));
            list.Add(new SqlParameter("@OldLogoutTime", Rollcall.logoutTime.ToString()));
            list.Add(new SqlParameter("@NewDate", Date.ToString()));
            list.Add(new SqlParameter("@NewLoginTime", LoginTime.ToString()));
            list.Add(new SqlParameter("@NewLogoutTime", LogoutTime.ToString()));

            CommandResult Result = Database.Execute("EditRollCall2", CommandType.StoredProcedure, false, list);

            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Takes the same values as `Add`, but with `Register` placed before `Rollcall` in the
        /// signature.
        /// </summary>
        public static Exception Remove(Database Database, Register Register, Rollcall Rollcall)
        {
            List<SqlParameter> list = new List<SqlParameter>();

            list.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            list.Add(new SqlParameter("@Date", Rollcall.date.ToString()));
            list.Add(new SqlParameter("@LoginTime", Rollcall.loginTime.ToString()));
            list.Add(new SqlParameter("@LogoutTime", Rollcall.logoutTime.ToString()));

            CommandResult Result = Database.Execute("DeleteRollCall", CommandType.StoredProcedure, false, list);

            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Each filter is sent only when it is non-null, so passing null for both asks
        /// `GetListOfRollCall` with no parameters at all. The method returns null on an error, on
        /// no result or on zero rows, so callers must check for null rather than for an empty list.
        /// </summary>
        public static List<Rollcall> GetList(Database Database, Register Register, Date Date)
        {
            List<SqlParameter> List = new List<SqlParameter>();

            if (Register != null)
                List.Add(new SqlParameter("@RegisterId", Register.RegisterId));
            if (Date != null)
                List.Add(new SqlParameter("@Date", Date.ToString()));

            CommandResult Result = Database.Execute("GetListOfRollCall", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Rollcall> OutPut = new List<Rollcall>();

                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    // `Field<decimal>` needs the column to hold a decimal value. Any other type
                    // makes the cast throw instead of skipping the row.
                    decimal RegisterID = Result.DataTable.Rows[i].Field<decimal>("RegisterID");
                    // The full name `Process.Date` makes the call clearly reach the type's static
                    // `Parse`, not something through the `Date` parameter or property of the same
                    // name.
                    Date RollcallDate = Process.Date.Parse(Result.DataTable.Rows[i].Field<string>("Date"));
                    Time LoginTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LoginTime"));
                    Time LogoutTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LogoutTime"));

                    OutPut.Add(new Rollcall(RegisterID, RollcallDate, LoginTime, LogoutTime));
                }
                return OutPut;
            }

            return null;
        }

        public static List<Rollcall> GetList(Database Database, Salon Salon, Date Date)
        {
            List<SqlParameter> List = new List<SqlParameter>();

            if (Salon != null)
                List.Add(new SqlParameter("@SalonID", Salon.SalonId));
            if (Date != null)
                List.Add(new SqlParameter("@Date", Date.ToString()));

            CommandResult Result = Database.Execute("GetListOfRollCall", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Rollcall> OutPut = new List<Rollcall>();

                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    decimal RegisterID = Result.DataTable.Rows[i].Field<decimal>("RegisterID");
                    Date RollcallDate = Process.Date.Parse(Result.DataTable.Rows[i].Field<string>("Date"));
                    Time LoginTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LoginTime"));
                    Time LogoutTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LogoutTime"));

                    OutPut.Add(new Rollcall(RegisterID, RollcallDate, LoginTime, LogoutTime));
                }
                return OutPut;
            }

            return null;
        }

        /// <summary>
        /// Only the date filter is sent, and only when it is non-null. An error or zero rows gives
        /// null.
        /// </summary>
        public static List<Rollcall> GetLoginRollCalls(Database Database, Date Date)
        {
            List<SqlParameter> List = new List<SqlParameter>();

            if (Date != null)
                List.Add(new SqlParameter("@Date", Date.ToString()));


            CommandResult Result = Database.Execute("GetLoginRollCalls", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Rollcall> OutPut = new List<Rollcall>();

                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    decimal RegisterID = Result.DataTable.Rows[i].Field<decimal>("RegisterID");
                    Date RollcallDate = Process.Date.Parse(Result.DataTable.Rows[i].Field<string>("Date"));
                    Time LoginTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LoginTime"));
                    Time LogoutTime = Time.Parse(Result.DataTable.Rows[i].Field<string>("LogoutTime"));

                    OutPut.Add(new Rollcall(RegisterID, RollcallDate, LoginTime, LogoutTime));
                }
                return OutPut;
            }

            return null;
        }

        /// <summary>
        /// `Member` and `Date` are dereferenced without a check, so neither may be null, while
        /// `Salon` is optional. Duplicate register ids are dropped in first-seen order, with one
        /// `Register.GetById` call per distinct id. For example, rows with ids 5, 7, 5 give two
        /// lookups and the list [5, 7].
        /// </summary>
        public static List<Register> GetRegistersLastOfRollCall(Database Database, Member Member, Salon Salon, Date Date)
        {
            List<SqlParameter> List = new List<SqlParameter>();

            if (Salon != null)
                List.Add(new SqlParameter("@SalonId", Salon.SalonId));

            List.Add(new SqlParameter("@MemberId", Member.MemberId));
            List.Add(new SqlParameter("@Date", Date.ToString()));

            CommandResult Result = Database.Execute("GetRegistersLastRollCall", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Register> OutPut = new List<Register>();

                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {

                    decimal RegisterId = Result.DataTable.Rows[i].Field<decimal>("RegisterID");

                    bool AlreadyListed = false;

                    // A linear scan of the ids already listed. It is quadratic in the row count,
                    // but it needs no extra set.
                    for (int j = 0; j < OutPut.Count; j++)
                    {
                        if (RegisterId == OutPut[j].RegisterId)
                        {
                            AlreadyListed = true;
                            break;
                        }
                    }

                    if (!AlreadyListed)
                        OutPut.Add(Register.GetById(Database, RegisterId));

                }
                return OutPut;
            }

            return null;
        }

        /// <summary>
        /// Succeeds only when exactly one row comes back. Zero rows or several rows both give null,
        /// with no way to tell which. `Register` and `Member` are each optional, but `Date` is
        /// required. The row's register id is not read, so the result's `RegisterId` stays 0.
        /// </summary>
        public static Rollcall GetLastRollCall(Database Database, Member Member, Register Register, Date Date)
        {
            List<SqlParameter> List = new List<SqlParameter>();
            if (Register != null)
                List.Add(new SqlParameter("@RegisterId", Register.RegisterId));

            if (Member != null)
                List.Add(new SqlParameter("@MemberId", Member.MemberId));

            List.Add(new SqlParameter("@Date", Date.ToString()));

            CommandResult Result = Database.Execute("GetLastRollCall", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Rollcall OutPut = new Rollcall();
                OutPut.date = Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("Date"));
                OutPut.loginTime = Time.Parse(Result.DataTable.Rows[0].Field<string>("LoginTime"));
                OutPut.logoutTime = Time.Parse(Result.DataTable.Rows[0].Field<string>("LogoutTime"));
                return OutPut;
            }

            return null;
        }

        /// <summary>
        /// Succeeds only on exactly one row. It then builds the record with the three-argument
        /// constructor and overwrites the caller's `Register` through `ref` with the register
        /// looked up by the row's id. When null is returned, `Register` is left as it was passed
        /// in.
        /// </summary>
        public static Rollcall GetType(Database Database, Member Member, Salon Salon, Date Date, ref Register Register)
        {
            List<SqlParameter> List = new List<SqlParameter>();
            List.Add(new SqlParameter("@Date", Date.ToString()));
            if (Member != null)
                List.Add(new SqlParameter("@MemberId", Member.MemberId));

            if (Salon != null)
                List.Add(new SqlParameter("@SalonId", Salon.SalonId));

            CommandResult Result = Database.Execute("GetRollCallType", CommandType.StoredProcedure, true, List);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Rollcall Rollcall = new Rollcall(
                    Process.Date.Parse(Result.DataTable.Rows[0].Field<string>("Date")),
                    Time.Parse(Result.DataTable.Rows[0].Field<string>("loginTime")),
                    Time.Parse(Result.DataTable.Rows[0].Field<string>("LogoutTime")));

                // This costs a second database round trip. `Log.Register` names the type here,
                // because `Register` is the `ref` parameter being assigned.
                Register = Log.Register.GetById(Database, Result.DataTable.Rows[0].Field<decimal>("RegisterId"));

                return Rollcall;
            }

            return null;

        }

        /// <summary>
        /// `Register` is required here, unlike in the overload below that also takes a date range.
        /// On failure the table is whatever the `CommandResult` carries, or null when there is no
        /// result.
        /// </summary>
        public static DataTable GetRollCalls(Database Database, Register Register)
        {
            List<SqlParameter> List = new List<SqlParameter>();
            List.Add(new SqlParameter("@RegisterId", Register.RegisterId));

            CommandResult Result = Database.Execute("GetRollCalls", CommandType.StoredProcedure, true, List);

            return Result != null ? Result.DataTable : null;
        }

        /// <summary>
        /// Every filter is optional, and only those present are sent to `GetRollCalls`. The date
        /// range is sent only when both ends are non-null and valid, so one valid end alone adds no
        /// date filter.
        /// </summary>
        public static DataTable GetRollCalls(Database Database, Member Member = null, Date StartDate = null, Date DateOut = null, Salon Salon = null, string Sport = null, string Coach = null, Planning Planning = null)
        {
            List<SqlParameter> List = new List<SqlParameter>();

            if (Salon != null)
                List.Add(new SqlParameter("@SalonId", Salon.SalonId));

            if (StartDate != null && StartDate.IsValid() && DateOut != null && DateOut.IsValid())
            {
                List.Add(new SqlParameter("@StartDate", StartDate.ToString()));
                List.Add(new SqlParameter("@DateOut", DateOut.ToString()));
            }

            if (Sport != null)
                List.Add(new SqlParameter("@Sport", Sport));

            if (Coach != null)
                List.Add(new SqlParameter("@Coach", Coach));

            if (Planning != null)
                List.Add(new SqlParameter("@PlanningId", Planning.PlanningId));

            // Only the member's non-empty fields become filters. An empty or null card id or name
            // is skipped, and gender is sent as a boolean through `ToBoolean`.
            if (Member != null)
            {
                if (Member.Gender != null)
                    List.Add(new SqlParameter("@Gender", Member.Gender.ToBoolean()));

                if (Member.CardId != "" && Member.CardId != null)
                    List.Add(new SqlParameter("@CardId", Member.CardId));

                if (Member.FirstName != "" && Member.FirstName != null)
                    List.Add(new SqlParameter("@FirstName", Member.FirstName));

                if (Member.LastName != "" && Member.LastName != null)
                    List.Add(new SqlParameter("@LastName", Member.LastName));

            }

            CommandResult Result = Database.Execute("GetRollCalls", CommandType.StoredProcedure, true, List);

            return Result != null ? Result.DataTable : null;
        }

        /// <summary>
        /// Like the single-register overload, but the register is optional, and a date range is
        /// added under the same both-valid rule as above.
        /// </summary>
        public static DataTable GetRollCalls(Database Database, Register Register, Date StartDate = null, Date DateOut = null)
        {
            List<SqlParameter> List = new List<SqlParameter>();
            if (StartDate != null && StartDate.IsValid() && DateOut != null && DateOut.IsValid())
            {
                List.Add(new SqlParameter("@Startdate", StartDate.ToString()));
                List.Add(new SqlParameter("@Dateout", DateOut.ToString()));
            }

            if (Register != null)
                List.Add(new SqlParameter("@RegisterId", Register.RegisterId));

            CommandResult Result = Database.Execute("GetRollCalls", CommandType.StoredProcedure, true, List);

            return Result != null ? Result.DataTable : null;
        }

        /// <summary>
        /// Builds three labelled lines joined by CRLF. The `?.` operator turns a null field into
        /// empty text after its label instead of throwing. For example, a record with only a date
        /// set prints the date line followed by two lines with empty values.
        /// </summary>
        public override string ToString()
        {
            string OutPut = "";
            OutPut += "تاریخ ورود : " + date?.ToString();
            OutPut += "\r\nساعت ورود : " + loginTime?.ToString();
            OutPut += "\r\nساعت خروج : " + logoutTime?.ToString();

            return OutPut;
        }
    }
}
