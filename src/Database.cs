/*
 * Holds SQL Server connection settings and runs commands for the record classes and for server
 * administration. Execute opens a new connection for each call and returns a CommandResult rather
 * than throwing, so callers check its Exception and DataTable. The restore path loads SQL
 * templates from the assembly resources and fills their % placeholders in PrepareCommand.
 * GetFileRestored then reads the backup's data and log file names, and RestoreFinall.sql runs with
 * those names filled in. Restore and CreateLogin use Windows authentication to the server, not the
 * stored user name and password. BackUp and CheckConnection use the stored string.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class Database
    {

        /// <summary>
        /// Shared connection built by the constructors; only Connected and CreateCommand use it,
        /// while the other calls open their own connections.
        /// </summary>
        SqlConnection connection;
        string databaseName;
        string serverName;
        string userName;
        string password;
        /// <summary>
        /// Execute, CheckConnection and BackUp read this on every call, so changing it affects
        /// later calls; the shared connection keeps the string it was built with.
        /// </summary>
        public string connectionString;

        public string DatabaseName
        {
            get
            {
                return this.databaseName;
            }
            set
            {
                this.databaseName = value;
            }
        }

        public string ServerName
        {
            get
            {
                return this.serverName;
            }
            set
            {
                this.serverName = value;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Reports only whether the shared connection is open; any exception while checking gives
        /// false.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    if (this.connection.State == ConnectionState.Open)
                        return true;
                }
                catch
                {
                }

                return false;
            }
        }

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
            this.connection = new SqlConnection(this.connectionString);
        }

        /// <summary>
        /// Setting the name properties after construction does not rebuild connectionString or the
        /// shared connection.
        /// </summary>
        public Database(string serverName, string databaseName, string userName, string passWord)
        {
            this.serverName = serverName;
            this.databaseName = databaseName;
            this.userName = userName;
            this.Password = passWord;

            // Builds a SQL authentication string from the four parts exactly as given.
            this.connectionString = "Data Source=" + serverName + ";" + "Initial Catalog=" + databaseName + ";" +
                                  "User ID=" + userName + ";" + "Password=" + passWord;

            this.connection = new SqlConnection(this.connectionString);
        }

        /// <summary>
        /// Never throws. On success the result carries a filled table for queries, or no table for
        /// non-queries; on any exception it is a result built from that exception. IsQuery picks
        /// SqlDataAdapter.Fill or ExecuteNonQuery, so a procedure whose rows are needed must be run
        /// with IsQuery true.
        /// </summary>
        public CommandResult Execute(string CommandText, CommandType Type, bool IsQuery, List<SqlParameter> Parameters)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                try
                {
                    CommandResult result = new CommandResult();

                    cn.Open();

                    using (SqlCommand command = new SqlCommand(CommandText, cn))
                    {
                        // A null list means no parameters. Callers build a new list for each call,
                        // since a SqlParameter can belong to only one command's collection.
                        for (int i = 0; Parameters != null && i < Parameters.Count; i++)
                            command.Parameters.Add(Parameters[i]);

                        command.CommandType = Type;

                        if (IsQuery)
                        {
                            DataTable d = new DataTable();
                            SqlDataAdapter adapter = new SqlDataAdapter(command);
                            adapter.Fill(d);

                            result.DataTable = d;
                        }
                        else
                            command.ExecuteNonQuery();
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    return new CommandResult(ex);
                }
                finally
                {
                    // The using block disposes cn in any case; here it is closed early only when
                    // it reached the open state.
                    if (cn != null && cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Connects to the server itself with Windows authentication and scans the server's list of
        /// databases.
        /// </summary>
        public static bool IsExist(string serverName, string databaseName)
        {
            SqlConnection conn = null;
            try
            {
                string connectionString = "Data Source=" + serverName + "; Integrated Security=True;";
                conn = new SqlConnection(connectionString);
                conn.Open();
                DataTable databases = conn.GetSchema("Databases");
                foreach (DataRow database in databases.Rows)
                {
                    // Both names go through ToLower, so "Logs" matches "logs".
                    if (database.Field<string>("database_name").ToLower() == databaseName.ToLower())
                    {
                        conn.Close();
                        return true;
                    }
                }
                conn.Close();
            }
            catch
            {
                if (conn != null) conn.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens a throwaway connection with the stored string and returns the open failure, or
        /// null when the server accepted it.
        /// </summary>
        public Exception CheckConnection()
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    return ex;
                }
                finally
                {
                    if (cn != null && cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The command is bound to the shared connection, which nothing in this class opens, so the
        /// caller must open it before running the command; null if creation throws.
        /// </summary>
        public SqlCommand CreateCommand()
        {
            try
            {
                return this.connection.CreateCommand();
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Restores over databaseName on serverName from the fields: Restore.sql lists the backup's
        /// files, then RestoreFinall.sql runs with their names. Any exception, or a false from a
        /// step, gives false.
        /// </summary>
        public bool Restore(string backupPath)
        {
            try
            {

                // Windows authentication to the server with a one-second connect timeout; no
                // database is named in the string.
                string ConnectionString = "Server=" + serverName + ";Trusted_Connection=True;Connect Timeout=1;Max Pool Size=1;Connection Lifetime=10;";
                string SQL;
                string DataFile = "";
                string LogFile = "";

                // The empty path makes %DatabasePath% a lone backslash, because PrepareCommand
                // appends one.
                if (GetFileRestored(ConnectionString, databaseName, "", backupPath, ref DataFile, ref LogFile))
                {
                    SQL = PrepareCommand("RestoreFinall.sql", databaseName, "", backupPath);
                    // %OldData% and %OldLog% are filled after PrepareCommand because they come
                    // from the backup's file list, not from the arguments.
                    SQL = SQL.Replace("%OldData%", DataFile).Replace("%OldLog%", LogFile);
                    return ExecuteSQLCommand(ConnectionString, SQL);
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Takes server and database from the arguments, not the fields, and does not change the
        /// fields. It first runs CreateNewDatabase.sql with the given database path, and the
        /// restore steps run only if that succeeds.
        /// </summary>
        public bool Restore(string serverName, string databaseName, string backupPath, string databasePath)
        {
            try
            {
                string ConnectionString = "Server=" + serverName + ";Trusted_Connection=True;Connect Timeout=1;Max Pool Size=1;Connection Lifetime=10;";
                string SQL = PrepareCommand("CreateNewDatabase.sql", databaseName, databasePath, backupPath);
                if (ExecuteSQLCommand(ConnectionString, SQL))
                {
                    string DataFile = "";
                    string LogFile = "";
                    if (GetFileRestored(ConnectionString, databaseName, "", backupPath, ref  DataFile, ref LogFile))
                    {
                        // Unlike the file listing above it, this step receives the real
                        // databasePath.
                        SQL = PrepareCommand("RestoreFinall.sql", databaseName, databasePath, backupPath);
                        SQL = SQL.Replace("%OldData%", DataFile).Replace("%OldLog%", LogFile);
                        return ExecuteSQLCommand(ConnectionString, SQL);
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Differs from the six-argument overload in filling %DatabasePath% from the databaseName
        /// field and in writing any error message to the console.
        /// </summary>
        private bool GetFileRestored(string ConnectionString, string DatabaseName, string backupPath, ref string DataFile, ref string LogFile)
        {
            SqlConnection cn = new SqlConnection(ConnectionString);
            SqlCommand cm = cn.CreateCommand();
            cm.CommandText = PrepareCommand("Restore.sql", DatabaseName, databaseName, backupPath);
            try
            {
                cn.Open();
                SqlDataReader Reader = cm.ExecuteReader();
                while (Reader.Read())
                {
                    if (Reader.GetString(2) == "D")
                        DataFile = Reader.GetString(0);
                    else
                        LogFile = Reader.GetString(0);
                }
                Reader.Close();
                Reader.Dispose();
            }
            catch (SqlException e)
            {

                Console.WriteLine(e.Message);
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            finally
            {
                if (cn.State == ConnectionState.Open)
                    cn.Close();

                cm.Dispose();
                cn.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Database name and file go in as parameters. The server writes the file, so the path is
        /// read on the server's machine. Returns the exception, or null on success.
        /// </summary>
        public Exception BackUp(string fileName)
        {
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                try
                {
                    cn.Open();

                    SqlCommand command = cn.CreateCommand();

                    command.CommandText = "backup database @DatabaseName to disk = @FileName";
                    command.Parameters.Add(new SqlParameter("@DatabaseName", this.databaseName));
                    command.Parameters.Add(new SqlParameter("@FileName", fileName));
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    return ex;
                }
                finally
                {
                    if (cn != null && cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resource keys drop the extension, so "Restore.sql" is looked up as "Restore". Returns an
        /// empty string if the lookup throws.
        /// </summary>
        private string LoadSQLFromAssembly(string Name)
        {
            try
            {
                Name = Name.Replace(".sql", "");
                return (string)Properties.Resources.ResourceManager.GetObject(Name);
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Sends the whole script as one command text on its own connection; true only if it ran
        /// without an exception.
        /// </summary>
        private bool ExecuteSQLCommand(string ConnectionString, string Commands)
        {
            SqlConnection cn = new SqlConnection(ConnectionString);
            SqlCommand cm = cn.CreateCommand();
            cm.CommandText = Commands;
            try
            {
                cn.Open();
                cm.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }
            finally
            {
                if (cn.State == ConnectionState.Open)
                    cn.Close();

                cm.Dispose();
                cn.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Placeholders are replaced as plain text: with DatabaseName db1 and path dir, %Database%
        /// becomes db1 and %DatabasePath% becomes dir followed by a backslash.
        /// </summary>
        private string PrepareCommand(string Name, string DatabaseName, string DataBasePath, string BackUpFile)
        {
            string Command = LoadSQLFromAssembly(Name);
            // ResourceManager.GetObject returns null for a missing name, and that null is passed
            // on to the caller.
            if (Command == null)
                return null;

            Command = Command.Replace("%Database%", DatabaseName);
            Command = Command.Replace("%DatabasePath%", DataBasePath + @"\");
            Command = Command.Replace("%BackUpPath%", BackUpFile);
            return Command;
        }

        /// <summary>
        /// Runs Restore.sql and walks its rows: column 0 holds a file name and column 2 its type.
        /// "D" marks the data file and any other value the log file, and when several rows share a
        /// type the last one wins. The ref outputs keep their incoming values if no row sets them.
        /// Returns false on any exception.
        /// </summary>
        private bool GetFileRestored(string ConnectionString, string DatabaseName, string DataBasePath, string BackUpPath, ref string DataFile, ref string LogFile)
        {
            SqlConnection cn = new SqlConnection(ConnectionString);
            SqlCommand cm = cn.CreateCommand();
            cm.CommandText = PrepareCommand("Restore.sql", DatabaseName, DataBasePath, BackUpPath);
            try
            {
                cn.Open();
                SqlDataReader Reader = cm.ExecuteReader();
                while (Reader.Read())
                {
                    if (Reader.GetString(2) == "D")
                        DataFile = Reader.GetString(0);
                    else
                        LogFile = Reader.GetString(0);
                }
                Reader.Close();
                Reader.Dispose();
            }
            catch
            {
                return false;
            }
            finally
            {
                if (cn.State == ConnectionState.Open)
                    cn.Close();

                cm.Dispose();
                cn.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Runs one batch over a Windows-authenticated server connection. It switches to the
        /// database, creates a SQL login with the given password, that database as default and
        /// expiration and policy checks off, then makes the login owner of that database with
        /// sp_changedbowner. True only if the batch ran without an exception.
        /// </summary>
        public bool CreateLogin(string serverName, string databaseName, string userName, string password)
        {

            SqlConnection cn = null;
            bool created = false;
            try
            {
                string ConnectionString = "Server=" + serverName + ";Trusted_Connection=True;Connect Timeout=1;Max Pool Size=1;Connection Lifetime=10;";
                cn = new SqlConnection(ConnectionString);
                cn.Open();

                SqlCommand cm = cn.CreateCommand();
                // Names are bracket-quoted and the password and owner name have their quotes
                // doubled before being spliced into the batch text.
                cm.CommandText = "USE" + QuoteName(databaseName) + ";create login " + QuoteName(userName) + " with password = '" + QuoteString(password) + "',DEFAULT_DATABASE=" + QuoteName(databaseName) + ",CHECK_EXPIRATION=OFF,CHECK_POLICY=OFF;" +
                    ";EXEC sp_changedbowner '" + QuoteString(userName) + "';";

                cm.ExecuteNonQuery();
                created = true;
            }
            catch { }
            // cn stays null if the connection could not be built; the empty catch covers that case
            // and a failed close.
            try
            {
                cn.Close();
            }
            catch { }
            return created;
        }

        /// <summary>
        /// "a]b" becomes "[a]]b]" and null becomes "[]".
        /// </summary>
        private static string QuoteName(string value)
        {
            return "[" + (value ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a T-SQL string literal, e.g. it's becomes
        /// it''s; null becomes an empty string.
        /// </summary>
        private static string QuoteString(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
