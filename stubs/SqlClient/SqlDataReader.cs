// Stand-in for SQL Server's client (System.Data.SqlClient): reads the rows of a command run on
// PostgreSQL. Only the members the project calls.
using System.Data.Common;

namespace System.Data.SqlClient
{
    public class SqlDataReader : IDisposable
    {
        internal DbDataReader Reader;
        private IDisposable owner;

        internal SqlDataReader(DbDataReader reader, IDisposable owner)
        {
            Reader = reader;
            this.owner = owner;
        }

        public bool Read()
        {
            try
            {
                return Reader.Read();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                throw new SqlException(ex);
            }
        }

        public string GetString(int i)
        {
            return Reader.GetString(i);
        }

        public void Close()
        {
            Reader.Close();
        }

        public void Dispose()
        {
            Reader.Dispose();
            if (owner != null)
                owner.Dispose();
        }
    }
}
