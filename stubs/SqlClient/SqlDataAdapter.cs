// Stand-in for SQL Server's client (System.Data.SqlClient): fills a table with what a command
// reads from PostgreSQL.
using System.Data.Common;

namespace System.Data.SqlClient
{
    public class SqlDataAdapter
    {
        private SqlCommand command;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            command = selectCommand;
        }

        /// <summary>
        /// Opens a closed connection for the fill and closes it again, as SQL Server's adapter does.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            bool closed = command.Connection.State == ConnectionState.Closed;
            if (closed)
                command.Connection.Open();
            try
            {
                return Fill(dataTable, command.ExecuteReader());
            }
            finally
            {
                if (closed)
                    command.Connection.Close();
            }
        }

        private static int Fill(DataTable dataTable, SqlDataReader source)
        {
            using (SqlDataReader reader = source)
            {
                DbDataReader rows = reader.Reader;
                for (int i = 0; i < rows.FieldCount; i++)
                    dataTable.Columns.Add(rows.GetName(i), rows.GetFieldType(i));
                int count = 0;
                while (reader.Read())
                {
                    object[] values = new object[rows.FieldCount];
                    rows.GetValues(values);
                    dataTable.Rows.Add(values);
                    count++;
                }
                return count;
            }
        }
    }
}
