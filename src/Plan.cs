/*
 * Stores one member's plan record (histories, goals, body measurements, blood and body readings,
 * free-text notes and eight images) and moves it to and from the database through stored
 * procedures. Add, Edit and Remove turn a Plan into named SqlParameter lists and run AddNewPlan,
 * EditPlan or DeletePlan through Database.Execute, handing back the command's Exception or null.
 * GetPlans and GetById both call the GetPlans procedure, keyed by member id or by plan id. GetById
 * copies a single returned row into a new Plan, and GetMember repeats that lookup to reach the
 * owning member. PlanId must be filled, by Add or GetById, before Edit, Remove or GetMember can
 * point at a stored row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Log
{
    /// <summary>
    /// A plain data holder with no validation. Values such as negative sizes or empty text reach
    /// the database exactly as they are set.
    /// </summary>
    public class Plan
    {
        /// <summary>
        /// Code outside this assembly can't set this. Here it is assigned by Add, from the row
        /// AddNewPlan returns, and by GetById. A newly built Plan holds 0 until then, and Edit,
        /// Remove and GetMember send whatever value it holds.
        /// </summary>
        public int PlanId { get; internal set; }

        /// <summary>
        /// Only Add uses this, sending it as the text its ToString returns with no null check. Edit
        /// doesn't send it and GetById doesn't read it back, so a Plan loaded from the database
        /// leaves this unset.
        /// </summary>
        public Process.Date RegisterDate { get; set; }

        /// <summary>
        /// Unlike the other history fields this is an int, not a bool. It is sent as an integer and
        /// read back with Field&lt;int&gt;.
        /// </summary>
        public int SportHistory { get; set; }

        public string SportHistoryDescription { get; set; }

        public bool SupplementHistory { get; set; }

        public string SupplementDescription { get; set; }

        public bool ChangeWeightHistory { get; set; }

        public string ChangeWeightDescription { get; set; }

        public bool UseSupplement { get; set; }

        public string UseSupplementDescription { get; set; }


        public string Target { get; set; }

        public string TargetDescription { get; set; }

        /// <summary>
        /// Length, Weigh and all sizes below are whole numbers, so any fractional reading has to be
        /// rounded before it is stored.
        /// </summary>
        public int Length { get; set; }

        public int Weigh { get; set; }

        public int ShoulderSize { get; set; }

        public int NeckSize { get; set; }

        public int LumbarSize { get; set; }

        public int ChestSize { get; set; }

        public int RightArmSize { get; set; }

        public int LeftArmSize { get; set; }

        public int RightForearmSize { get; set; }

        public int LeftForearmSize { get; set; }

        public int RightHipSize { get; set; }

        public int LeftHipSize { get; set; }

        public int RightThighSize { get; set; }

        public int LeftThighSize { get; set; }

        public int RightLegSize { get; set; }

        public int LeftLegSize { get; set; }

        public int RightWristSize { get; set; }

        public int LeftWristSize { get; set; }

        public int HeartBeat { get; set; }

        public int BloodPressure { get; set; }

        public int BloodGlucose { get; set; }

        public int BloodFat { get; set; }

        public int Metabolism { get; set; }

        public int TotalBodyWater { get; set; }

        public string SizeDescription { get; set; }

        public bool SicknessHistory { get; set; }

        public string SicknessHistoryDescription { get; set; }

        public string UseSicknessType { get; set; }

        public bool FoodSensitivity { get; set; }

        public string FoodSensitivityDescription { get; set; }

        public string SicknessDescription { get; set; }


        public string Description { get; set; }

        /// <summary>
        /// Each of the eight pictures is written as the bytes from Process.Picture.ToBytes and read
        /// back through Process.Picture.ToImage. A picture that can't be restored in GetById stays
        /// null.
        /// </summary>
        public System.Drawing.Image Picture1 { get; set; }

        public System.Drawing.Image Picture2 { get; set; }

        public System.Drawing.Image Picture3 { get; set; }

        public System.Drawing.Image Picture4 { get; set; }

        public System.Drawing.Image Picture5 { get; set; }

        public System.Drawing.Image Picture6 { get; set; }

        public System.Drawing.Image Picture7 { get; set; }

        public System.Drawing.Image Picture8 { get; set; }




        /// <summary>
        /// Inserts the plan for the given member through AddNewPlan, sending the member's id and
        /// every Plan property except PlanId. PlanId is filled only when the call returns no
        /// exception and exactly one row. Member, Database and Plan are used without null checks,
        /// so passing null for any of them throws before the database is reached.
        /// </summary>
        public static Exception Add(Database Database, Member Member, Plan Plan)
        {
            // Each name must match a parameter of the stored procedure. SqlClient binds
            // stored-procedure parameters by name, so the order of the Add calls doesn't matter.
            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();

            // MemberId is the only member data sent; nothing else on Member is read.
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@MemberId", Member.MemberId));
            // The date travels as text, so the procedure receives whatever format
            // Process.Date.ToString produces.
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RegisterDate", Plan.RegisterDate.ToString()));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SportHistory", Plan.SportHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SportHistoryDescription", Plan.SportHistoryDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SupplementHistory", Plan.SupplementHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SupplementDescription", Plan.SupplementDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChangeWeightHistory", Plan.ChangeWeightHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChangeWeightDescription", Plan.ChangeWeightDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSupplement", Plan.UseSupplement));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSupplementDescription", Plan.UseSupplementDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Target", Plan.Target));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@TargetDescription", Plan.TargetDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Length", Plan.Length));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Weigh", Plan.Weigh));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ShoulderSize", Plan.ShoulderSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@NeckSize", Plan.NeckSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LumbarSize", Plan.LumbarSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChestSize", Plan.ChestSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightArmSize", Plan.RightArmSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftArmSize", Plan.LeftArmSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightForearmSize", Plan.RightForearmSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftForearmSize", Plan.LeftForearmSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightHipSize", Plan.RightHipSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftHipSize", Plan.LeftHipSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightThighSize", Plan.RightThighSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftThighSize", Plan.LeftThighSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightLegSize", Plan.RightLegSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftLegSize", Plan.LeftLegSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightWristSize", Plan.RightWristSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftWristSize", Plan.LeftWristSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@HeartBeat", Plan.HeartBeat));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodPressure", Plan.BloodPressure));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodGlucose", Plan.BloodGlucose));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodFat", Plan.BloodFat));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Metabolism", Plan.Metabolism));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@TotalBodyWater", Plan.TotalBodyWater));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SizeDescription", Plan.SizeDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessHistory", Plan.SicknessHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessHistoryDescription", Plan.SicknessHistoryDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSicknessType", Plan.UseSicknessType));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@FoodSensitivity", Plan.FoodSensitivity));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@FoodSensitivityDescription", Plan.FoodSensitivityDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessDescription", Plan.SicknessDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Description", Plan.Description));

            // Images are converted to byte arrays first so that a null result can be replaced
            // before it becomes a parameter.
            byte[] P1 = Process.Picture.ToBytes(Plan.Picture1);
            byte[] P2 = Process.Picture.ToBytes(Plan.Picture2);
            byte[] P3 = Process.Picture.ToBytes(Plan.Picture3);
            byte[] P4 = Process.Picture.ToBytes(Plan.Picture4);
            byte[] P5 = Process.Picture.ToBytes(Plan.Picture5);
            byte[] P6 = Process.Picture.ToBytes(Plan.Picture6);
            byte[] P7 = Process.Picture.ToBytes(Plan.Picture7);
            byte[] P8 = Process.Picture.ToBytes(Plan.Picture8);

            // A null array is swapped for a one-byte array holding a single zero, so every
            // @Picture parameter carries a byte value. An absent image is therefore stored as that
            // one byte; GetById's try blocks cover slots whose bytes don't convert back.
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture1", P1 != null ? P1 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture2", P2 != null ? P2 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture3", P3 != null ? P3 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture4", P4 != null ? P4 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture5", P5 != null ? P5 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture6", P6 != null ? P6 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture7", P7 != null ? P7 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture8", P8 != null ? P8 : new byte[1]));

            // The new id comes back in the result table. With zero rows, two or more rows, or an
            // exception, PlanId keeps its old value.
            CommandResult Result = Database.Execute("AddNewPlan", System.Data.CommandType.StoredProcedure, true, Parameters);

            // The column is read as decimal and narrowed to int, which truncates. For example,
            // 42.0 becomes 42. A value beyond int's range would throw OverflowException here.
            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1) Plan.PlanId = (int)Result.DataTable.Rows[0].Field<decimal>("PlanId");

            // A null return means either success or that Execute gave no result at all. It doesn't
            // prove PlanId was set, so callers who need the id should also check PlanId.
            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Overwrites the row chosen by PlanId through EditPlan with the same fields as Add, except
        /// that neither the member id nor RegisterDate is sent, so this method can't change the
        /// owner or the date. PlanId has to be set beforehand; a fresh Plan sends 0. All eight
        /// pictures are sent on every edit, so a picture left null goes through the same one-byte
        /// placeholder rule as in Add.
        /// </summary>
        public static Exception Edit(Database Database, Plan Plan)
        {
            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();
            // PlanId is the only key sent; every other parameter is new content for that row.
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@PlanId", Plan.PlanId));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SportHistory", Plan.SportHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SportHistoryDescription", Plan.SportHistoryDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SupplementHistory", Plan.SupplementHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SupplementDescription", Plan.SupplementDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChangeWeightHistory", Plan.ChangeWeightHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChangeWeightDescription", Plan.ChangeWeightDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSupplement", Plan.UseSupplement));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSupplementDescription", Plan.UseSupplementDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Target", Plan.Target));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@TargetDescription", Plan.TargetDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Length", Plan.Length));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Weigh", Plan.Weigh));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ShoulderSize", Plan.ShoulderSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@NeckSize", Plan.NeckSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LumbarSize", Plan.LumbarSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@ChestSize", Plan.ChestSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightArmSize", Plan.RightArmSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftArmSize", Plan.LeftArmSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightForearmSize", Plan.RightForearmSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftForearmSize", Plan.LeftForearmSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightHipSize", Plan.RightHipSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftHipSize", Plan.LeftHipSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightThighSize", Plan.RightThighSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftThighSize", Plan.LeftThighSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightLegSize", Plan.RightLegSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftLegSize", Plan.LeftLegSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@RightWristSize", Plan.RightWristSize));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@LeftWristSize", Plan.LeftWristSize));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@HeartBeat", Plan.HeartBeat));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodPressure", Plan.BloodPressure));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodGlucose", Plan.BloodGlucose));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@BloodFat", Plan.BloodFat));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Metabolism", Plan.Metabolism));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@TotalBodyWater", Plan.TotalBodyWater));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SizeDescription", Plan.SizeDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessHistory", Plan.SicknessHistory));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessHistoryDescription", Plan.SicknessHistoryDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@UseSicknessType", Plan.UseSicknessType));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@FoodSensitivity", Plan.FoodSensitivity));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@FoodSensitivityDescription", Plan.FoodSensitivityDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@SicknessDescription", Plan.SicknessDescription));

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Description", Plan.Description));

            // The picture handling mirrors Add: convert, then replace a null result with the
            // placeholder below.
            byte[] P1 = Process.Picture.ToBytes(Plan.Picture1);
            byte[] P2 = Process.Picture.ToBytes(Plan.Picture2);
            byte[] P3 = Process.Picture.ToBytes(Plan.Picture3);
            byte[] P4 = Process.Picture.ToBytes(Plan.Picture4);
            byte[] P5 = Process.Picture.ToBytes(Plan.Picture5);
            byte[] P6 = Process.Picture.ToBytes(Plan.Picture6);
            byte[] P7 = Process.Picture.ToBytes(Plan.Picture7);
            byte[] P8 = Process.Picture.ToBytes(Plan.Picture8);

            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture1", P1 != null ? P1 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture2", P2 != null ? P2 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture3", P3 != null ? P3 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture4", P4 != null ? P4 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture5", P5 != null ? P5 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture6", P6 != null ? P6 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture7", P7 != null ? P7 : new byte[1]));
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@Picture8", P8 != null ? P8 : new byte[1]));

            // Only the Exception is used; any table returned by EditPlan is ignored.
            CommandResult Result = Database.Execute("EditPlan", System.Data.CommandType.StoredProcedure, true, Parameters);

            return Result != null ? Result.Exception : null;
        }

        /// <summary>
        /// Deletes by PlanId alone through DeletePlan; every other property is ignored. It is the
        /// only call here that passes false as Execute's third argument. The Plan object is left
        /// unchanged and still holds the removed row's id.
        /// </summary>
        public static Exception Remove(Database Database, Plan Plan)
        {
            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@PlanId", Plan.PlanId));
            CommandResult Result = Database.Execute("DeletePlan", System.Data.CommandType.StoredProcedure, false, Parameters);
            return Result != null ? Result.Exception : null;
        }

        public static System.Data.DataTable GetPlans(Database Database, Member Member)
        {
            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@MemberId", Member.MemberId));
            CommandResult Result = Database.Execute("GetPlans", System.Data.CommandType.StoredProcedure, true, Parameters);
            return Result != null ? Result.DataTable : null;
        }

        public static Plan GetById(Database Database, int PlanId)
        {
            Plan Plan = null;

            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@PlanId", PlanId));

            CommandResult Result = Database.Execute("GetPlans", System.Data.CommandType.StoredProcedure, true, Parameters);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                // The Plan is created only after the row check, so a failed lookup never yields a
                // half-filled object.
                Plan = new Plan();

                // Read as int here, whereas Add reads the id column from AddNewPlan as decimal;
                // the two columns come from different procedures.
                Plan.PlanId = Result.DataTable.Rows[0].Field<int>("PlanId");

                // Field<T> with a value type throws InvalidCastException when the column holds
                // DBNull. These reads are outside any try block, so a null int or bit column makes
                // GetById throw instead of returning null.
                Plan.SportHistory = Result.DataTable.Rows[0].Field<int>("SportHistory");
                // Field<string> returns null for DBNull, so any text property can come back null.
                Plan.SportHistoryDescription = Result.DataTable.Rows[0].Field<string>("SportHistoryDescription");

                Plan.SupplementHistory = Result.DataTable.Rows[0].Field<bool>("SupplementHistory");
                Plan.SupplementDescription = Result.DataTable.Rows[0].Field<string>("SupplementDescription");

                Plan.ChangeWeightHistory = Result.DataTable.Rows[0].Field<bool>("ChangeWeightHistory");
                Plan.ChangeWeightDescription = Result.DataTable.Rows[0].Field<string>("ChangeWeightDescription");

                Plan.UseSupplement = Result.DataTable.Rows[0].Field<bool>("UseSupplement");
                Plan.UseSupplementDescription = Result.DataTable.Rows[0].Field<string>("UseSupplementDescription");

                Plan.Target = Result.DataTable.Rows[0].Field<string>("Target");
                Plan.TargetDescription = Result.DataTable.Rows[0].Field<string>("TargetDescription");

                Plan.Length = Result.DataTable.Rows[0].Field<int>("Length");
                Plan.Weigh = Result.DataTable.Rows[0].Field<int>("Weigh");

                Plan.ShoulderSize = Result.DataTable.Rows[0].Field<int>("ShoulderSize");
                Plan.NeckSize = Result.DataTable.Rows[0].Field<int>("NeckSize");
                Plan.LumbarSize = Result.DataTable.Rows[0].Field<int>("LumbarSize");
                Plan.ChestSize = Result.DataTable.Rows[0].Field<int>("ChestSize");

                Plan.RightArmSize = Result.DataTable.Rows[0].Field<int>("RightArmSize");
                Plan.LeftArmSize = Result.DataTable.Rows[0].Field<int>("LeftArmSize");

                Plan.RightForearmSize = Result.DataTable.Rows[0].Field<int>("RightForearmSize");
                Plan.LeftForearmSize = Result.DataTable.Rows[0].Field<int>("LeftForearmSize");

                Plan.RightHipSize = Result.DataTable.Rows[0].Field<int>("RightHipSize");
                Plan.LeftHipSize = Result.DataTable.Rows[0].Field<int>("LeftHipSize");

                Plan.RightThighSize = Result.DataTable.Rows[0].Field<int>("RightThighSize");
                Plan.LeftThighSize = Result.DataTable.Rows[0].Field<int>("LeftThighSize");

                Plan.RightLegSize = Result.DataTable.Rows[0].Field<int>("RightLegSize");
                Plan.LeftLegSize = Result.DataTable.Rows[0].Field<int>("LeftLegSize");

                Plan.RightWristSize = Result.DataTable.Rows[0].Field<int>("RightWristSize");
                Plan.LeftWristSize = Result.DataTable.Rows[0].Field<int>("LeftWristSize");

                Plan.HeartBeat = Result.DataTable.Rows[0].Field<int>("HeartBeat");
                Plan.BloodPressure = Result.DataTable.Rows[0].Field<int>("BloodPressure");
                Plan.BloodGlucose = Result.DataTable.Rows[0].Field<int>("BloodGlucose");
                Plan.BloodFat = Result.DataTable.Rows[0].Field<int>("BloodFat");

                Plan.Metabolism = Result.DataTable.Rows[0].Field<int>("Metabolism");
                Plan.TotalBodyWater = Result.DataTable.Rows[0].Field<int>("TotalBodyWater");
                Plan.SizeDescription = Result.DataTable.Rows[0].Field<string>("SizeDescription");

                Plan.SicknessHistory = Result.DataTable.Rows[0].Field<bool>("SicknessHistory");
                Plan.SicknessHistoryDescription = Result.DataTable.Rows[0].Field<string>("SicknessHistoryDescription");

                Plan.UseSicknessType = Result.DataTable.Rows[0].Field<string>("UseSicknessType");

                Plan.FoodSensitivity = Result.DataTable.Rows[0].Field<bool>("FoodSensitivity");
                Plan.FoodSensitivityDescription = Result.DataTable.Rows[0].Field<string>("FoodSensitivityDescription");

                Plan.SicknessDescription = Result.DataTable.Rows[0].Field<string>("SicknessDescription");

                // RegisterDate and the MemberId column are not copied into the Plan; GetMember
                // queries again to reach the member.
                Plan.Description = Result.DataTable.Rows[0].Field<string>("Description");

                // Each picture has its own try block so that one bad or placeholder image doesn't
                // stop the rest. A failure is swallowed and leaves that Picture property null.
                // Field<byte[]> gives null for DBNull, and ToImage then decides whether that slot
                // throws.
                try
                {

                    Plan.Picture1 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture1"));

                }
                catch { }

                // Same pattern per slot: a conversion failure empties only Picture2.
                try
                {

                    Plan.Picture2 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture2"));

                }
                catch { }

                try
                {

                    Plan.Picture3 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture3"));

                }
                catch { }

                try
                {

                    Plan.Picture4 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture4"));

                }
                catch { }

                try
                {

                    Plan.Picture5 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture5"));

                }
                catch { }

                try
                {

                    Plan.Picture6 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture6"));

                }
                catch { }

                try
                {

                    Plan.Picture7 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture7"));

                }
                catch { }

                try
                {

                    // Last slot; after it the filled Plan is returned whether or not any picture
                    // loaded.
                    Plan.Picture8 = Process.Picture.ToImage(Result.DataTable.Rows[0].Field<byte[]>("Picture8"));

                }
                catch { }

            }

            // Null when the lookup failed, Execute returned nothing, or the row count wasn't
            // exactly one.
            return Plan;
        }

        /// <summary>
        /// Instance method that runs GetPlans again with this.PlanId only to read the owning
        /// MemberId, then loads that member through Member.GetMemberById, so it costs two database
        /// calls. It works on a Plan whose other fields are empty, as long as PlanId is set. It
        /// returns null when the plan row isn't found exactly once or the lookup reports an
        /// exception.
        /// </summary>
        public Member GetMember(Database Database)
        {
            List<System.Data.SqlClient.SqlParameter> Parameters = new List<System.Data.SqlClient.SqlParameter>();
            Parameters.Add(new System.Data.SqlClient.SqlParameter("@PlanId", this.PlanId));
            CommandResult Result = Database.Execute("GetPlans", System.Data.CommandType.StoredProcedure, true, Parameters);

            if (Result != null && Result.Exception == null && Result.DataTable != null && Result.DataTable.Rows.Count == 1)
            {
                // MemberId is read as int, so a DBNull in that column throws here instead of
                // giving null.
                return Member.GetMemberById(Database, Result.DataTable.Rows[0].Field<int>("MemberId"));
            }

            // Reached on any failed or ambiguous plan lookup; the member lookup is then skipped.
            return null;
        }

    }
}
