/*
 * Reads and writes salon records, each an int id and a title, through stored procedures run by
 * Database.Execute. SalonId has no setter, so here it is filled only by GetById and GetList; a
 * Salon made with new keeps id 0 until reloaded. Writes return the CommandResult's Exception
 * instead of throwing, and reads return null when nothing fits.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Process;

namespace Log
{
    public class Salon
    {
        private int salonId;
        
		private string title;
		
		public int SalonId
		{
			get
			{
				return salonId;
			}
		}
		
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}
		public static Exception Add( Database Database, Salon Salon )
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@title", Salon.Title));

			CommandResult result = Database.Execute("AddNewSalon",System.Data.CommandType.StoredProcedure, false, parameters);
		
			return ( result != null ? result.Exception : null );
		}
		
		public static Exception Edit( Database Database, Salon Salon)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@Title", Salon.Title));
			parameters.Add(new SqlParameter("@SalonId", Salon.SalonId));

			CommandResult result = Database.Execute("EditSalon",System.Data.CommandType.StoredProcedure, false, parameters);
			
			return ( result != null ? result.Exception : null );
		}
		
		/// <summary>
		/// Deletes a salon only when Planning.GetList finds no planning for it, either null or an
		/// empty array. Otherwise no delete runs and an ArgumentException is returned rather than
		/// thrown, so callers must inspect the return value to notice the refusal.
		/// </summary>
		public static Exception Remove( Database Database, Salon Salon )
		{
			Planning[] list = Planning.GetList(Database, null, null, Salon, null);
			
			if( list == null || ( list != null && list.Length == 0 ) )
			{
				List<SqlParameter> parameters = new List<SqlParameter>();
				parameters.Add( new SqlParameter( "@SalonId", Salon.SalonId ) );

				CommandResult result = Database.Execute( "DeleteSalon", System.Data.CommandType.StoredProcedure, false, parameters);
			
				return ( result != null ? result.Exception : null );
			}
			
			return new ArgumentException( "Salon Can Not Delete." );
		}
		
		/// <summary>
		/// Uses GetSalons with a SalonId filter and returns null unless exactly one row comes back.
		/// </summary>
		public static Salon GetById(Database Database, int Id)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@SalonId",Id));
			
			CommandResult result = Database.Execute("GetSalons",System.Data.CommandType.StoredProcedure, true, parameters);
			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count == 1 )
			{
			    Salon Salon = new Salon();
				Salon.salonId = result.DataTable.Rows[0].Field< int >("SalonId");
				Salon.Title = result.DataTable.Rows[0].Field< string >("Title");

				return Salon;
			}
		    
			return null;
		}
		
		/// <summary>
		/// Calls GetSalons with no parameters to list every salon; returns null rather than an
		/// empty array when the call fails or finds none.
		/// </summary>
		public static Salon[] GetList(Database Database)
		{
			CommandResult result = Database.Execute("GetSalons",System.Data.CommandType.StoredProcedure, true, null);
            
			if( result != null && result.Exception == null && result.DataTable != null && result.DataTable.Rows.Count > 0 )
			{
				List<Salon> list = new List<Salon>();
				for(int i = 0; i < result.DataTable.Rows.Count; i++)
				{
					Salon Salon = new Salon();
					Salon.salonId = result.DataTable.Rows[i].Field< int >("SalonId");
					Salon.Title = result.DataTable.Rows[i].Field< string >("Title");
					
					list.Add(Salon);
				}
				
				return list.ToArray();
			}
			
			return null;
		}
    }

}
