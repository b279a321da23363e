/*
 * Stores and reads fingerprint records for members through stored procedures run by
 * Database.Execute. Add and the two remove methods return the result's Exception, null meaning no
 * error was reported; GetById and GetList map rows into FingerPrint objects, and GetFingerPrints
 * returns the raw table, optionally for one member. The column reads are repeated in each method,
 * so a change to the row layout must be made in GetById and GetList alike.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Log
{
    public class FingerPrint
    {

        // PUBLIC ATTRIBUTES
        public int FingerPrintId { get; private set; }
        public string Data { get; set; }
        public int Number { get; set; }
        public int Quality { get; set; }
        public int MemberId { get; set; }


        // STATIC METHODS
        public static Exception Add(Database Database, Member Member, FingerPrint Fingerprint)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            // The member id comes from the Member argument, not from the fingerprint's MemberId
            // property, which this method leaves unchanged.
            l.Add(new SqlParameter("@MemberId", Member.MemberId));
            l.Add(new SqlParameter("@Number", Fingerprint.Number));
            l.Add(new SqlParameter("@Data", Fingerprint.Data));
            l.Add(new SqlParameter("@Quality", Fingerprint.Quality));

            CommandResult r = Database.Execute("AddNewFingerPrint", CommandType.StoredProcedure, true, l);

            // The id is stored only when exactly one row returns; it arrives as decimal and is
            // narrowed to int, while GetById reads the same column as int.
            if (r != null && r.Exception == null && r.DataTable != null && r.DataTable.Rows.Count == 1)
                Fingerprint.FingerPrintId = (int)r.DataTable.Rows[0].Field<decimal>("FingerPrintId");

            return r != null ? r.Exception : null;      // Return Exception;
        }
        public static Exception Remove(Database Database, FingerPrint FingerPrint)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@FingerPrintId", FingerPrint.FingerPrintId));
            CommandResult r = Database.Execute("DeleteFingerPrint", CommandType.StoredProcedure, true, l);
            return r != null ? r.Exception : null;      // Return Exception;
        }
        /// <summary>
        /// Sends only the member id to DeleteAllFingerPrint, unlike Remove, which sends a
        /// fingerprint id.
        /// </summary>
        public static Exception RemoveAll(Database Database, Member Member)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@MemberId", Member.MemberId));
            CommandResult r = Database.Execute("DeleteAllFingerPrint", CommandType.StoredProcedure, true, l);
            return r != null ? r.Exception : null;      // Return Exception;
        }
        /// <summary>
        /// The id parameter is decimal although FingerPrintId is int, so an int argument converts
        /// implicitly. Returns null unless exactly one row matches.
        /// </summary>
        public static FingerPrint GetById(Database Database, decimal FingerPrintId)
        {
            List<SqlParameter> l = new List<SqlParameter>();
            l.Add(new SqlParameter("@FingerPrintId", FingerPrintId));

            CommandResult r = Database.Execute("GetFingerPrints", CommandType.StoredProcedure, true, l);

            if (r != null && r.Exception == null 
                && r.DataTable != null && r.DataTable.Rows.Count == 1)
            {
                FingerPrint fingerPrint = new FingerPrint();
                fingerPrint.FingerPrintId = r.DataTable.Rows[0].Field<int>("FingerPrintId");
                fingerPrint.Number = r.DataTable.Rows[0].Field<int>("Number");
                fingerPrint.Data = r.DataTable.Rows[0].Field<string>("Data");
                fingerPrint.Quality = r.DataTable.Rows[0].Field<int>("Quality");
                fingerPrint.MemberId = r.DataTable.Rows[0].Field<int>("MemberId");
                return fingerPrint;
            }
            return null;
        }
        public static FingerPrint[] GetList(Database Database)
        {
            // An empty parameter list applies no filter.
            List<SqlParameter> l = new List<SqlParameter>();

            CommandResult r = Database.Execute("GetFingerPrints", CommandType.StoredProcedure, true, l);

            // Zero rows return null rather than an empty array, so callers must check for null
            // before iterating.
            if (r != null && r.Exception == null
                && r.DataTable != null && r.DataTable.Rows.Count > 0)
            {
                List<FingerPrint> ls = new List<FingerPrint>();
                for (int i = 0; i < r.DataTable.Rows.Count; i++)
                {
                    FingerPrint fingerPrint = new FingerPrint();
                    fingerPrint.FingerPrintId = r.DataTable.Rows[i].Field<int>("FingerPrintId");
                    fingerPrint.Number = r.DataTable.Rows[i].Field<int>("Number");
                    fingerPrint.Data = r.DataTable.Rows[i].Field<string>("Data");
                    fingerPrint.Quality = r.DataTable.Rows[i].Field<int>("Quality");
                    fingerPrint.MemberId = r.DataTable.Rows[i].Field<int>("MemberId");
                    ls.Add(fingerPrint);
                }
                return ls.ToArray();
            }

            return null;
        }
        public static DataTable GetFingerPrints(Database Database, Member Member = null)
        {
            List<SqlParameter> l = new List<SqlParameter>();

            if (Member != null)
                l.Add(new SqlParameter("@MemberId", Member.MemberId));

            CommandResult r = Database.Execute("GetFingerPrints", CommandType.StoredProcedure, true, l);
            return r != null ? r.DataTable : null;
        }

    }
}
