/*
 * Holds one ledger line: a title, Debtor and Creditor amounts, a date kept as text, and a
 * remaining balance.
 */
using System;
using System.Data.SqlClient;
using Process;
namespace Log
{
    public class Ledger
    {
		public String Title { get; set; }
		
		public decimal Debtor { get; set; }
		
		public decimal Creditor { get; set; }
		
		public string Date { get; set; }
		public decimal Remained { get; set; }

    }
}
