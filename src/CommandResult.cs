using System;
using System.Data;

namespace Log
{
    /// <summary>
    /// Holds the outcome of one Database.Execute call: an exception, a result table, or neither
    /// when built with no arguments.
    /// </summary>
    public class CommandResult
    {

        // ATTRIBUTES
        public Exception Exception;     // Exception of the Query
        public DataTable DataTable;     // Data table of the Query

        // CONSTRUCTORS
        public CommandResult()
        {

        }
        public CommandResult(Exception Exception)
        {
            this.Exception = Exception;
        }
        public CommandResult(DataTable DataTable)
        {
            this.DataTable = DataTable;
        }

    }
}
