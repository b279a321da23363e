/*
 * Reads and writes message records through stored procedures run by Database.Execute. Add and Edit
 * send every field, turning most null strings and every null date or time into empty strings.
 * Dates and times are sent as their ToString text. Add copies the key the procedure returns back
 * into the object. GetMessages turns only the arguments given into filters, and GeMessageByID
 * reads the first row of an id lookup back into an object, parsing the stored date and time text.
 * Add, Edit and Remove return an exception, or null on success, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class Message
    {
        /// <summary>
        /// Set only inside the assembly. Add fills it from the returned row and GeMessageByID from
        /// the table, and Edit and Remove use it to pick the row, so an object not yet added
        /// carries 0.
        /// </summary>
        public decimal MessageId { get; internal set; }
        public MessageType Type { get; set; }
        public string Reference { get; set; }
        public int ReferenceId { get; set; }
        public string Value { get; set; }
        public string DefaultId { get; set; }
        public string Parameter1 { get; set; }
        public string Parameter2 { get; set; }
        public string Parameter3 { get; set; }
        public string Parameter4 { get; set; }
        public string Parameter5 { get; set; }
        public string Parameter6 { get; set; }
        public string Parameter7 { get; set; }
        public string Parameter8 { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Dates and times are stored as their ToString text and read back through Parse, so the
        /// two must round-trip for a stored value to survive.
        /// </summary>
        public Process.Date GenerateDate { get; set; }
        public Process.Time GenerateTime { get; set; }
        public Process.Date ExpireDate { get; set; }
        /// <summary>
        /// Expired and Sent are always sent, as false when never set.
        /// </summary>
        public bool Expired { get; set; }
        public bool Sent { get; set; }
        public Process.Date SentDate { get; set; }
        public Process.Time SentTime { get; set; }
        public string SentReferenceId { get; set; }
        public bool Active { get; set; }

        public static Exception Add(Database Database, Message Message)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            // The enum goes to the database as its int value, the same form GetMessages filters on
            // and GeMessageByID casts back.
            Parameters.Add(new SqlParameter("@Type", (int)Message.Type));
            Parameters.Add(new SqlParameter("@Reference", Message.Reference));
            Parameters.Add(new SqlParameter("@ReferenceId", Message.ReferenceId));
            // Value, the eight parameters and SentReferenceId become empty strings when null, but
            // Reference, DefaultId and Mobile are sent as they are.
            Parameters.Add(new SqlParameter("@Value", Message.Value != null ? Message.Value : ""));
            Parameters.Add(new SqlParameter("@DefaultId", Message.DefaultId));
            Parameters.Add(new SqlParameter("@Parameter1", Message.Parameter1 != null ? Message.Parameter1 : ""));
            Parameters.Add(new SqlParameter("@Parameter2", Message.Parameter2 != null ? Message.Parameter2 : ""));
            Parameters.Add(new SqlParameter("@Parameter3", Message.Parameter3 != null ? Message.Parameter3 : ""));
            Parameters.Add(new SqlParameter("@Parameter4", Message.Parameter4 != null ? Message.Parameter4 : ""));
            Parameters.Add(new SqlParameter("@Parameter5", Message.Parameter5 != null ? Message.Parameter5 : ""));
            Parameters.Add(new SqlParameter("@Parameter6", Message.Parameter6 != null ? Message.Parameter6 : ""));
            Parameters.Add(new SqlParameter("@Parameter7", Message.Parameter7 != null ? Message.Parameter7 : ""));
            Parameters.Add(new SqlParameter("@Parameter8", Message.Parameter8 != null ? Message.Parameter8 : ""));
            Parameters.Add(new SqlParameter("@Mobile", Message.Mobile));
            // A missing date or time is sent as an empty string, so the stored column holds text
            // rather than a database null.
            Parameters.Add(new SqlParameter("@GenerateDate", Message.GenerateDate != null ? Message.GenerateDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@GenerateTime", Message.GenerateTime != null ? Message.GenerateTime.ToString() : ""));
            Parameters.Add(new SqlParameter("@ExpireDate", Message.ExpireDate != null ? Message.ExpireDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@Expired", Message.Expired));
            Parameters.Add(new SqlParameter("@Sent", Message.Sent));
            Parameters.Add(new SqlParameter("@SentDate", Message.SentDate != null ? Message.SentDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@SentTime", Message.SentTime != null ? Message.SentTime.ToString() : ""));
            Parameters.Add(new SqlParameter("@SentReferenceId", Message.SentReferenceId != null ? Message.SentReferenceId : ""));

            // Run as a query so the new MessageId comes back; it is copied only when exactly one
            // row returns without an exception.
            CommandResult result = Database.Execute("AddNewMessage", CommandType.StoredProcedure, true, Parameters);
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
                Message.MessageId = result.DataTable.Rows[0].Field<decimal>("MessageId");
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// Sends the same fields as Add plus MessageId, which picks the row. Every field is sent,
        /// not only changed ones, so the object should hold the full current record before editing.
        /// </summary>
        public static Exception Edit(Database Database, Message Message)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MessageId", Message.MessageId));
            Parameters.Add(new SqlParameter("@Type", (int)Message.Type));
            Parameters.Add(new SqlParameter("@Reference", Message.Reference));
            Parameters.Add(new SqlParameter("@ReferenceId", Message.ReferenceId));
            Parameters.Add(new SqlParameter("@Value", Message.Value != null ? Message.Value : ""));
            Parameters.Add(new SqlParameter("@DefaultId", Message.DefaultId));
            Parameters.Add(new SqlParameter("@Parameter1", Message.Parameter1 != null ? Message.Parameter1 : ""));
            Parameters.Add(new SqlParameter("@Parameter2", Message.Parameter2 != null ? Message.Parameter2 : ""));
            Parameters.Add(new SqlParameter("@Parameter3", Message.Parameter3 != null ? Message.Parameter3 : ""));
            Parameters.Add(new SqlParameter("@Parameter4", Message.Parameter4 != null ? Message.Parameter4 : ""));
            Parameters.Add(new SqlParameter("@Parameter5", Message.Parameter5 != null ? Message.Parameter5 : ""));
            Parameters.Add(new SqlParameter("@Parameter6", Message.Parameter6 != null ? Message.Parameter6 : ""));
            Parameters.Add(new SqlParameter("@Parameter7", Message.Parameter7 != null ? Message.Parameter7 : ""));
            Parameters.Add(new SqlParameter("@Parameter8", Message.Parameter8 != null ? Message.Parameter8 : ""));
            Parameters.Add(new SqlParameter("@Mobile", Message.Mobile));
            Parameters.Add(new SqlParameter("@GenerateDate", Message.GenerateDate != null ? Message.GenerateDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@GenerateTime", Message.GenerateTime != null ? Message.GenerateTime.ToString() : ""));
            Parameters.Add(new SqlParameter("@ExpireDate", Message.ExpireDate != null ? Message.ExpireDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@Expired", Message.Expired));
            Parameters.Add(new SqlParameter("@Sent", Message.Sent));
            Parameters.Add(new SqlParameter("@SentDate", Message.SentDate != null ? Message.SentDate.ToString() : ""));
            Parameters.Add(new SqlParameter("@SentTime", Message.SentTime != null ? Message.SentTime.ToString() : ""));
            Parameters.Add(new SqlParameter("@SentReferenceId", Message.SentReferenceId != null ? Message.SentReferenceId : ""));

            // Run as a non-query, so nothing is read back; a null return means only that no
            // exception was raised.
            CommandResult result = Database.Execute("EditMessage", CommandType.StoredProcedure, false, Parameters);
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// Only MessageId is sent; every other property is ignored.
        /// </summary>
        public static Exception Remove(Database Database, Message Message)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@MessageId", Message.MessageId));

            CommandResult result = Database.Execute("DeleteMessage", CommandType.StoredProcedure, false, Parameters);
            return result != null ? result.Exception : null;
        }

        /// <summary>
        /// Looks up by id alone and returns null when the table is null or empty. When rows come
        /// back only the first is used.
        /// </summary>
        public static Message GeMessageByID(Database Database, decimal MessageId)
        {
            DataTable Table = GetMessages(Database, MessageId);
            if (Table == null || (Table != null && Table.Rows.Count == 0))
                return null;

            Message Message = new Message();
            Message.MessageId = Table.Rows[0].Field<decimal>("MessageId");
            // Field<T> with a value type throws on a database null, so Type, ReferenceId, Expired
            // and Sent must be filled in the row. The int is cast to MessageType with no range
            // check, so an unknown number still gives an enum value.
            Message.Type = (MessageType)Table.Rows[0].Field<int>("Type");
            Message.Reference = Table.Rows[0].Field<string>("Reference");
            Message.ReferenceId = Table.Rows[0].Field<int>("ReferenceId");
            Message.Value = Table.Rows[0].Field<string>("Value");
            Message.DefaultId = Table.Rows[0].Field<string>("DefaultId");
            Message.Parameter1 = Table.Rows[0].Field<string>("Parameter1");
            Message.Parameter2 = Table.Rows[0].Field<string>("Parameter2");
            Message.Parameter3 = Table.Rows[0].Field<string>("Parameter3");
            Message.Parameter4 = Table.Rows[0].Field<string>("Parameter4");
            Message.Parameter5 = Table.Rows[0].Field<string>("Parameter5");
            Message.Parameter6 = Table.Rows[0].Field<string>("Parameter6");
            Message.Parameter7 = Table.Rows[0].Field<string>("Parameter7");
            Message.Parameter8 = Table.Rows[0].Field<string>("Parameter8");
            Message.Mobile = Table.Rows[0].Field<string>("Mobile");
            // Date and time columns come back as text and are turned into objects by the Process
            // parsers; a failure there propagates to the caller.
            Message.GenerateDate = Process.Date.Parse(Table.Rows[0].Field<string>("GenerateDate"));
            Message.GenerateTime = Process.Time.Parse(Table.Rows[0].Field<string>("GenerateTime"));
            Message.ExpireDate = Process.Date.Parse(Table.Rows[0].Field<string>("ExpireDate"));
            Message.Expired = Table.Rows[0].Field<bool>("Expired");
            Message.Sent = Table.Rows[0].Field<bool>("Sent");
            Message.SentDate = Process.Date.Parse(Table.Rows[0].Field<string>("SentDate"));
            Message.SentTime = Process.Time.Parse(Table.Rows[0].Field<string>("SentTime"));
            Message.SentReferenceId = Table.Rows[0].Field<string>("SentReferenceId");

            return Message;
        }

        public static DataTable GetMessages(Database Database,
                                            decimal? MessageId = null,
                                            string Reference = null,
                                            int? ReferenceId = null,
                                            string Value = null,
                                            MessageType? Type = null,
                                            bool? Expired = null,
                                            Process.Date GenerateDateStart = null,
                                            Process.Date GenerateDateFinish = null,
                                            Process.Date SentDateStart = null,
                                            Process.Date SentDateFinish = null,
                                            bool? Sent = null,
                                            string Mobile = null)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            if (MessageId != null)
                Parameters.Add(new SqlParameter("@MessageId", MessageId));
            if (Reference != null)
                Parameters.Add(new SqlParameter("@Reference", Reference));
            if (ReferenceId != null)
                Parameters.Add(new SqlParameter("@ReferenceId", ReferenceId));
            if (Value != null)
                Parameters.Add(new SqlParameter("@Value", Value));
            // Sent as the enum's int value, matching how Add stores it.
            if (Type != null)
                Parameters.Add(new SqlParameter("@Type", (int)Type));
            if (Expired != null)
                Parameters.Add(new SqlParameter("@Expired", Expired));
            // Range bounds are sent as the dates' ToString text, the same form Add stores, so
            // range matching depends on how the procedure compares that text.
            if (GenerateDateStart != null)
                Parameters.Add(new SqlParameter("@GenerateDateStart", GenerateDateStart.ToString()));
            if (GenerateDateFinish != null)
                Parameters.Add(new SqlParameter("@GenerateDateFinish", GenerateDateFinish.ToString()));
            if (SentDateStart != null)
                Parameters.Add(new SqlParameter("@SentDateStart", SentDateStart.ToString()));
            if (SentDateFinish != null)
                Parameters.Add(new SqlParameter("@SentDateFinish", SentDateFinish.ToString()));
            if (Sent != null)
                Parameters.Add(new SqlParameter("@Sent", Sent.Value));
            if (Mobile != null)
                Parameters.Add(new SqlParameter("@Mobile", Mobile));

            CommandResult result = Database.Execute("GetMessages", CommandType.StoredProcedure, true, Parameters);
            // Only the table is passed back; any exception held in the result is dropped, so
            // callers cannot read the cause of a failure from here.
            return result != null ? result.DataTable : null;
        }
    }
}
