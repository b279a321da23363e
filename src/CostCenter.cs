/*
 * Maps cost centres to stored procedures through Database.Execute. Add and Edit push a centre's
 * title, GetList and GetById build centres from result rows, and Remove deletes only when
 * Cost.GetCosts finds no costs tied to the centre. Write methods return the CommandResult's
 * Exception instead of throwing, so null means either that no exception was raised or that Execute
 * returned no result at all. The id is set only from database rows, so a centre must come from
 * Add, GetList or GetById before Edit or Remove can use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class CostCenter
    {
        /// <summary>
        /// Stays 0 on a new instance until Add or a lookup fills it, since there is no public
        /// setter.
        /// </summary>
        private int costCenterId;
        public int CostCenterId { get { return costCenterId; } }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
       
        public static Exception Add(Database Database, CostCenter CostCenter)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@title", CostCenter.Title));

            // Execute gets true here, as in every call whose table is read; Edit and Remove pass
            // false.
            CommandResult Result = Database.Execute("AddNewCostCenter", CommandType.StoredProcedure, true, parameters);

            // The new id is taken only when exactly one row comes back; otherwise costCenterId
            // keeps its old value. The column is read as decimal and narrowed to int, while the
            // Get procedures read the same name as int. Field<decimal> throws InvalidCastException
            // if the column type differs.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                        CostCenter.costCenterId = (int)Result.DataTable.Rows[0].Field<decimal>("CostCenterId");

            return Result == null ? null : Result.Exception;
        }

        public static Exception Edit(Database Database, CostCenter CostCenter)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@Title", CostCenter.Title));
            parameters.Add(new SqlParameter("@CostCenterId", CostCenter.costCenterId));

            CommandResult Result = Database.Execute("EditCostCenter", CommandType.StoredProcedure, false, parameters);

            return Result == null ? null : Result.Exception;
        }

        public static Exception Remove(Database Database, CostCenter CostCenter)
        {
            // Every filter except the centre is left empty, so any cost row that uses this centre
            // blocks the delete.
            DataTable Costs = Cost.GetCosts(Database, 0, null, null, null, CostCenter, null);
            // A null table comes from a failed lookup, which refuses the delete like a used centre.
            if (Costs != null && Costs.Rows.Count == 0)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@CostCenterId", CostCenter.costCenterId));

                CommandResult Result = Database.Execute("DeleteCostCenter", CommandType.StoredProcedure, false, parameters);

                return Result == null ? null : Result.Exception;
            }
            else return new ArgumentException("CostCenter Can Not Delete.");
        }

        public static CostCenter[] GetList(Database Database)
        {
            CommandResult Result = Database.Execute("GetCostCenters", CommandType.StoredProcedure, true, null);

            // No result, an exception or zero rows all give null rather than an empty array, so
            // callers must check for null. Field<int> throws if CostCenterId is DBNull, and a
            // DBNull Title becomes null.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count > 0)
                    {
                        List<CostCenter> CostCenters = new List<CostCenter>();

                        for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                        {
                            CostCenter CostCenter = new CostCenter();
                            CostCenter.costCenterId = Result.DataTable.Rows[i].Field<int>("CostCenterId");
                            CostCenter.Title = Result.DataTable.Rows[i].Field<string>("Title");

                            CostCenters.Add(CostCenter);
                        }

                        if (CostCenters.Count > 0)
                            return CostCenters.ToArray();
                    }

            return null;
        }

        public static CostCenter GetById(Database Database, int Id)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@CostCenterId", Id));

            // Uses the same procedure as GetList, narrowed by @CostCenterId; anything other than
            // exactly one row yields null.
            CommandResult Result = Database.Execute("GetCostCenters", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        CostCenter CostCenter = new CostCenter();
                        CostCenter.costCenterId = Result.DataTable.Rows[0].Field<int>("CostCenterId");
                        CostCenter.Title = Result.DataTable.Rows[0].Field<string>("Title");

                        return CostCenter;
                    }

            return null;
        }


        /// <summary>
        /// Never returns null, so a centre without a title shows as an empty string.
        /// </summary>
        public override string ToString()
        {
            return title ?? "";
        }

    }
}
