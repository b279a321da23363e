// Stand-in for SQL Server's client (System.Data.SqlClient): a named value of a command. Only the
// members the project calls.
using System.Collections.Generic;

namespace System.Data.SqlClient
{
    public class SqlParameter
    {
        public string ParameterName { get; set; }

        /// <summary>
        /// A null Value leaves the parameter out, so that the procedure's default applies;
        /// DBNull.Value goes as NULL.
        /// </summary>
        public object Value { get; set; }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }

    public class SqlParameterCollection
    {
        internal List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter Add(SqlParameter value)
        {
            Items.Add(value);
            return value;
        }
    }
}
