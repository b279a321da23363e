/*
 * Maps units to stored procedures through Database.Execute, in the same shape as CostCenter. Add
 * sets the new id from the returned row, Edit sends the title and id, and GetList and GetById
 * build units from rows. Remove asks Product.GetProducts for products using the unit and deletes
 * only when that table is present and empty, returning an ArgumentException otherwise. Write
 * methods return the CommandResult's Exception, which is null when none was raised or when no
 * result came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class Unit
    {
        private int unitId;
        public int UnitId { get { return unitId; } }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        
        public static Exception Add(Database Database, Unit Unit)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@title", Unit.Title));

            CommandResult Result = Database.Execute("AddNewUnit", CommandType.StoredProcedure, true, parameters);

            // Exactly one row is needed. Its UnitId is read as decimal and narrowed to int, unlike
            // the int read in GetList and GetById.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                        Unit.unitId = (int)Result.DataTable.Rows[0].Field<decimal>("UnitId");

            return Result == null ? null : Result.Exception;
        }

        public static Exception Edit(Database Database, Unit Unit)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@Title", Unit.Title));
            // Reads the private field directly, which holds 0 for a unit that was never added or
            // loaded.
            parameters.Add(new SqlParameter("@UnitId", Unit.unitId));

            CommandResult Result = Database.Execute("EditUnit", CommandType.StoredProcedure, false, parameters);

            return Result == null ? null : Result.Exception;
        }

        public static Exception Remove(Database Database, Unit Unit)
        {
            // Only the Unit filter is set, so a single product with this unit blocks the delete.
            DataTable Products = Product.GetProducts(Database, 0, null, null, Unit, null);
            // A null table comes from a failed lookup, which refuses the delete like a used unit.
            if (Products != null && Products.Rows.Count == 0)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@UnitId", Unit.UnitId));

                CommandResult Result = Database.Execute("DeleteUnit", CommandType.StoredProcedure, false, parameters);

                return Result == null ? null : Result.Exception;
            }
            else return new ArgumentException("Unit Can Not Delete.");
        }

        public static Unit[] GetList(Database Database)
        {
            CommandResult Result = Database.Execute("GetUnits", CommandType.StoredProcedure, true, null);

            // No rows, an exception or no result give null rather than an empty array.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count > 0)
                    {
                        List<Unit> Units = new List<Unit>();

                        for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                        {
                            Unit Unit = new Unit();
                            Unit.unitId = Result.DataTable.Rows[i].Field<int>("UnitId");
                            Unit.Title = Result.DataTable.Rows[i].Field<string>("Title");

                            Units.Add(Unit);
                        }

                        if (Units.Count > 0)
                            return Units.ToArray();
                    }

            return null;
        }

        public static Unit GetById(Database Database, int Id)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UnitId", Id));

            // Calls GetUnits with @UnitId. Any row count other than one gives null, and
            // Product.GetUnit passes that null on.
            CommandResult Result = Database.Execute("GetUnits", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        Unit Unit = new Unit();
                        Unit.unitId = Result.DataTable.Rows[0].Field<int>("UnitId");
                        Unit.Title = Result.DataTable.Rows[0].Field<string>("Title");

                        return Unit;
                    }

            return null;
        }
    }
}
