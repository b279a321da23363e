/*
 * Reads and writes account records through stored procedures run by Database.Execute. Add, Edit
 * and Remove return the exception of a failed call, or null on success, instead of throwing.
 * GetList and GetById return null when nothing usable comes back. Remove deletes an account only
 * after the transaction, ticket and cost lookups all report no rows for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class Account
    {
        /// <summary>
        /// Has no public setter, so Add and the readers below are what fill it; a new Account keeps
        /// 0 until it is added.
        /// </summary>
        int accountId;
        public int AccountId
        {
            get { return accountId; }
        }

        string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public static Exception Add(Database Database, Account Account)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@title", Account.Title));

            // Run as a query so the new key comes back; it is copied into the object only when
            // exactly one row returns without an exception.
            CommandResult result = Database.Execute("AddNewAccount", CommandType.StoredProcedure, true, Parameters);
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
                Account.accountId =(int) result.DataTable.Rows[0].Field<decimal>("AccountId");
            return result != null ? result.Exception : null;
        }

        public static Exception Edit(Database Database, Account Account)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@Title", Account.Title));
            Parameters.Add(new SqlParameter("@AccountId", Account.AccountId));

            CommandResult result = Database.Execute("EditAccount", CommandType.StoredProcedure, false, Parameters);
            return result != null ? result.Exception : null;
        }

        public static Exception Remove(Database Database, Account Account)
        {
            // The zeros and nulls leave the other filters open, so only the account narrows the
            // search.
            DataTable table = Transaction.GetTransactions(Database, 0, null, null, null, null, null, null, Account, Transaction.Transaction_Type.All);
            if (table != null && table.Rows.Count == 0)
            {
                table = Ticket.GetTickets(Database, null, null, null, 0, null, Account);
                if (table != null && table.Rows.Count == 0)
                {
                    table = Cost.GetCosts(Database, 0, null, null, Account, null, null);
                    if (table != null && table.Rows.Count == 0)
                    {
                        List<SqlParameter> p = new List<SqlParameter>();
                        p.Add(new SqlParameter("@AccountId", Account.AccountId));

                        CommandResult Result = Database.Execute("DeleteAccount", CommandType.StoredProcedure, false, p);
                        return Result != null ? Result.Exception : null;
                    }
                }
            }
                // Reached when any lookup finds rows or returns null, so a failed lookup also
                // blocks the delete.
                return new ArgumentException("Account Can Not Delete.");
        }

        /// <summary>
        /// Gives null, not an empty array, when the call fails or returns no rows.
        /// </summary>
        public static Account[] GetList(Database Database)
        {
            CommandResult result = Database.Execute("GetAccounts", CommandType.StoredProcedure, true, null);
            if (result != null
                && result.Exception == null
                && result.DataTable != null
                && result.DataTable.Rows.Count > 0)
            {
                List<Account> list = new List<Account>();

                for (int i = 0; i < result.DataTable.Rows.Count; i++)
                {
                    Account d = new Account();
                    d.accountId = result.DataTable.Rows[i].Field<int>("AccountId"); 
                    d.Title = result.DataTable.Rows[i].Field<string>("Title");
                    list.Add(d);
                }

                if (list.Count > 0)
                    return list.ToArray();
            }

            return null;
        }

        public static Account GetById(Database Database, int Id)
        {
            List<SqlParameter> p = new List<SqlParameter>();
            p.Add(new SqlParameter("@AccountId", Id));

            // Reuses the list procedure with an id filter; zero or several rows give null.
            CommandResult result = Database.Execute("GetAccounts", CommandType.StoredProcedure, true, p);
            if (result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1)
            {
                Account d = new Account();
                d.accountId = result.DataTable.Rows[0].Field<int>("AccountId");
                d.Title = result.DataTable.Rows[0].Field<string>("Title");

                return d;
            }
            else return null;
        }

        /// <summary>
        /// Returns the title, which stays null until one is set.
        /// </summary>
        public override string ToString()
        {
            return this.title;
        }
    }
}
