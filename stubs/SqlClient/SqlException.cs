// Stand-in for SQL Server's client (System.Data.SqlClient): what a failed command throws, carrying
// PostgreSQL's message.
using System.Data.Common;

namespace System.Data.SqlClient
{
    public class SqlException : DbException
    {
        internal SqlException(Exception inner) : base(inner.Message, inner)
        {
        }

        internal SqlException(string message) : base(message)
        {
        }
    }
}
