/*
 * Stores plannings (title, validity, cost, weekly maximum, sport, coach, capacity and flags) and
 * their weekday time slots, reading and writing them through stored procedures run by
 * Database.Execute. Each call returns a CommandResult, and the methods check its Exception and
 * DataTable. The static methods build SqlParameter lists and map result rows onto Planning
 * instances. Every planning loaded by GetById or GetList, or added by Add when the insert returns
 * its row, gets a nested TimeTableCollection that loads its slots at once. GetSessionCount reads
 * that cached collection through GetByDay. The write methods return the result's Exception instead
 * of throwing it.
 */
using Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Log
{


	public class Planning
	{
		#region Properties

		/// <summary>
		/// Filled from the row returned by Add or from a loaded row; TimeTableCollection uses it as
		/// the key for every query it runs.
		/// </summary>
		int _planningId;
		string _Title;
		/// <summary>
		/// isValidity is true only when this holds -1.
		/// </summary>
		int _Validity;
		int _Space;
		int _Percent;
		Gender _Gender;
		decimal _Cost;
		/// <summary>
		/// GetSessionCount caps each 7-day block's session count at this value.
		/// </summary>
		int _Max;
		string _Sport;
		string _Coach;
		int _Capacity;
		int _CapacitySpace;
		string _Description;
		/// <summary>
		/// ToString picks one of its two fixed texts from this flag; Add, Edit and the loaders use
		/// the field directly instead of the property.
		/// </summary>
		bool _DayChecker;
		int _SessionCount;
		bool _Enabled;
		bool _AllocateLock;
		/// <summary>
		/// Stays null until GetById, GetList or a successful Add assigns it; on a null collection
		/// GetSessionCount's try block catches the resulting exception and returns the total so
		/// far.
		/// </summary>
		TimeTableCollection _TimeTableCollection;


		//------------------------------------------------

		public int PlanningId
		{
			get { return _planningId; }
			set { _planningId = value; }
		}
		//------------------------------------------------

		public string Title
		{
			get { return _Title; }
			set { _Title = value; }
		}
		//------------------------------------------------

		public int Validity
		{
			get { return _Validity; }
			set { _Validity = value; }
		}
		//------------------------------------------------

		public int Space
		{
			get { return _Space; }
			set { _Space = value; }
		}
		//-------------------------------------------------
		public int Percent
		{
			get { return _Percent; }
			set { _Percent = value; }
		}
		//------------------------------------------------

		public Gender Gender
		{
			get { return _Gender; }
			set { _Gender = value; }
		}
		//------------------------------------------------

		public decimal Cost
		{
			get { return _Cost; }
			set { _Cost = value; }
		}
		//------------------------------------------------

		public int Max
		{
			get { return _Max; }
			set { _Max = value; }
		}
		//-------------------------------------------------
		public string Sport
		{
			get { return _Sport; }
			set { _Sport = value; }
		}
		//-------------------------------------------------
		public string Coach
		{
			get { return _Coach; }
			set { _Coach = value; }
		}
		//-------------------------------------------------
		public int Capacity
		{
			get { return _Capacity; }
			set { _Capacity = value; }
		}
		//-------------------------------------------------
		public int CapacitySpace
		{
			get { return _CapacitySpace; }
			set { _CapacitySpace = value; }
		}
		//-------------------------------------------------
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		//-------------------------------------------------
		public bool DayChecker
		{
			get { return _DayChecker; }
			set { _DayChecker = value; }
		}

		//-------------------------------------------------
		public int SessionCount
		{
			get { return _SessionCount; }
			set { _SessionCount = value; }
		}

		//-------------------------------------------------
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		//-------------------------------------------------
		public bool AllocateLock
		{
			get { return _AllocateLock; }
			set { _AllocateLock = value; }
		}
		//-------------------------------------------------

		public TimeTableCollection timeTableCollection
		{
			get { return _TimeTableCollection; }
			set { _TimeTableCollection = value; }
		}


		#endregion

		#region Method

		/// <summary>
		/// Counts the sessions attendable from StartDate to DateOut, both inclusive, by splitting
		/// the range into 7-day blocks that start on StartDate. In each block it counts the days
		/// whose day number has a timetable entry, and it caps that count at Max. For example, a
		/// range of 10 days gives days = 10 and blocks = 2, so the blocks are days 1–7 and days 8–10.
		/// With entries on three weekdays and Max = 2, each block adds at most 2. Any exception is
		/// swallowed and the total counted so far is returned.
		/// </summary>
		public static int GetSessionCount(Planning ObjPlanning, Date StartDate, Date DateOut)
		{
			int total = 0;
			try
			{
				// If DateOut is before StartDate, days is zero or negative, for example -3. Then
				// -3 / 7 is 0 and -3 % 7 is -3, which is not above 0, so blocks is 0 and the
				// method returns 0.
				int days = DateOut.Sub(StartDate) + 1;
				int blocks = days / 7;
				if (days % 7 > 0)
				{
					blocks++;
				}
				for (int i = 0; i < blocks; i++)
				{
					// A new Date is built from StartDate for each block because Increment and Inc
					// change the instance they are called on, so advancing StartDate itself would
					// shift every later block.
					Date day = new Date(StartDate.Year, StartDate.Month, StartDate.Day);
					day.Increment(i * 7);
					Date blockEnd = new Date(StartDate.Year, StartDate.Month, StartDate.Day);
					blockEnd.Increment(i * 7 + 6);
					// Clips the last block to DateOut. In a 10-day range the second block would
					// end on day 14, so its end becomes day 10 and only days 8–10 are checked.
					if (blockEnd.Sub(DateOut) > 0)
					{
						blockEnd = DateOut;
					}
					int sessions = 0;
					// Walks day by day up to and including blockEnd; only day is advanced, so the
					// assigned DateOut is never changed.
					while (blockEnd.Sub(day) >= 0)
					{
						// GetByDay checks the collection's cached entries and does not query the
						// database, so slots added outside the collection after it was loaded are
						// not counted.
						if (ObjPlanning.timeTableCollection.GetByDay(day.GetDayNumber()))
						{
							sessions++;
						}
						day.Inc();
					}
					if (sessions > ObjPlanning.Max)
					{
						sessions = ObjPlanning.Max;
					}
					total += sessions;
				}
			}
			catch
			{
			}
			return total;
		}

		public bool isValidity()
		{
			// Any other value, including 0, gives false.
			return Validity == -1;
		}

		/// <summary>
		/// Inserts the planning with AddNewPlanning. The planning's id and timetable collection are
		/// set only when the call returns exactly one row.
		/// </summary>
		public static Exception Add(Database Database, Planning Planning, Salon Salon)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			parameter.Add(new SqlParameter("@SalonId", Salon.SalonId));
			parameter.Add(new SqlParameter("@Title", Planning.Title));
			parameter.Add(new SqlParameter("@Validity", Planning.Validity));
			parameter.Add(new SqlParameter("@Space", Planning.Space));
			parameter.Add(new SqlParameter("@Percent", Planning.Percent));
			// A missing gender is sent as a null bool.
			parameter.Add(new SqlParameter("@Gender", Planning.Gender == null ? null : Planning.Gender.ToBoolean()));
			parameter.Add(new SqlParameter("@Cost", Planning.Cost));
			parameter.Add(new SqlParameter("@Max", Planning.Max));
			parameter.Add(new SqlParameter("@CapacitySpace", Planning.CapacitySpace));
			parameter.Add(new SqlParameter("@Capacity", Planning.Capacity));
			parameter.Add(new SqlParameter("@Sport", Planning.Sport));
			parameter.Add(new SqlParameter("@Coach", Planning.Coach));
			parameter.Add(new SqlParameter("@SessionCount", Planning.SessionCount));
			parameter.Add(new SqlParameter("@DayChecker", Planning._DayChecker));
			parameter.Add(new SqlParameter("@Description", Planning.Description));
			parameter.Add(new SqlParameter("@Enabled", Planning.Enabled));
			parameter.Add(new SqlParameter("@AllocateLock", Planning.AllocateLock));
			CommandResult Exe = Database.Execute("AddNewPlanning", CommandType.StoredProcedure, true, parameter);

			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count == 1)
			{
				// The returned PlanningId column is read as decimal and narrowed to int;
				// Field<decimal> throws if the column holds another type or a null.
				Planning._planningId = (int)Exe.DataTable.Rows[0].Field<decimal>("PlanningId");
				// Built after the id is set, because the collection's constructor loads slots by
				// PlanningId right away.
				Planning.timeTableCollection = new TimeTableCollection(Database, Planning);
			}
			// Returns null when Execute returned null or reported no exception.
			return Exe == null ? null : Exe.Exception;
		}

		public static Exception Edit(Database Database, Planning Planning, Salon Salon)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
			parameter.Add(new SqlParameter("@SalonId", Salon.SalonId));
			parameter.Add(new SqlParameter("@Title", Planning.Title));
			parameter.Add(new SqlParameter("@Validity", Planning.Validity));
			parameter.Add(new SqlParameter("@Space", Planning.Space));
			parameter.Add(new SqlParameter("@Percent", Planning.Percent));
			parameter.Add(new SqlParameter("@Gender", Planning.Gender == null ? null : Planning.Gender.ToBoolean()));
			parameter.Add(new SqlParameter("@Cost", Planning.Cost));
			parameter.Add(new SqlParameter("@Max", Planning.Max));
			parameter.Add(new SqlParameter("@CapacitySpace", Planning.CapacitySpace));
			parameter.Add(new SqlParameter("@Capacity", Planning.Capacity));
			parameter.Add(new SqlParameter("@Sport", Planning.Sport));
			parameter.Add(new SqlParameter("@Coach", Planning.Coach));
			parameter.Add(new SqlParameter("@SessionCount", Planning.SessionCount));
			parameter.Add(new SqlParameter("@DayChecker", Planning._DayChecker));
			parameter.Add(new SqlParameter("@Description", Planning.Description));
			parameter.Add(new SqlParameter("@Enabled", Planning.Enabled));
			parameter.Add(new SqlParameter("@AllocateLock", Planning.AllocateLock));
			CommandResult Exe = Database.Execute("EditPlanning", CommandType.StoredProcedure, false, parameter);

			return Exe == null ? null : Exe.Exception;
		}

		public static Exception Remove(Database Database, Planning Planning)
		{
			// Looks up registrations that reference this planning across every RegisterStatus,
			// with all other filters left null.
			DataTable registers = Log.Register.GetRegisters(Database, 0, null, null, null, null, null, null, null, Planning, Member.RegisterStatus.All, null, null, null, null,null,null);
			// Deletes only when no registration row is found; a null table counts as none.
			if (registers == null || (registers != null && registers.Rows.Count == 0))
			{
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("DeletePlanning", CommandType.StoredProcedure, false, parameter);

				return Exe == null ? null : Exe.Exception;
			}

			// Returned, not thrown. The database is left untouched when any registration exists.
			return new ArgumentException("Planning Can Not Delete.");
		}

		/// <summary>
		/// Reads this planning's row again with GetPlanning to get its salonId, then loads the
		/// salon with Salon.GetById. Returns null unless exactly one row comes back.
		/// </summary>
		public Salon GetSalon(Database Database)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			parameter.Add(new SqlParameter("@PlanningId", PlanningId));
			CommandResult Exe = Database.Execute("GetPlanning", CommandType.StoredProcedure, true, parameter);

			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count == 1)
			{
				return Salon.GetById(Database, Exe.DataTable.Rows[0].Field<int>("salonId"));
			}

			return null;
		}

		/// <summary>
		/// Returns null unless GetPlanning yields exactly one row for the id. A null in any int,
		/// decimal or bool column makes Field&lt;T&gt; throw, while Gender is read as bool? and
		/// tolerates null.
		/// </summary>
		public static Planning GetById(Database Database, int Id)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			parameter.Add(new SqlParameter("@PlanningId", Id));
			CommandResult Exe = Database.Execute("GetPlanning", CommandType.StoredProcedure, true, parameter);

			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count == 1)
			{
				Planning Planning = new Planning();

				Planning.Cost = Exe.DataTable.Rows[0].Field<decimal>("Cost");
				Planning.Description = Exe.DataTable.Rows[0].Field<string>("Description");
				Planning.Gender = new Gender(Exe.DataTable.Rows[0].Field<bool?>("Gender"));
				Planning.Max = Exe.DataTable.Rows[0].Field<int>("Max");
				Planning.Percent = Exe.DataTable.Rows[0].Field<int>("Percent");
				Planning.Sport = Exe.DataTable.Rows[0].Field<string>("Sport");
				Planning.Coach = Exe.DataTable.Rows[0].Field<string>("Coach");
				Planning.CapacitySpace = Exe.DataTable.Rows[0].Field<int>("CapacitySpace");
				Planning.Capacity = Exe.DataTable.Rows[0].Field<int>("Capacity");
				Planning.SessionCount = Exe.DataTable.Rows[0].Field<int>("SessionCount");
				Planning.PlanningId = Exe.DataTable.Rows[0].Field<int>("PlanningId");
				Planning.Title = Exe.DataTable.Rows[0].Field<string>("Title");
				Planning.Validity = Exe.DataTable.Rows[0].Field<int>("Validity");
				Planning.Space = Exe.DataTable.Rows[0].Field<int>("Space");
				Planning._DayChecker = Exe.DataTable.Rows[0].Field<bool>("dayChecker");
				// Created once PlanningId has been set from the row, since the collection's
				// constructor queries by that id; Enabled and AllocateLock are not needed by it.
				Planning.timeTableCollection = new TimeTableCollection(Database, Planning);
				Planning._Enabled = Exe.DataTable.Rows[0].Field<bool>("Enabled");
				Planning._AllocateLock = Exe.DataTable.Rows[0].Field<bool>("AllocateLock");
				return Planning;
			}

			return null;
		}

		/// <summary>
		/// Each filter is sent only when it is non-null, so an omitted filter adds no parameter to
		/// GetPlanning. No rows, or a failed call, gives null rather than an empty array.
		/// </summary>
		public static Planning[] GetList(Database Database, string Sport = null, Gender Gender = null, Salon Salon = null, string Coach = null )
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			if (Gender != null)
				parameter.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
			if (Sport != null)
				parameter.Add(new SqlParameter("@Sport", Sport));
			if (Salon != null)
				parameter.Add(new SqlParameter("@SalonId", Salon.SalonId));
			if (Coach != null)
				parameter.Add(new SqlParameter("@Coach", Coach));
			CommandResult Exe = Database.Execute("GetPlanning", CommandType.StoredProcedure, true, parameter);
			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count > 0)
			{
				List<Planning> res = new List<Planning>();
				for (int i = 0; i < Exe.DataTable.Rows.Count; i++)
				{
					Planning Planning = new Planning();

					Planning.Cost = Exe.DataTable.Rows[i].Field<decimal>("Cost");
					Planning.Description = Exe.DataTable.Rows[i].Field<string>("Description");
					Planning.Gender = new Gender(Exe.DataTable.Rows[i].Field<bool?>("Gender"));
					Planning.Max = Exe.DataTable.Rows[i].Field<int>("Max");
					Planning.SessionCount = Exe.DataTable.Rows[i].Field<int>("SessionCount");
					Planning.Sport = Exe.DataTable.Rows[i].Field<string>("Sport");
					Planning.Coach = Exe.DataTable.Rows[i].Field<string>("Coach");
					Planning.CapacitySpace = Exe.DataTable.Rows[i].Field<int>("CapacitySpace");
					Planning.Capacity = Exe.DataTable.Rows[i].Field<int>("Capacity");
					Planning.PlanningId = Exe.DataTable.Rows[i].Field<int>("PlanningId");
					Planning.Title = Exe.DataTable.Rows[i].Field<string>("Title");
					Planning.Validity = Exe.DataTable.Rows[i].Field<int>("Validity");
					Planning.Space = Exe.DataTable.Rows[i].Field<int>("Space");
					Planning.Percent = Exe.DataTable.Rows[i].Field<int>("Percent");
					Planning._DayChecker = Exe.DataTable.Rows[i].Field<bool>("dayChecker");
					Planning._Enabled = Exe.DataTable.Rows[i].Field<bool>("Enabled");
					Planning._AllocateLock = Exe.DataTable.Rows[i].Field<bool>("AllocateLock");
					// Each mapped planning runs its own GetTimeTableByPlanning query through the
					// collection's constructor, so a list of 5 rows makes 6 database calls in all.
					Planning.timeTableCollection = new TimeTableCollection(Database, Planning);
					res.Add(Planning);

				}
				return res.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Returns the Sport column of each row in the order GetSports returns them. No rows gives
		/// null.
		/// </summary>
		public static string[] GetSports(Database Database, Gender Gender = null, Salon Salon = null)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			if (Gender != null)
				parameter.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
			if (Salon != null)
				parameter.Add(new SqlParameter("@SalonId", Salon.SalonId));
			CommandResult Exe = Database.Execute("GetSports", CommandType.StoredProcedure, true, parameter);
			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count > 0)
			{
				List<string> res = new List<string>();
				for (int i = 0; i < Exe.DataTable.Rows.Count; i++)
				{
					res.Add(Exe.DataTable.Rows[i].Field<string>("Sport"));
				}
				return res.ToArray();
			}
			return null;
		}

		public static string[] GetCoachs(Database Database, Gender Gender = null, Salon Salon = null, string Sport = null)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			if (Sport !=null)
				parameter.Add(new SqlParameter("@Sport", Sport));
			if (Gender != null)
				parameter.Add(new SqlParameter("@Gender", Gender.ToBoolean()));
			if (Salon != null)
				parameter.Add(new SqlParameter("@SalonId", Salon.SalonId));
			CommandResult Exe = Database.Execute("GetCoachs", CommandType.StoredProcedure, true, parameter);
			if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count > 0)
			{
				List<string> res = new List<string>();
				for (int i = 0; i < Exe.DataTable.Rows.Count; i++)
				{
					res.Add(Exe.DataTable.Rows[i].Field<string>("Coach"));
				}
				return res.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Sends the date as its ToString text with this planning's id to GetCapacity and returns
		/// the table as it comes back; null when Execute returned null.
		/// </summary>
		public DataTable GetMembers(Database Database, Date Date)
		{
			List<SqlParameter> parameter = new List<SqlParameter>();
			parameter.Add(new SqlParameter("@PlanningId", PlanningId));
			parameter.Add(new SqlParameter("@Date", Date.ToString()));
			CommandResult Exe = Database.Execute("GetCapacity", CommandType.StoredProcedure, true, parameter);

			return Exe == null ? null : Exe.DataTable;
		}

		public override string ToString()
		{
			// Joins labels and values into one string in a fixed order; exactly one of the two
			// DayChecker texts is added.
			String info = "";
			info += "عنوان خدمت : " + Title;
			info += "نوع تردد : " + Validity;
			// The null-conditional keeps a null Gender from throwing; the label is then followed
			// by an empty value.
			info += "جنسیت : " + Gender?.ToString();
			info += "مدت زمان : " + Space;
			info += "مبلغ شهریه : " + Cost;
			info += "حداکثر حضور در هفته : " + Max;
			info += "رشته ورزشی : " + Sport;
			info += "نام مربی : " + Coach;
			info += "ظرفیت : " + Capacity;
			info += "ظرفیت بروز : " + CapacitySpace;
			info += "توضیحات : " + Description;
			if ( DayChecker)
				info+="کنترل ورود روزانه : بررسی شود";
			if (!DayChecker)
				info += "کنترل ورود روزانه : بررسی نشود";
			info += "تعداد جلسات : " + SessionCount;
			return info;
		}



		#endregion

		//********************************************************************************************************************************************
		public class TimeTableCollection
		{

			#region Properties

			/// <summary>
			/// The owning planning; its PlanningId is read on every query, so a changed id takes
			/// effect on the next call.
			/// </summary>
			private Planning _Planning;

			//-------------------------------------------------
			public Planning Planning
			{
				get { return _Planning; }
				set { _Planning = value; }
			}
			public int Count
			{
				// Refresh gives the array a value before it reads results, so after construction
				// this returns 0 instead of throwing when there are no slots.
				get { return TimeTables.Length; }
			}

			/// <summary>
			/// Local cache of the slots. It is rebuilt only by Refresh, which runs in the
			/// constructor and after a successful Add, Remove or Clear.
			/// </summary>
			private TimeTable[] TimeTables = null;
			private Database Database = null;

			//*****************************************************************************************************
			#endregion

			public TimeTableCollection(Database Database, Planning Planning)
			{
				// Both fields must be set before Refresh, which reads Planning.PlanningId and
				// Database.
				this.Planning = Planning;
				this.Database = Database;
				this.Refresh();
			}

			//-------------------------------------------------
			public Exception Add(TimeTable TimeTable)
			{
				// Times are sent as their ToString text and the day as the enum's int value. The
				// cache is refreshed only if the insert reports no exception.
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@Starttime", TimeTable.StartTime.ToString()));
				parameter.Add(new SqlParameter("@Timeout", TimeTable.TimeOut.ToString()));
				parameter.Add(new SqlParameter("@Day", (int)TimeTable.Day));
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("AddNewTimeTable", CommandType.StoredProcedure, false, parameter);

				if (Exe != null && Exe.Exception == null) Refresh();
				return Exe == null ? null : Exe.Exception;
			}

			//-------------------------------------------------
			public Exception Remove(TimeTable TimeTable)
			{
				// Identifies the slot by start time, end time, day and planning together, so all
				// four must match the stored values.
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@Starttime", TimeTable.StartTime.ToString()));
				parameter.Add(new SqlParameter("@Timeout", TimeTable.TimeOut.ToString()));
				parameter.Add(new SqlParameter("@Day", (int)TimeTable.Day));
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("DeleteTimeTable", CommandType.StoredProcedure, false, parameter);

				if (Exe != null && Exe.Exception == null) Refresh();
				return Exe == null ? null : Exe.Exception;
			}
			//-------------------------------------------------
			public Exception Clear()
			{
				// Calls the same DeleteTimeTable procedure as Remove, but sends only @PlanningId.
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("DeleteTimeTable", CommandType.StoredProcedure, false, parameter);

				if (Exe != null && Exe.Exception == null) Refresh();
				return Exe == null ? null : Exe.Exception;
			}

			//-------------------------------------------------
			public TimeTable this[int index]
			{
				get
				{
					// Any failure, such as index 3 when Count is 3, returns null instead of
					// throwing.
					try
					{
						return TimeTables[index];
					}
					catch
					{
						return null;
					}
				}
			}

			//-------------------------------------------------
			public bool GetByDay(int day)
			{
				// Scans the cache in order and casts the int to the Days enum. It returns true on
				// the first match and false when no entry matches or the cache is empty.
				if (TimeTables == null) return false;
				foreach (TimeTable CheckTimeTable in TimeTables)
					if (CheckTimeTable.Day == (Process.TimeTable.Days)day) return true;
				return false;
			}

			//-------------------------------------------------
			public bool GetByDateTime(Date Date, Time Time)
			{
				// Asks the database instead of the cache. It returns true only when exactly one
				// slot matches the date's day number, the time and the planning, so two matching
				// rows give false.
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@DayNumber", Date.GetDayNumber()));
				parameter.Add(new SqlParameter("@Time", Time.ToString()));
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("FindTimeTableByDateTime", CommandType.StoredProcedure, true, parameter);

				if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count == 1) return true;
				return false;
			}

			//-------------------------------------------------
			private void Refresh()
			{
				List<SqlParameter> parameter = new List<SqlParameter>();
				parameter.Add(new SqlParameter("@PlanningId", Planning.PlanningId));
				CommandResult Exe = Database.Execute("GetTimeTableByPlanning", CommandType.StoredProcedure, true, parameter);

				// Cleared before the results are read, so a failed or empty query leaves an empty
				// collection instead of the previous slots.
				TimeTables = new TimeTable[0];
				if (Exe != null && Exe.Exception == null && Exe.DataTable != null && Exe.DataTable.Rows.Count > 0)
				{
					for (int i = 0; i < Exe.DataTable.Rows.Count; i++)
					{
						TimeTable TimeTable = new TimeTable();
						TimeTable.StartTime = Time.Parse(Exe.DataTable.Rows[i].Field<string>("Starttime"));
						TimeTable.TimeOut = Time.Parse(Exe.DataTable.Rows[i].Field<string>("Timeout"));
						TimeTable.Day = (Process.TimeTable.Days)Exe.DataTable.Rows[i].Field<int>("Day");
						// Grows the array by one element per row and stores the new slot in the
						// last position, keeping the row order.
						Array.Resize(ref TimeTables, TimeTables.Length + 1);
						TimeTables[TimeTables.Length - 1] = TimeTable;
					}
				}
			}
		}
	}
}
