/*
 * Records user activity log entries and reads them back through two stored procedures. Add turns
 * an Activity into parameters for AddNewActivity. GetActivities turns optional filters into
 * parameters for GetActivities and hands back the result table. Both go through Database.Execute
 * and build a fresh SqlParameter list per call, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Log
{
    public class Activity
    {
        #region Fields :
        string _TableName;
        decimal _RecordedID;
        string _Details;
        Process.Date _Date;
        Process.Time _Time;
        LogType _Type;
        #endregion

        #region Properties :
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        public decimal RecordedID
        {
            get { return _RecordedID; }
            set { _RecordedID = value; }
        }

        public string Details
        {
            get { return _Details; }
            set { _Details = value; }
        }

        public Process.Date Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public Process.Time Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public LogType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        #endregion

        #region Methods Static :
        public static Exception Add(Database Database, User User, Activity Activity)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            if (Activity.TableName != null)
            {
                ParameterList.Add(new SqlParameter("@TableName", Activity.TableName));
                ParameterList.Add(new SqlParameter("@RecordedID", Activity.RecordedID));
            }
            if (Activity.Details != null) ParameterList.Add(new SqlParameter("@Details", Activity.Details));
            ParameterList.Add(new SqlParameter("@Type", (int)Activity.Type));
            ParameterList.Add(new SqlParameter("@Date", Activity.Date.ToString()));
            ParameterList.Add(new SqlParameter("@Time", Activity.Time.ToString()));
            CommandResult Result = Database.Execute("AddNewActivity", System.Data.CommandType.StoredProcedure, false, ParameterList);
            return Result != null ? Result.Exception : null;
        }

        public static System.Data.DataTable GetActivities(Database Database, User User = null, string TableName = null, decimal RecordID = 0,Process.Date DateFrom = null, Process.Date DateTo = null, Process.Time TimeFrom = null, Process.Time TimeTo = null)
        {
            List<SqlParameter> ParameterList = new List<SqlParameter>();
            if (User != null) ParameterList.Add(new SqlParameter("@UserName", User.UserName));
            ParameterList.Add(new SqlParameter("@TableName", TableName));
            if (RecordID != 0) ParameterList.Add(new SqlParameter("@RecordID", RecordID));
            if (DateFrom != null) ParameterList.Add(new SqlParameter("@DateFrom", DateFrom.ToString()));
            if (DateTo != null) ParameterList.Add(new SqlParameter("@DateTo", DateTo.ToString()));
            if (TimeFrom != null) ParameterList.Add(new SqlParameter("@TimeFrom", TimeFrom.ToString()));
            if (TimeTo != null) ParameterList.Add(new SqlParameter("@TimeTo", TimeTo.ToString()));
            CommandResult Result = Database.Execute("GetActivities", System.Data.CommandType.StoredProcedure, true, ParameterList);
            return Result != null && Result.Exception == null ? Result.DataTable : null;
        }
        #endregion
    }
}
