/*
 * Maps application users and their permission lists to SQL Server stored procedures through a
 * Database helper, and checks a loaded user's permissions in memory. The static methods build
 * SqlParameter lists from a User instance and call Execute, then return the resulting Exception or
 * null, while GetByUserName and GetUsers read rows back. Permissions are written as the names of
 * Permission members joined with commas and split again on read. FindPermissions then compares
 * enum names as strings against whatever list was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Security;
using System.Data;
using System.Data.SqlClient;

using Process;
namespace Log
{
	public class User
	{
		#region Access

		/// <summary>
		/// The numbers are explicit because Type is stored and read back as an int, and
		/// GetByUserName casts that int straight to this enum.
		/// </summary>
		public enum UserType{All=0,Administrator=1,Employee=2}
		/// <summary>
		/// Permissions are stored by member name, not by number, so reordering or adding members
		/// leaves stored data intact. Renaming a member stops stored entries from matching it.
		/// </summary>
		public enum Permission
		{
			Login,//ورود
            ChangePassword,//تغییر رمز
			Backup,//پشتیبان گیری
			MaleMembers,FemaleMembers,
			AddFingerPrint,//ثبت اثر_انگشت اعضا
			DeleteFingerPrint,//حذف اثر_انگشت اعضا
			ListOfFingerPrints,//لیست اثر_انگشت اعضا
		
			AddMember,//افزودن عضو
			EditMember,//ویرایش عضو باشگاه
			DeleteMember,//حذف عضو باشگاه
			PrintMembers,//چاپ کلیه اعضا
			MembersDiagram,//تصویر سازی اعضا
			MemberToVcf,//وارد کردن اعضا
			
			AddRegister,EditRegister,DeleteRegister,ListOfRegisters,PrintRegister,
			PrintRegisters,//پیشنهاد و گزارش
			RegistersDiagram,//تصویر سازی کاربران عضو درجلسات
			
			Sms,//پیامک

			//Plan
			AddPlan,EditPlan,DeletePlan,ListOfPlans,//انواع برنامه
	
			//Transaction
			AddTransaction,EditTransaction,DeleteTransaction,
			ListOfMemberTransactions,
			ListOfMembersTransactions,
			PrintTransaction,
			PrintTransactions,//چاپ همه تراکنش ها
			
			//Ticket
			MaleTickets,FemaleTickets,
			AddTicket,DeleteTicket,EditTicket,
			PrintTicket,PrintTickets,//پیشنهاد و گزارش
			TicketsDiagram,//باجه فروش

			//Holidays
			AddHoliday,EditHoliday,DeleteHoliday,
			ListOfHolidays,//ایام تعطیل
			
			//Message
			AddMessage,AddGroupMessage,DeleteMessage,//پیغامها
			ListOfMessages,
			
			//RollCall
			AddRollCall,EditRollCall,DeleteRollCall,//حضور و غیاب اعضا
			ListOfRollCalls,
			PrintRollCalls,
			LogoutAllMembers,//خروج همه اعضا
			
			AddCard,DeleteCard,MaleCards,FemaleCards,PrintCards,
			
			MalePeople,FemalePeople,AddPerson,EditPerson,DeletePerson,
			
			ListOfUsers,AddUser,EditUser,DeleteUser,//کاربران

			//Activity
			ListOfActivities,

			//Planning
			ListOfPlannings,AddPlanning,EditPlanning,DeletePlanning,//برنامه ریزی کلاس

            //Salon
			ListOfSalons,AddSalon,EditSalon,DeleteSalon,//سالن
			ListOfGroups,AddGroup,EditGroup,DeleteGroup,//کلاس
			ListOfPresentations,AddPresentation,EditPresentation,DeletePresentation,
			ListOfAccounts,AddAccount,EditAccount,DeleteAccount,//حساب بانگی
			
			ListOfProducts,AddProduct,EditProduct,DeleteProduct,PrintProducts,//محصولات
			ShopEnable,
			ListOfSales,AddSale,EditSale,DeleteSale,PrintSales,PrintSale,//فروش

			PrintLedger,//دفتر فروش یک دوره زمانی
			
			ListOfCostCenters,AddCostCenter,EditCostCenter,DeleteCostCenter,//مراکز مخارج
			ListOfCosts,AddCost,EditCost,DeleteCost,PrintCosts,CostsDiagram,//مخارج
			ListOfUnits,AddUnit,EditUnit,DeleteUnit,//واحد ها
			ListOfCategories,AddCategory,EditCategory,DeleteCategory,//دسته ها

			Report,//گزارشات

			CoachRollCall,//حضور ترازی مربیان
			CapacityPlanning,//ظرفیت بندی اعضا

			DatabaseSetting,ClientSetting,CardReaderSetting,LockSetting,SmsCenterSetting,
			RestoreSetting,DateTimeSetting,CardSetting,FishPrintSetting,
			
			//Lock
			AddLock,EditLock,DeleteLock,ListOfLocks,
			DeliveryLockToMember,
			DeliveryLockFromMember,
			ListOfLockHistories,
			DeliveryAllLocksFromMembers,//واگذاری همه
			OpenLock
		};
		#endregion

        #region Variable
		protected string		_userName;	
		public string			UserName							{get{return _userName;}set{_userName=value;}}

		protected string		_password;		
		public string			Password							{get{return _password;}set{_password=value;}}
		

		protected UserType		_type;	
		public UserType			Type								{get{return _type;}set{_type=value;}}

		protected string		_firstName;		
		public string			FirstName							{get{return _firstName;}set{_firstName=value;}}
		
		protected string		_lastName;		
		public string			LastName							{get{return _lastName;}set{_lastName=value;}}

		protected string		_email;		
		public string			Email								{get{return _email;}set{_email=value;}}

		private Phone			_homePhone;
		public Phone			HomePhone							{get{return _homePhone;}set{_homePhone=value;}}
		
		private Phone			_mobile;
		public Phone			Mobile								{get{return _mobile;}set{_mobile=value;}}

		/// <summary>
		/// Holds Permission member names such as "AddUser". The constructor starts it empty, and
		/// GetByUserName replaces it with a new list.
		/// </summary>
		public List<string> Permissions;
		#endregion

		public User()
		{
			Permissions=new List<string>();
		}

		/// <summary>
		/// Always writes the Employee type, whatever User.Type holds. HomePhone and Mobile must be
		/// non-null because ToString is called on them. Returns null when Execute returns null or
		/// reports no exception.
		/// </summary>
		public static Exception Add(Database Database,User User)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(new SqlParameter("@UserName",User.UserName));
			parameters.Add(new SqlParameter("@Password",User.Password));
			parameters.Add(new SqlParameter("@Type",(int)UserType.Employee));
			parameters.Add(new SqlParameter("@FirstName",User.FirstName));
			parameters.Add(new SqlParameter("@LastName",User.LastName));
			parameters.Add(new SqlParameter("@Email",User.Email));
			parameters.Add(new SqlParameter("@HomePhone",User.HomePhone.ToString()));
			parameters.Add(new SqlParameter("@Mobile",User.Mobile.ToString()));
			// The names are joined with commas, so [Login, Sms] becomes "Login,Sms", which
			// GetByUserName splits back into the same two entries.
			parameters.Add(new SqlParameter("@Permissions",string.Join(",",User.Permissions.ToArray())));
			CommandResult commandResult=Database.Execute("AddNewUser",CommandType.StoredProcedure,false,parameters);
			return commandResult==null?null:commandResult.Exception;
		}

		/// <summary>
		/// The user is identified by UserName alone, and no other field is sent.
		/// </summary>
		public static Exception Remove(Database Database,User User)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(new SqlParameter("@UserName",User.UserName));
			CommandResult commandResult=Database.Execute("DeleteUser",CommandType.StoredProcedure,false,parameters);
			return commandResult==null?null:commandResult.Exception;
		}

		/// <summary>
		/// Type is not sent, so this call never changes a user's type. UserName is passed alongside
		/// the edited fields, and no separate original name is sent.
		/// </summary>
		public static Exception Edit(Database Database,User User)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(new SqlParameter("@UserName",User.UserName));
			parameters.Add(new SqlParameter("@Password",User.Password));
			parameters.Add(new SqlParameter("@FirstName",User.FirstName));
			parameters.Add(new SqlParameter("@LastName",User.LastName));
			parameters.Add(new SqlParameter("@Email",User.Email));
			parameters.Add(new SqlParameter("@HomePhone",User.HomePhone.ToString()));
			parameters.Add(new SqlParameter("@Mobile",User.Mobile.ToString()));
			parameters.Add(new SqlParameter("@Permissions",string.Join(",",User.Permissions.ToArray())));
			CommandResult commandResult=Database.Execute("EditUser",CommandType.StoredProcedure,false,parameters);
			return commandResult==null?null:commandResult.Exception;
		}

		/// <summary>
		/// Only UserName and Password are sent, so the other properties of User play no part in
		/// this call.
		/// </summary>
		public static Exception ChangePassword(Database Database,User User)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(new SqlParameter("@UserName",User.UserName));
			parameters.Add(new SqlParameter("@Password",User.Password));
			CommandResult commandResult=Database.Execute("ChangePassword",CommandType.StoredProcedure,false,parameters);
			return commandResult==null?null:commandResult.Exception;
		}

		/// <summary>
		/// With "OR", returns true on the first requested permission found. With "AND", every
		/// requested permission must be found. Matching is exact and case-sensitive on the enum
		/// name. Any other Operation value, or a null array, returns false. Example: with a stored
		/// list of ["Login","Sms"] and a request for [Login, Backup], OR gives true, but AND gives
		/// false because the count reaches only 1 of 2.
		/// </summary>
		public bool FindPermissions(Permission[] Permissions,string Operation="OR")
		{
			if(Operation=="OR")
			{
				for(int i=0;Permissions!=null && i<Permissions.Length;i++)
				{
					if(this.Permissions!=null && this.Permissions.IndexOf(Permissions[i].ToString())!=-1)
						return true;
				}
				return false;
			}
			else if(Operation=="AND")
			{
				// Counts one match per requested entry, so a permission listed twice in the
				// request is counted twice and still reaches the array length.
				int j=0;
				for(int i=0;Permissions!=null && i<Permissions.Length;i++)
				{
					if(this.Permissions!=null && this.Permissions.IndexOf(Permissions[i].ToString())!=-1)
						j++;
				}
				// An empty request array gives j == 0 == Length, so AND with no permissions
				// returns true, while OR with an empty array returns false.
				if(Permissions!=null && j==Permissions.Length)
					return true;
			}
			return false;
		}

		public static User GetByUserName(Database Database,string UserName)
		{
			User user=null;
			List<SqlParameter> parameters = new List<SqlParameter>();

			parameters.Add(new SqlParameter("@UserName",UserName));
			CommandResult commandResult=Database.Execute("GetUserByName",CommandType.StoredProcedure,true,parameters);
			// A user is built only when the call succeeded and exactly one row came back. Zero
			// rows, several rows or an error all return null.
			if(commandResult!=null && commandResult.Exception==null && commandResult.DataTable!=null && commandResult.DataTable.Rows.Count==1)
			{
				user=new User();
				user.UserName=commandResult.DataTable.Rows[0].Field<string>("UserName");
				user.Email=commandResult.DataTable.Rows[0].Field<string>("Email");
				user.FirstName=commandResult.DataTable.Rows[0].Field<string>("FirstName");
				user.LastName=commandResult.DataTable.Rows[0].Field<string>("LastName");
				user.Password=commandResult.DataTable.Rows[0].Field<string>("Password");
				user.Type=(UserType)commandResult.DataTable.Rows[0].Field<int>("Type");

				// Split reverses the comma join made by Add and Edit. An empty column yields a
				// list holding one empty string, which matches no Permission name.
				user.Permissions=new List<string>(commandResult.DataTable.Rows[0].Field<string>("Permissions").Split(','));
				user.Mobile=Phone.Parse(commandResult.DataTable.Rows[0].Field<string>("Mobile"));
				user.HomePhone=Phone.Parse(commandResult.DataTable.Rows[0].Field<string>("HomePhone"));
			}
			return user;
		}
		
		public static DataTable GetUsers(Database Database,string UserName=null,string FirstName=null,string LastName=null)
		{
			List<SqlParameter> parameters = new List<SqlParameter>();
			
			// Null or empty filters are left out of the call entirely rather than sent as empty
			// values.
			if(UserName!=null && UserName!="") parameters.Add(new SqlParameter("@UserName",UserName));
			if(FirstName!=null && FirstName!="") parameters.Add(new SqlParameter("@FirstName",FirstName));
			if(LastName!=null && LastName!="") parameters.Add(new SqlParameter("@LastName",LastName));
			
			CommandResult commandResult=Database.Execute("GetUsers",CommandType.StoredProcedure,true,parameters);
			// Null means the call failed or Execute returned nothing. Otherwise the table Execute
			// produced is returned as is.
			return commandResult!=null && commandResult.Exception==null?commandResult.DataTable:null;
		}
	}
}
