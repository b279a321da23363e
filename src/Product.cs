/*
 * Maps products to stored procedures through Database.Execute. Add and Edit send a product
 * together with the Category and Unit it belongs to, but a loaded Product keeps only its id, name,
 * price and description. GetCategory and GetUnit recover those links by querying GetProducts again
 * with the product's id and passing the CategoryId or UnitId column on to Category.GetById or
 * Unit.GetById. GetList builds objects, while GetProducts returns the raw filtered table, which
 * Unit.Remove uses to see whether a unit is still in use. Write methods return the CommandResult's
 * Exception, which is null when none was raised or when no result came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Log
{
    public class Product
    {
        /// <summary>
        /// Set only by Add or by reading a row, and 0 until then; Edit, Remove, GetCategory and
        /// GetUnit send whatever it holds.
        /// </summary>
        private int _ProductId;
        public int ProductId
        {
            get { return _ProductId; }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private decimal _Price;
        public decimal Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Category and Unit are dereferenced, so both must be non-null and must already carry ids,
        /// for example from their own Add or GetById.
        /// </summary>
        public static Exception Add(Database Database, Product Product, Category Category, Unit Unit)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@CategoryId", Category.CategoryId));
            parameters.Add(new SqlParameter("@UnitId", Unit.UnitId));
            parameters.Add(new SqlParameter("@Name", Product.Name));
            parameters.Add(new SqlParameter("@Price", Product.Price));
            parameters.Add(new SqlParameter("@Description", Product.Description));

            CommandResult Result = Database.Execute("AddNewProduct", CommandType.StoredProcedure, true, parameters);

            // The new id is read as decimal and cast to int, and only when exactly one row is
            // returned; otherwise _ProductId is left unchanged.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                        Product._ProductId = (int)Result.DataTable.Rows[0].Field<decimal>("ProductId");

            return Result == null ? null : Result.Exception;
        }

        public static Exception Edit(Database Database, Product Product, Category Category, Unit Unit)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@ProductId", Product.ProductId));
            parameters.Add(new SqlParameter("@CategoryId", Category.CategoryId));
            parameters.Add(new SqlParameter("@UnitId", Unit.UnitId));
            parameters.Add(new SqlParameter("@Name", Product.Name));
            parameters.Add(new SqlParameter("@Price", Product.Price));
            parameters.Add(new SqlParameter("@Description", Product.Description));

            // Edit passes false to Execute, as do the other calls that read no table.
            CommandResult Result = Database.Execute("EditProduct", CommandType.StoredProcedure, false, parameters);

            return Result == null ? null : Result.Exception;
        }

        public static Exception Remove(Database Database, Product Product)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@ProductId", Product.ProductId));

            // Deletes by id alone, with no lookup first, unlike Unit.Remove.
            CommandResult Result = Database.Execute("DeleteProduct", CommandType.StoredProcedure, false, parameters);

            return Result == null ? null : Result.Exception;
        }

        public static Product GetById(Database Database, int Id)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@ProductId", Id));

            CommandResult Result = Database.Execute("GetProducts", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        Product Product = new Product();
                        // Name goes through its setter and the other values through their fields,
                        // which has the same effect because the setters only assign. Field<int>
                        // and Field<decimal> throw on DBNull, so ProductId and Price must be
                        // non-null in the row.
                        Product._ProductId = Result.DataTable.Rows[0].Field<int>("ProductId");
                        Product.Name = Result.DataTable.Rows[0].Field<string>("Name");
                        Product._Description = Result.DataTable.Rows[0].Field<string>("Description");
                        Product._Price = Result.DataTable.Rows[0].Field<decimal>("Price");

                        return Product;
                    }

            return null;
        }

        public Category GetCategory(Database Database)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@ProductId", this.ProductId));

            // Reruns the product lookup only to read its CategoryId column. If the lookup does not
            // return exactly one row, null is returned and Category.GetById is never called.
            CommandResult Result = Database.Execute("GetProducts", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        return Category.GetById(Database, Result.DataTable.Rows[0].Field<int>("CategoryId"));
                    }

            return null;
        }

        public Unit GetUnit(Database Database)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@ProductId", this.ProductId));

            // Uses the same two-step lookup as GetCategory, reading UnitId instead.
            CommandResult Result = Database.Execute("GetProducts", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        return Unit.GetById(Database, Result.DataTable.Rows[0].Field<int>("UnitId"));
                    }

            return null;
        }

        public static Product[] GetList(Database Database, Category Category)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // With a null Category no @CategoryId is sent and the parameter list stays empty
            // rather than null, unlike CostCenter.GetList, which passes null.
            if (Category != null) parameters.Add(new SqlParameter("@CategoryId", Category.CategoryId));

            CommandResult Result = Database.Execute("GetProducts", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count > 0)
                    {
                        List<Product> Products = new List<Product>();

                        for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                        {
                            Product Product = new Product();
                            Product._ProductId = Result.DataTable.Rows[i].Field<int>("ProductId");
                            Product.Name = Result.DataTable.Rows[i].Field<string>("Name");
                            Product._Description = Result.DataTable.Rows[i].Field<string>("Description");
                            Product._Price = Result.DataTable.Rows[i].Field<decimal>("Price");

                            Products.Add(Product);
                        }

                        // Zero rows give null rather than an empty array.
                        if (Products.Count > 0)
                            return Products.ToArray();
                    }

            return null;
        }

        public static DataTable GetProducts(Database Database, int ProductId = 0, string Name = null, Category Category = null, Unit Unit = null, string Keyword = null)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (ProductId != 0) parameters.Add(new SqlParameter("@ProductId", ProductId));
            if (Name != null && Name != "") parameters.Add(new SqlParameter("@Name", Name));
            if (Category != null) parameters.Add(new SqlParameter("@CategoryId", Category.CategoryId));
            if (Unit != null) parameters.Add(new SqlParameter("@UnitId", Unit.UnitId));
            if (Keyword != null && Keyword != "") parameters.Add(new SqlParameter("@Keyword", Keyword));

            CommandResult Result = Database.Execute("GetProducts", CommandType.StoredProcedure, true, parameters);
            return Result == null ? null : Result.DataTable;
        }
    }
}
