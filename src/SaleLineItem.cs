/*
 * Stores the lines of a sale, each holding a count and a cost for one product. Add links a line to
 * a saved Sale and a Product by their ids, so Sale.Add must have set SaleId first. GetList and
 * GetById rebuild lines from the GetSaleLineItems procedure, keeping only the id, count and cost.
 * GetProduct looks the row up again by the line's own id to read ProductId, then hands it to
 * Product.GetById.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace Log
{
    public class SaleLineItem
    {
        /// <summary>
        /// A decimal like SaleId; it is 0 until Add or a lookup fills it, and GetProduct sends it
        /// as it is.
        /// </summary>
        private decimal _SaleLineItemId;
        public decimal SaleLineItemId
        {
            get { return _SaleLineItemId; }
        }

        private int _Count;
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        
        private decimal _Cost;
        public decimal Cost
        {
            get { return _Cost; }
            set { _Cost = value; }
        }

        public SaleLineItem() { }
        /// <summary>
        /// Builds a line that is not yet stored; its id stays 0 until Add.
        /// </summary>
        public SaleLineItem(int Count, decimal Cost)
        {
            this.Count = Count;
            this.Cost = Cost;
        }

        public static Exception Add(Database Database, Sale Sale, SaleLineItem SaleLineItem, Product Product)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleId", Sale.SaleId));
            parameters.Add(new SqlParameter("@ProductId", Product.ProductId));
            parameters.Add(new SqlParameter("@Count", SaleLineItem.Count));
            parameters.Add(new SqlParameter("@Cost", SaleLineItem.Cost));

            CommandResult Result = Database.Execute("AddNewSaleLineItem", CommandType.StoredProcedure, true, parameters);

            // Only a single returned row sets the id; otherwise the object keeps 0 or its earlier
            // value.
            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                        SaleLineItem._SaleLineItemId = Result.DataTable.Rows[0].Field<decimal>("SaleLineItemId");

            return Result == null ? null : Result.Exception;
        }

        public static SaleLineItem[] GetList(Database Database, Sale Sale)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // A null Sale sends no @SaleId filter. Zero rows, an exception or no result all give
            // null rather than an empty array.
            if (Sale != null) parameters.Add(new SqlParameter("@SaleId", Sale.SaleId));

            CommandResult Result = Database.Execute("GetSaleLineItems", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count > 0)
                    {
                        List<SaleLineItem> SaleLineItems = new List<SaleLineItem>();

                        for (int i = 0; i < Result.DataTable.Rows.Count; i++)
                        {
                            SaleLineItem SaleLineItem = new SaleLineItem();
                            // The fields are set directly. Field<decimal> for the id and Cost, and
                            // Field<int> for Count, throw on DBNull.
                            SaleLineItem._SaleLineItemId = Result.DataTable.Rows[i].Field<decimal>("SaleLineItemId");
                            SaleLineItem._Cost = Result.DataTable.Rows[i].Field<decimal>("Cost");
                            SaleLineItem._Count = Result.DataTable.Rows[i].Field<int>("Count");

                            SaleLineItems.Add(SaleLineItem);
                        }

                        if (SaleLineItems.Count > 0)
                            return SaleLineItems.ToArray();
                    }

            return null;
        }

        public static SaleLineItem GetById(Database Database, decimal SaleLineItemId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleLineItemId", SaleLineItemId));

            // Reuses GetSaleLineItems filtered by @SaleLineItemId and accepts exactly one row.
            CommandResult Result = Database.Execute("GetSaleLineItems", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        SaleLineItem SaleLineItem = new SaleLineItem();

                        SaleLineItem._SaleLineItemId = Result.DataTable.Rows[0].Field<decimal>("SaleLineItemId");
                        SaleLineItem._Cost = Result.DataTable.Rows[0].Field<decimal>("Cost");
                        SaleLineItem._Count = Result.DataTable.Rows[0].Field<int>("Count");
                        
                        return SaleLineItem;
                    }

            return null;
        }

        public Product GetProduct(Database Database)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SaleLineItemId", this.SaleLineItemId));

            CommandResult Result = Database.Execute("GetSaleLineItems", CommandType.StoredProcedure, true, parameters);

            if (Result != null && Result.Exception == null)
                if (Result.DataTable != null)
                    if (Result.DataTable.Rows.Count == 1)
                    {
                        // Field<int> throws if ProductId is DBNull. Otherwise the product is
                        // fetched with a second Execute call through Product.GetById.
                        int ProductId = Result.DataTable.Rows[0].Field<int>("ProductId");

                        return Product.GetById(Database, ProductId);
                    }

            return null;
        }
    }
}
