// Stand-in for SQL Server's client (System.Data.SqlClient): carries out on PostgreSQL the SQL Server
// administration statements the project sends (the backup, the three texts of its resources and
// the login batch), handing the file work to pg_dump and pg_restore.
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
    internal static class Administration
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const string Name = @"\[((?:[^\]]|\]\])+)\]";
        private const string Text = @"N?'((?:[^']|'')*)'";
        private static readonly Regex Backup = new Regex(@"^\s*backup\s+database\s+@(\w+)\s+to\s+disk\s*=\s*@(\w+)\s*$", Options);
        private static readonly Regex CreateDatabase = new Regex(@"^\s*CREATE\s+DATABASE\s+" + Name, Options);
        private static readonly Regex FileList = new Regex(@"^\s*RESTORE\s+FILELISTONLY\s+FROM\s+DISK\s*=\s*" + Text, Options);
        private static readonly Regex RestoreDatabase = new Regex(@"^\s*RESTORE\s+DATABASE\s+" + Name + @"\s+FROM\s+DISK\s*=\s*" + Text, Options);
        private static readonly Regex Move = new Regex(@"MOVE\s+" + Text + @"\s+TO", Options);
        private static readonly Regex CreateLogin = new Regex(@"^\s*USE\s*" + Name + @"\s*;\s*create\s+login\s+" + Name
            + @"\s+with\s+password\s*=\s*'((?:[^']|'')*)'.*EXEC\s+sp_changedbowner\s+'((?:[^']|'')*)'", Options);

        /// <summary>
        /// Carries out the statement when it is one of the administration statements; false when
        /// it is not, so that it goes to PostgreSQL as it is.
        /// </summary>
        internal static bool Execute(SqlCommand command, NpgsqlConnection connection)
        {
            Match match;
            if ((match = Backup.Match(command.CommandText)).Success)
            {
                Tool(connection, "pg_dump", "--format=custom", "--file=" + Value(command, match.Groups[2].Value),
                    "--dbname=" + Value(command, match.Groups[1].Value));
            }
            else if ((match = CreateDatabase.Match(command.CommandText)).Success)
            {
                Statement(connection, "SELECT format('CREATE DATABASE %I', $1)", Unquote(match.Groups[1].Value));
            }
            else if ((match = RestoreDatabase.Match(command.CommandText)).Success)
            {
                string database = Unquote(match.Groups[1].Value), file = Unquote(match.Groups[2].Value);
                DataTable files = Files(connection, file);
                // SQL Server puts each moved file at the path after TO; this stub ignores those
                // paths and only checks that each logical name is one of the two that Files
                // reports.
                foreach (Match move in Move.Matches(command.CommandText))
                    if (files.Select("LogicalName = '" + Unquote(move.Groups[1].Value).Replace("'", "''") + "'").Length == 0)
                        throw new SqlException("Logical file '" + Unquote(move.Groups[1].Value) + "' is not part of the backup.");
                NpgsqlConnection.ClearAllPools();
                Statement(connection, "SELECT format('DROP DATABASE IF EXISTS %I WITH (FORCE)', $1)", database);
                Statement(connection, "SELECT format('CREATE DATABASE %I', $1)", database);
                Tool(connection, "pg_restore", "--no-owner", "--exit-on-error", "--dbname=" + database, file);
                NpgsqlConnection.ClearAllPools();
            }
            else if ((match = CreateLogin.Match(command.CommandText)).Success)
            {
                string owner = Unquote(match.Groups[4].Value);
                Statement(connection, "SELECT format('CREATE ROLE %I LOGIN PASSWORD %L', $1, $2)",
                    Unquote(match.Groups[2].Value), Unquote(match.Groups[3].Value));
                NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
                builder.Database = Unquote(match.Groups[1].Value);
                using (NpgsqlConnection database = new NpgsqlConnection(builder.ConnectionString))
                {
                    database.Open();
                    // The owner of the database owns what is in it, as SQL Server's database owner does.
                    Statement(database, "SELECT format('ALTER DATABASE %I OWNER TO %I', current_database(), $1) "
                        + "UNION ALL SELECT format('ALTER SCHEMA public OWNER TO %I', $1) "
                        + "UNION ALL SELECT format('ALTER TABLE %I.%I OWNER TO %I', n.nspname, c.relname, $1) "
                        + "FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace "
                        + "WHERE n.nspname = 'public' AND c.relkind IN ('r', 'v', 'S') AND NOT EXISTS (SELECT 1 FROM pg_depend d "
                        + "WHERE d.classid = 'pg_class'::regclass AND d.objid = c.oid AND d.deptype IN ('a', 'i')) "
                        + "UNION ALL SELECT format('ALTER FUNCTION %s OWNER TO %I', p.oid::regprocedure, $1) "
                        + "FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'public'", owner);
                }
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// The file list of a backup, or null when the statement is not RESTORE FILELISTONLY.
        /// </summary>
        internal static SqlDataReader Read(SqlCommand command, NpgsqlConnection connection)
        {
            Match match = FileList.Match(command.CommandText);
            if (!match.Success)
                return null;
            return new SqlDataReader(Files(connection, Unquote(match.Groups[1].Value)).CreateDataReader(), null);
        }

        /// <summary>
        /// A backup holds one database: its name is the data file and that name with _log the log
        /// file. Logical name first, physical name second, type third, as SQL Server lists them.
        /// </summary>
        private static DataTable Files(NpgsqlConnection connection, string file)
        {
            Match name = Regex.Match(Tool(connection, "pg_restore", "--list", file), @"^;\s*dbname:\s*(.*?)\s*$", RegexOptions.Multiline);
            if (!name.Success)
                throw new SqlException("The file '" + file + "' holds no database backup.");
            // SQL Server's RESTORE FILELISTONLY gives more columns than these three, such as the
            // file group and the sizes; here only LogicalName, PhysicalName and Type exist, and
            // both rows name the same archive file.
            DataTable files = new DataTable();
            files.Columns.Add("LogicalName");
            files.Columns.Add("PhysicalName");
            files.Columns.Add("Type");
            files.Rows.Add(name.Groups[1].Value, file, "D");
            files.Rows.Add(name.Groups[1].Value + "_log", file, "L");
            return files;
        }

        private static string Value(SqlCommand command, string name)
        {
            foreach (SqlParameter parameter in command.Parameters.Items)
                if (parameter.ParameterName.TrimStart('@').Equals(name, StringComparison.OrdinalIgnoreCase))
                    return Convert.ToString(parameter.Value);
            throw new SqlException("Must declare the scalar variable \"@" + name + "\".");
        }

        private static string Unquote(string value)
        {
            return value.Replace("]]", "]").Replace("''", "'");
        }

        /// <summary>
        /// Runs each statement that the query, given its values as parameters, writes out.
        /// </summary>
        private static void Statement(NpgsqlConnection connection, string query, params object[] values)
        {
            List<string> statements = new List<string>();
            using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
            {
                foreach (object value in values)
                    command.Parameters.Add(new NpgsqlParameter { Value = value });
                using (NpgsqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        statements.Add(reader.GetString(0));
            }
            foreach (string statement in statements)
                using (NpgsqlCommand command = new NpgsqlCommand(statement, connection))
                    command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs a PostgreSQL client program against the connection's server and gives its output.
        /// </summary>
        private static string Tool(NpgsqlConnection connection, string program, params string[] arguments)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            ProcessStartInfo start = new ProcessStartInfo(program);
            foreach (string argument in arguments)
                start.ArgumentList.Add(argument);
            start.Environment["PGHOST"] = builder.Host;
            start.Environment["PGPORT"] = builder.Port.ToString();
            if (!string.IsNullOrEmpty(builder.Username))
                start.Environment["PGUSER"] = builder.Username;
            if (!string.IsNullOrEmpty(builder.Password))
                start.Environment["PGPASSWORD"] = builder.Password;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new SqlException(program + ": " + error.Result.Trim());
                return output;
            }
        }
    }
}
