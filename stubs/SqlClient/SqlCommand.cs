// Stand-in for SQL Server's client (System.Data.SqlClient): runs a command on PostgreSQL through
// Npgsql. A stored procedure runs as SELECT * FROM name("param" => $1, ...); text goes as it is,
// with its @parameters, but for the SQL Server administration statements (see Administration).
using System.Text;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlCommand : IDisposable
    {
        private SqlConnection connection;

        internal SqlConnection Connection
        {
            get { return connection; }
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public SqlParameterCollection Parameters { get; private set; }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            CommandType = CommandType.Text;
            Parameters = new SqlParameterCollection();
            this.connection = connection;
        }

        /// <summary>
        /// The procedure's name and the parameter names go lower-cased and without '@'; the names
        /// are quoted, so that one PostgreSQL keeps for itself (such as time) still fits.
        /// </summary>
        private NpgsqlCommand Build()
        {
            NpgsqlCommand command = new NpgsqlCommand();
            command.Connection = connection.Connection;
            if (CommandType == CommandType.StoredProcedure)
            {
                StringBuilder sql = new StringBuilder("SELECT * FROM " + CommandText.ToLowerInvariant() + "(");
                foreach (SqlParameter parameter in Parameters.Items)
                {
                    if (parameter.Value == null)
                        continue;
                    command.Parameters.Add(new NpgsqlParameter { Value = parameter.Value });
                    if (command.Parameters.Count > 1)
                        sql.Append(", ");
                    sql.Append("\"" + parameter.ParameterName.TrimStart('@').ToLowerInvariant() + "\" => $" + command.Parameters.Count);
                }
                command.CommandText = sql.Append(")").ToString();
            }
            else
            {
                command.CommandText = CommandText;
                foreach (SqlParameter parameter in Parameters.Items)
                    command.Parameters.AddWithValue(parameter.ParameterName.TrimStart('@'), parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand command = Build())
            {
                try
                {
                    // When pg_dump or pg_restore can't be started, the exception from
                    // Process.Start passes through uncaught, where SQL Server reports a failed
                    // BACKUP or RESTORE as a SqlException.
                    if (CommandType == CommandType.Text && Administration.Execute(this, connection.Connection))
                        return -1;
                    return command.ExecuteNonQuery();
                }
                catch (NpgsqlException ex)
                {
                    throw new SqlException(ex);
                }
            }
        }

        public SqlDataReader ExecuteReader()
        {
            NpgsqlCommand command = Build();
            try
            {
                SqlDataReader administration = CommandType == CommandType.Text ? Administration.Read(this, connection.Connection) : null;
                if (administration != null)
                {
                    command.Dispose();
                    return administration;
                }
                return new SqlDataReader(command.ExecuteReader(), command);
            }
            catch (NpgsqlException ex)
            {
                command.Dispose();
                throw new SqlException(ex);
            }
        }

        public void Dispose()
        {
        }
    }
}
