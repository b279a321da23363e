// Stand-in for SQL Server's client (System.Data.SqlClient): SQL Server can't be had here, so the
// connection hands the work to PostgreSQL through Npgsql. Only the members the project calls.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal NpgsqlConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new NpgsqlConnection(Translate(connectionString));
        }

        /// <summary>
        /// Turns SQL Server connection keys into Npgsql's. Without a catalog the connection goes
        /// to the server's own database, as SQL Server goes to master.
        /// </summary>
        private static string Translate(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = connectionString;
            NpgsqlConnectionStringBuilder result = new NpgsqlConnectionStringBuilder();
            result.Database = "postgres";
            bool integrated = false;
            // SqlClient rejects a key it does not know with an ArgumentException; this loop skips
            // any key that is not listed below.
            foreach (string key in given.Keys)
            {
                string value = Convert.ToString(given[key]);
                switch (key.ToLowerInvariant())
                {
                    case "data source":
                    case "server":
                        string[] hostAndPort = value.Split(',');
                        result.Host = hostAndPort[0].Trim();
                        if (hostAndPort.Length > 1)
                            result.Port = int.Parse(hostAndPort[1].Trim());
                        break;
                    case "initial catalog":
                    case "database":
                        result.Database = value;
                        break;
                    case "user id":
                        result.Username = value;
                        break;
                    case "password":
                        result.Password = value;
                        break;
                    case "connect timeout":
                        result.Timeout = int.Parse(value);
                        break;
                    case "integrated security":
                    case "trusted_connection":
                        integrated = value.ToLowerInvariant() == "true" || value.ToLowerInvariant() == "sspi" || value.ToLowerInvariant() == "yes";
                        break;
                }
            }
            if (integrated)
            {
                result.Username = null;
                result.Password = null;
            }
            return result.ConnectionString;
        }

        public ConnectionState State
        {
            get { return Connection.State; }
        }

        public void Open()
        {
            try
            {
                Connection.Open();
            }
            catch (NpgsqlException ex)
            {
                throw new SqlException(ex);
            }
        }

        public void Close()
        {
            Connection.Close();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(null, this);
        }

        /// <summary>
        /// Only the "Databases" collection: a table with the column database_name.
        /// </summary>
        public DataTable GetSchema(string collectionName)
        {
            // SQL Server's client offers many collections, and its Databases table also has the
            // columns dbid and create_date; this stub has only database_name.
            if (collectionName != "Databases")
                throw new ArgumentException("Unknown collection: " + collectionName);
            DataTable table = new DataTable(collectionName);
            SqlCommand command = new SqlCommand("SELECT datname::text AS database_name FROM pg_database WHERE NOT datistemplate", this);
            new SqlDataAdapter(command).Fill(table);
            return table;
        }
    }
}
