/*
 * Stores product categories through stored procedures and maps result rows back into Category
 * objects. Each call builds a SqlParameter list for Database.Execute and inspects the
 * CommandResult it gets back. Write methods return that result's Exception instead of throwing,
 * and read methods return null on any failure. CategoryId has no setter, so only Add and the read
 * methods assign it. Removal first asks Product for products in the category and deletes only when
 * that lookup returns an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data;

namespace Log
{
    public class Category
    {
        /// <summary>
        /// Stays 0 on a new object until Add gets exactly one result row or a read method fills it.
        /// </summary>
        private int categoryId;
        public int CategoryId
        {
            get { return categoryId; }
        }
        string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public static Exception Add(Database Database, Log.Category Category)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@title", Category.Title));
            var Result = Database.Execute("AddNewCategory", System.Data.CommandType.StoredProcedure, true, Parameters);
            // With zero or several result rows the id is left unchanged, even though the method
            // may still return null.
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
                Category.categoryId = (int)Result.DataTable.Rows[0].Field<decimal>("CategoryId");
           return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Targets the row whose id the object holds, so an object that was never saved or loaded
        /// sends 0.
        /// </summary>
        public static Exception Edit(Database Database, Category Category)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@Title", Category.Title));
            Parameters.Add(new SqlParameter("@CategoryId", Category.categoryId));            
            var Result = Database.Execute("EditCategory", System.Data.CommandType.StoredProcedure, false, Parameters);
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Deletion is refused while products use this category, and when the product lookup fails.
        /// </summary>
        public static Exception Remove(Database Database, Log.Category Category)
        {
            var table = Product.GetProducts(Database, 0, null, Category, null, null);
            if (table != null && table.Rows.Count == 0)
            {
                List<SqlParameter> Parameters = new List<SqlParameter>();
                Parameters.Add(new SqlParameter("@CategoryId", Category.CategoryId));
                var Result = Database.Execute("DeleteCategory", System.Data.CommandType.StoredProcedure, false, Parameters);
                return Result != null ? Result.Exception : null;
            }
            else
                return new ArgumentException("Category Can Not Delete.");
        }


        /// <summary>
        /// Returns null, not an empty array, when the query fails or yields no rows.
        /// </summary>
        public static Category[] GetList(Database Database)
        {
            CommandResult Result = Database.Execute("GetCategories", System.Data.CommandType.StoredProcedure, true, null);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count > 0)
            {
                List<Category> Categories = new List<Category>();
                for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                {
                    Category Category = new Category();
                    // Read as int here, unlike the decimal read in Add.
                    Category.categoryId = Result.DataTable.Rows[i].Field<int>("CategoryId");
                    Category.Title = Result.DataTable.Rows[i].Field<string>("Title");
                    Categories.Add(Category);
                }
                if (Categories.Count > 0)
                    return Categories.ToArray();
            }
            return null;
        }

        public static Log.Category GetById(Database Database, int Id)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@CategoryId", Id));

            // Uses the same procedure as GetList with an id filter; anything but exactly one row
            // gives null.
            CommandResult Result = Database.Execute("GetCategories", System.Data.CommandType.StoredProcedure, true, Parameters);
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                Log.Category Category = new Category();
                Category.categoryId = Result.DataTable.Rows[0].Field<int>("CategoryId");
                Category.Title = Result.DataTable.Rows[0].Field<string>("Title");
                return Category;
            }
            return null;
        }

       
    }
}
