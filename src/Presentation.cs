/*
 * Stores presentations through stored procedures and maps result rows into Presentation objects.
 * Write methods return the CommandResult's Exception, and reads return null when the query fails
 * or yields no rows. PresentationId has no setter and is filled only by the read methods, since
 * the insert reads nothing back. Removal first searches members filtered by this presentation and
 * deletes only when none are found.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data;

namespace Log
{
    public class Presentation
    {
        private int presentationId;
        public int PresentationId
        {
            get { return presentationId; }
        }
        string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Does not read back the new id, so after a successful Add the object's PresentationId
        /// stays at its previous value, which is 0 for a new object; GetList or GetById returns
        /// objects with their ids.
        /// </summary>
        public static Exception Add(Database Database, Presentation Presentation)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@title", Presentation.Title));
            var Result = Database.Execute("AddNewPresentation", System.Data.CommandType.StoredProcedure, false, Parameters);
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Sends the id the object holds, so editing an object straight after Add sends 0.
        /// </summary>
        public static Exception Edit(Database Database, Presentation Presentation)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@Title", Presentation.Title));
            Parameters.Add(new SqlParameter("@PresentationId", Presentation.PresentationId));
            var Result = Database.Execute("EditPresentation", System.Data.CommandType.StoredProcedure, false, Parameters);
            return Result != null ? Result.Exception : null;
        }

        public static Exception Remove(Database Database, Log.Presentation Presentation)
        {
            // Only the presentation filter is set, and all three status enums are All, so members
            // count whatever their account, register or insurance status.
            var table =  Member.GetMembers(Database, 0, null, null, null, null, null, Presentation, null, null, null, null, null, null, null,
                Member.AccountStatus.All, Member.RegisterStatus.All, Member.InsuranceStatus.All, null, null, null, null, null);
            // A null table is treated like an empty one and lets the delete proceed, unlike
            // Category.Remove, where a null product table blocks it.
            if (table == null || (table != null&& table.Rows.Count ==0))
            {
                List<SqlParameter> Parameters = new List<SqlParameter>();
                Parameters.Add(new SqlParameter("@PresentationId", Presentation.PresentationId));
                var Result = Database.Execute("DeletePresentation", System.Data.CommandType.StoredProcedure, false, Parameters);
                return Result != null ? Result.Exception : null;
            }
            else
                return new ArgumentException("Presentation Can Not Delete.");
        }

        public static Log.Presentation GetById(Database Database, int Id)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@PresentationId", Id));

            // Uses the same procedure as GetList with an id filter; only exactly one row builds an
            // object.
            CommandResult Result = Database.Execute("GetPresentations", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Log.Presentation Presentation = new Presentation();
                Presentation.presentationId = Result.DataTable.Rows[0].Field<int>("PresentationId");
                Presentation.Title = Result.DataTable.Rows[0].Field<string>("Title");
                return Presentation;
            }
            return null;
        }


        /// <summary>
        /// Returns null rather than an empty array when nothing is found or the query fails.
        /// </summary>
        public static Presentation[] GetList(Database Database)
        {
            CommandResult Result = Database.Execute("GetPresentations", System.Data.CommandType.StoredProcedure, true, null);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Presentation> Presentations = new List<Presentation>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Presentation Presentation = new Presentation();
                    Presentation.presentationId = Result.DataTable.Rows[i].Field<int>("PresentationId");
                    Presentation.Title = Result.DataTable.Rows[i].Field<string>("Title");
                    Presentations.Add(Presentation);
                }
                return Presentations.ToArray();
            }
            return null;
        }
       
    }
}
