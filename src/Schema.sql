-- The database of the Log data layer, in PostgreSQL: every table, and one function per stored
-- procedure that the classes of src/ call through Database.Execute. Safe to load twice.

-- A. Salons
CREATE TABLE IF NOT EXISTS Salon (
    SalonId serial PRIMARY KEY,
    Title text
);

CREATE OR REPLACE FUNCTION AddNewSalon(title text DEFAULT NULL) RETURNS void AS $$
    INSERT INTO Salon (Title) VALUES (AddNewSalon.title);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditSalon(title text DEFAULT NULL, salonid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Salon SET Title = EditSalon.title WHERE SalonId = EditSalon.salonid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteSalon(salonid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Salon WHERE SalonId = DeleteSalon.salonid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetSalons(salonid integer DEFAULT NULL) RETURNS SETOF Salon AS $$
    SELECT * FROM Salon s WHERE GetSalons.salonid IS NULL OR s.SalonId = GetSalons.salonid ORDER BY s.SalonId;
$$ LANGUAGE sql;

-- B. Members, presentations, fingerprints, plans
CREATE TABLE IF NOT EXISTS Presentation (
    PresentationId serial PRIMARY KEY,
    Title text
);

CREATE TABLE IF NOT EXISTS Member (
    MemberId serial PRIMARY KEY,
    CardId text,
    Date text,
    FirstName text,
    LastName text,
    FatherName text,
    BirthDay text,
    MarriageDate text,
    NationalId text,
    Enabled boolean NOT NULL DEFAULT true,
    Gender boolean NOT NULL DEFAULT true,
    Picture bytea,
    JobTitle text,
    HomePhone text,
    Mobile text,
    Address text,
    Reagent text,
    Description text,
    Email text,
    Insurance text,
    ExpirationDate text,
    ShopEnabled boolean NOT NULL DEFAULT false,
    GroupID integer,
    PresentationID integer REFERENCES Presentation
);

CREATE TABLE IF NOT EXISTS FingerPrint (
    FingerPrintId serial PRIMARY KEY,
    MemberId integer NOT NULL REFERENCES Member ON DELETE CASCADE,
    Number integer NOT NULL DEFAULT 0,
    Data text,
    Quality integer NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Plan (
    PlanId serial PRIMARY KEY,
    MemberId integer NOT NULL REFERENCES Member ON DELETE CASCADE,
    RegisterDate text,
    SportHistory integer NOT NULL DEFAULT 0,
    SportHistoryDescription text,
    SupplementHistory boolean NOT NULL DEFAULT false,
    SupplementDescription text,
    ChangeWeightHistory boolean NOT NULL DEFAULT false,
    ChangeWeightDescription text,
    UseSupplement boolean NOT NULL DEFAULT false,
    UseSupplementDescription text,
    Target text,
    TargetDescription text,
    Length integer NOT NULL DEFAULT 0,
    Weigh integer NOT NULL DEFAULT 0,
    ShoulderSize integer NOT NULL DEFAULT 0,
    NeckSize integer NOT NULL DEFAULT 0,
    LumbarSize integer NOT NULL DEFAULT 0,
    ChestSize integer NOT NULL DEFAULT 0,
    RightArmSize integer NOT NULL DEFAULT 0,
    LeftArmSize integer NOT NULL DEFAULT 0,
    RightForearmSize integer NOT NULL DEFAULT 0,
    LeftForearmSize integer NOT NULL DEFAULT 0,
    RightHipSize integer NOT NULL DEFAULT 0,
    LeftHipSize integer NOT NULL DEFAULT 0,
    RightThighSize integer NOT NULL DEFAULT 0,
    LeftThighSize integer NOT NULL DEFAULT 0,
    RightLegSize integer NOT NULL DEFAULT 0,
    LeftLegSize integer NOT NULL DEFAULT 0,
    RightWristSize integer NOT NULL DEFAULT 0,
    LeftWristSize integer NOT NULL DEFAULT 0,
    HeartBeat integer NOT NULL DEFAULT 0,
    BloodPressure integer NOT NULL DEFAULT 0,
    BloodGlucose integer NOT NULL DEFAULT 0,
    BloodFat integer NOT NULL DEFAULT 0,
    Metabolism integer NOT NULL DEFAULT 0,
    TotalBodyWater integer NOT NULL DEFAULT 0,
    SizeDescription text,
    SicknessHistory boolean NOT NULL DEFAULT false,
    SicknessHistoryDescription text,
    UseSicknessType text,
    FoodSensitivity boolean NOT NULL DEFAULT false,
    FoodSensitivityDescription text,
    SicknessDescription text,
    Description text,
    Picture1 bytea,
    Picture2 bytea,
    Picture3 bytea,
    Picture4 bytea,
    Picture5 bytea,
    Picture6 bytea,
    Picture7 bytea,
    Picture8 bytea
);

CREATE OR REPLACE FUNCTION AddNewMember(cardid text DEFAULT NULL, date text DEFAULT NULL, firstname text DEFAULT NULL,
    lastname text DEFAULT NULL, birthday text DEFAULT NULL, marriagedate text DEFAULT NULL, nationalid text DEFAULT NULL,
    enabled boolean DEFAULT true, gender boolean DEFAULT true, picture bytea DEFAULT NULL, jobtitle text DEFAULT NULL,
    homephone text DEFAULT NULL, mobile text DEFAULT NULL, address text DEFAULT NULL, reagent text DEFAULT NULL,
    description text DEFAULT NULL, fathername text DEFAULT NULL, email text DEFAULT NULL, insurance text DEFAULT NULL,
    expirationdate text DEFAULT NULL, groupid integer DEFAULT NULL, presentationid integer DEFAULT NULL)
RETURNS TABLE ("MemberId" numeric) AS $$
    INSERT INTO Member (CardId, Date, FirstName, LastName, BirthDay, MarriageDate, NationalId, Enabled, Gender, Picture,
        JobTitle, HomePhone, Mobile, Address, Reagent, Description, FatherName, Email, Insurance, ExpirationDate, GroupID,
        PresentationID)
    VALUES (cardid, date, firstname, lastname, birthday, marriagedate, nationalid, enabled, gender, picture,
        jobtitle, homephone, mobile, address, reagent, description, fathername, email, insurance, expirationdate, groupid,
        presentationid)
    RETURNING MemberId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditMember(memberid integer DEFAULT NULL, cardid text DEFAULT NULL, firstname text DEFAULT NULL,
    lastname text DEFAULT NULL, birthday text DEFAULT NULL, marriagedate text DEFAULT NULL, nationalid text DEFAULT NULL,
    enabled boolean DEFAULT true, gender boolean DEFAULT true, picture bytea DEFAULT NULL, jobtitle text DEFAULT NULL,
    homephone text DEFAULT NULL, mobile text DEFAULT NULL, address text DEFAULT NULL, reagent text DEFAULT NULL,
    description text DEFAULT NULL, fathername text DEFAULT NULL, email text DEFAULT NULL, insurance text DEFAULT NULL,
    shopenabled boolean DEFAULT false, expirationdate text DEFAULT NULL, groupid integer DEFAULT NULL,
    presentationid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Member SET CardId = EditMember.cardid, FirstName = EditMember.firstname, LastName = EditMember.lastname,
        BirthDay = EditMember.birthday, MarriageDate = EditMember.marriagedate, NationalId = EditMember.nationalid,
        Enabled = EditMember.enabled, Gender = EditMember.gender, Picture = EditMember.picture,
        JobTitle = EditMember.jobtitle, HomePhone = EditMember.homephone, Mobile = EditMember.mobile,
        Address = EditMember.address, Reagent = EditMember.reagent, Description = EditMember.description,
        FatherName = EditMember.fathername, Email = EditMember.email, Insurance = EditMember.insurance,
        ShopEnabled = EditMember.shopenabled, ExpirationDate = EditMember.expirationdate, GroupID = EditMember.groupid,
        PresentationID = EditMember.presentationid
    WHERE MemberId = EditMember.memberid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteMember(memberid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Member WHERE MemberId = DeleteMember.memberid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetMember(memberid integer DEFAULT NULL, cardid text DEFAULT NULL, nationalid text DEFAULT NULL)
RETURNS SETOF Member AS $$
    SELECT * FROM Member m
    WHERE (GetMember.memberid IS NULL OR m.MemberId = GetMember.memberid)
      AND (GetMember.cardid IS NULL OR m.CardId = GetMember.cardid)
      AND (GetMember.nationalid IS NULL OR m.NationalId = GetMember.nationalid);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewPresentation(title text DEFAULT NULL) RETURNS void AS $$
    INSERT INTO Presentation (Title) VALUES (AddNewPresentation.title);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditPresentation(title text DEFAULT NULL, presentationid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Presentation SET Title = EditPresentation.title WHERE PresentationId = EditPresentation.presentationid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeletePresentation(presentationid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Presentation WHERE PresentationId = DeletePresentation.presentationid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetPresentations(presentationid integer DEFAULT NULL) RETURNS SETOF Presentation AS $$
    SELECT * FROM Presentation p
    WHERE GetPresentations.presentationid IS NULL OR p.PresentationId = GetPresentations.presentationid
    ORDER BY p.PresentationId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewFingerPrint(memberid integer DEFAULT NULL, number integer DEFAULT 0, data text DEFAULT NULL,
    quality integer DEFAULT 0) RETURNS TABLE ("FingerPrintId" numeric) AS $$
    INSERT INTO FingerPrint (MemberId, Number, Data, Quality) VALUES (memberid, number, data, quality)
    RETURNING FingerPrintId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteFingerPrint(fingerprintid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM FingerPrint WHERE FingerPrintId = DeleteFingerPrint.fingerprintid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteAllFingerPrint(memberid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM FingerPrint WHERE MemberId = DeleteAllFingerPrint.memberid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetFingerPrints(fingerprintid numeric DEFAULT NULL, memberid integer DEFAULT NULL)
RETURNS SETOF FingerPrint AS $$
    SELECT * FROM FingerPrint f
    WHERE (GetFingerPrints.fingerprintid IS NULL OR f.FingerPrintId = GetFingerPrints.fingerprintid)
      AND (GetFingerPrints.memberid IS NULL OR f.MemberId = GetFingerPrints.memberid)
    ORDER BY f.FingerPrintId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewPlan(memberid integer DEFAULT NULL, registerdate text DEFAULT NULL,
    sporthistory integer DEFAULT 0, sporthistorydescription text DEFAULT NULL,
    supplementhistory boolean DEFAULT false, supplementdescription text DEFAULT NULL,
    changeweighthistory boolean DEFAULT false, changeweightdescription text DEFAULT NULL,
    usesupplement boolean DEFAULT false, usesupplementdescription text DEFAULT NULL,
    target text DEFAULT NULL, targetdescription text DEFAULT NULL, length integer DEFAULT 0, weigh integer DEFAULT 0,
    shouldersize integer DEFAULT 0, necksize integer DEFAULT 0, lumbarsize integer DEFAULT 0, chestsize integer DEFAULT 0,
    rightarmsize integer DEFAULT 0, leftarmsize integer DEFAULT 0, rightforearmsize integer DEFAULT 0,
    leftforearmsize integer DEFAULT 0, righthipsize integer DEFAULT 0, lefthipsize integer DEFAULT 0,
    rightthighsize integer DEFAULT 0, leftthighsize integer DEFAULT 0, rightlegsize integer DEFAULT 0,
    leftlegsize integer DEFAULT 0, rightwristsize integer DEFAULT 0, leftwristsize integer DEFAULT 0,
    heartbeat integer DEFAULT 0, bloodpressure integer DEFAULT 0, bloodglucose integer DEFAULT 0,
    bloodfat integer DEFAULT 0, metabolism integer DEFAULT 0, totalbodywater integer DEFAULT 0,
    sizedescription text DEFAULT NULL, sicknesshistory boolean DEFAULT false, sicknesshistorydescription text DEFAULT NULL,
    usesicknesstype text DEFAULT NULL, foodsensitivity boolean DEFAULT false,
    foodsensitivitydescription text DEFAULT NULL, sicknessdescription text DEFAULT NULL, description text DEFAULT NULL,
    picture1 bytea DEFAULT NULL, picture2 bytea DEFAULT NULL, picture3 bytea DEFAULT NULL, picture4 bytea DEFAULT NULL,
    picture5 bytea DEFAULT NULL, picture6 bytea DEFAULT NULL, picture7 bytea DEFAULT NULL, picture8 bytea DEFAULT NULL)
RETURNS TABLE ("PlanId" numeric) AS $$
    INSERT INTO Plan (MemberId, RegisterDate, SportHistory, SportHistoryDescription, SupplementHistory,
        SupplementDescription, ChangeWeightHistory, ChangeWeightDescription, UseSupplement, UseSupplementDescription,
        Target, TargetDescription, Length, Weigh, ShoulderSize, NeckSize, LumbarSize, ChestSize, RightArmSize,
        LeftArmSize, RightForearmSize, LeftForearmSize, RightHipSize, LeftHipSize, RightThighSize, LeftThighSize,
        RightLegSize, LeftLegSize, RightWristSize, LeftWristSize, HeartBeat, BloodPressure, BloodGlucose, BloodFat,
        Metabolism, TotalBodyWater, SizeDescription, SicknessHistory, SicknessHistoryDescription, UseSicknessType,
        FoodSensitivity, FoodSensitivityDescription, SicknessDescription, Description, Picture1, Picture2, Picture3,
        Picture4, Picture5, Picture6, Picture7, Picture8)
    VALUES (memberid, registerdate, sporthistory, sporthistorydescription, supplementhistory,
        supplementdescription, changeweighthistory, changeweightdescription, usesupplement, usesupplementdescription,
        target, targetdescription, length, weigh, shouldersize, necksize, lumbarsize, chestsize, rightarmsize,
        leftarmsize, rightforearmsize, leftforearmsize, righthipsize, lefthipsize, rightthighsize, leftthighsize,
        rightlegsize, leftlegsize, rightwristsize, leftwristsize, heartbeat, bloodpressure, bloodglucose, bloodfat,
        metabolism, totalbodywater, sizedescription, sicknesshistory, sicknesshistorydescription, usesicknesstype,
        foodsensitivity, foodsensitivitydescription, sicknessdescription, description, picture1, picture2, picture3,
        picture4, picture5, picture6, picture7, picture8)
    RETURNING PlanId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditPlan(planid integer DEFAULT NULL,
    sporthistory integer DEFAULT 0, sporthistorydescription text DEFAULT NULL,
    supplementhistory boolean DEFAULT false, supplementdescription text DEFAULT NULL,
    changeweighthistory boolean DEFAULT false, changeweightdescription text DEFAULT NULL,
    usesupplement boolean DEFAULT false, usesupplementdescription text DEFAULT NULL,
    target text DEFAULT NULL, targetdescription text DEFAULT NULL, length integer DEFAULT 0, weigh integer DEFAULT 0,
    shouldersize integer DEFAULT 0, necksize integer DEFAULT 0, lumbarsize integer DEFAULT 0, chestsize integer DEFAULT 0,
    rightarmsize integer DEFAULT 0, leftarmsize integer DEFAULT 0, rightforearmsize integer DEFAULT 0,
    leftforearmsize integer DEFAULT 0, righthipsize integer DEFAULT 0, lefthipsize integer DEFAULT 0,
    rightthighsize integer DEFAULT 0, leftthighsize integer DEFAULT 0, rightlegsize integer DEFAULT 0,
    leftlegsize integer DEFAULT 0, rightwristsize integer DEFAULT 0, leftwristsize integer DEFAULT 0,
    heartbeat integer DEFAULT 0, bloodpressure integer DEFAULT 0, bloodglucose integer DEFAULT 0,
    bloodfat integer DEFAULT 0, metabolism integer DEFAULT 0, totalbodywater integer DEFAULT 0,
    sizedescription text DEFAULT NULL, sicknesshistory boolean DEFAULT false, sicknesshistorydescription text DEFAULT NULL,
    usesicknesstype text DEFAULT NULL, foodsensitivity boolean DEFAULT false,
    foodsensitivitydescription text DEFAULT NULL, sicknessdescription text DEFAULT NULL, description text DEFAULT NULL,
    picture1 bytea DEFAULT NULL, picture2 bytea DEFAULT NULL, picture3 bytea DEFAULT NULL, picture4 bytea DEFAULT NULL,
    picture5 bytea DEFAULT NULL, picture6 bytea DEFAULT NULL, picture7 bytea DEFAULT NULL, picture8 bytea DEFAULT NULL)
RETURNS void AS $$
    UPDATE Plan SET SportHistory = EditPlan.sporthistory, SportHistoryDescription = EditPlan.sporthistorydescription,
        SupplementHistory = EditPlan.supplementhistory, SupplementDescription = EditPlan.supplementdescription,
        ChangeWeightHistory = EditPlan.changeweighthistory, ChangeWeightDescription = EditPlan.changeweightdescription,
        UseSupplement = EditPlan.usesupplement, UseSupplementDescription = EditPlan.usesupplementdescription,
        Target = EditPlan.target, TargetDescription = EditPlan.targetdescription, Length = EditPlan.length,
        Weigh = EditPlan.weigh, ShoulderSize = EditPlan.shouldersize, NeckSize = EditPlan.necksize,
        LumbarSize = EditPlan.lumbarsize, ChestSize = EditPlan.chestsize, RightArmSize = EditPlan.rightarmsize,
        LeftArmSize = EditPlan.leftarmsize, RightForearmSize = EditPlan.rightforearmsize,
        LeftForearmSize = EditPlan.leftforearmsize, RightHipSize = EditPlan.righthipsize,
        LeftHipSize = EditPlan.lefthipsize, RightThighSize = EditPlan.rightthighsize,
        LeftThighSize = EditPlan.leftthighsize, RightLegSize = EditPlan.rightlegsize, LeftLegSize = EditPlan.leftlegsize,
        RightWristSize = EditPlan.rightwristsize, LeftWristSize = EditPlan.leftwristsize,
        HeartBeat = EditPlan.heartbeat, BloodPressure = EditPlan.bloodpressure, BloodGlucose = EditPlan.bloodglucose,
        BloodFat = EditPlan.bloodfat, Metabolism = EditPlan.metabolism, TotalBodyWater = EditPlan.totalbodywater,
        SizeDescription = EditPlan.sizedescription, SicknessHistory = EditPlan.sicknesshistory,
        SicknessHistoryDescription = EditPlan.sicknesshistorydescription, UseSicknessType = EditPlan.usesicknesstype,
        FoodSensitivity = EditPlan.foodsensitivity, FoodSensitivityDescription = EditPlan.foodsensitivitydescription,
        SicknessDescription = EditPlan.sicknessdescription, Description = EditPlan.description,
        Picture1 = EditPlan.picture1, Picture2 = EditPlan.picture2, Picture3 = EditPlan.picture3,
        Picture4 = EditPlan.picture4, Picture5 = EditPlan.picture5, Picture6 = EditPlan.picture6,
        Picture7 = EditPlan.picture7, Picture8 = EditPlan.picture8
    WHERE PlanId = EditPlan.planid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeletePlan(planid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Plan WHERE PlanId = DeletePlan.planid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetPlans(memberid integer DEFAULT NULL, planid integer DEFAULT NULL) RETURNS SETOF Plan AS $$
    SELECT * FROM Plan p
    WHERE (GetPlans.memberid IS NULL OR p.MemberId = GetPlans.memberid)
      AND (GetPlans.planid IS NULL OR p.PlanId = GetPlans.planid)
    ORDER BY p.PlanId;
$$ LANGUAGE sql;

-- C. Plannings, timetables, registrations, roll call, validity
CREATE TABLE IF NOT EXISTS Planning (
    PlanningId serial PRIMARY KEY,
    SalonId integer NOT NULL REFERENCES Salon,
    Title text,
    Validity integer NOT NULL DEFAULT 0,
    Space integer NOT NULL DEFAULT 0,
    Percent integer NOT NULL DEFAULT 0,
    Gender boolean,
    Cost numeric NOT NULL DEFAULT 0,
    Max integer NOT NULL DEFAULT 0,
    CapacitySpace integer NOT NULL DEFAULT 0,
    Capacity integer NOT NULL DEFAULT 0,
    Sport text,
    Coach text,
    SessionCount integer NOT NULL DEFAULT 0,
    DayChecker boolean NOT NULL DEFAULT false,
    Description text,
    Enabled boolean NOT NULL DEFAULT true,
    AllocateLock boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS TimeTable (
    PlanningId integer NOT NULL REFERENCES Planning ON DELETE CASCADE,
    Starttime text NOT NULL,
    Timeout text NOT NULL,
    Day integer NOT NULL
);

CREATE SEQUENCE IF NOT EXISTS Register_RegisterId_seq;
CREATE TABLE IF NOT EXISTS Register (
    RegisterId numeric PRIMARY KEY DEFAULT nextval('Register_RegisterId_seq'),
    MemberId integer NOT NULL REFERENCES Member,
    PlanningId integer NOT NULL REFERENCES Planning,
    StartDate text,
    DateOut text,
    LogDate text,
    RegisterDate text,
    ClubDiscount numeric NOT NULL DEFAULT 0,
    CoachDiscount numeric NOT NULL DEFAULT 0,
    Discount numeric NOT NULL DEFAULT 0,
    Cost numeric NOT NULL DEFAULT 0,
    sessionCount integer NOT NULL DEFAULT 0,
    Number integer NOT NULL DEFAULT 0
);

-- A registration is valid on a day inside StartDate..DateOut while it has sessions left, or
-- always when its planning has no session limit (Validity -1).
CREATE OR REPLACE FUNCTION RegisterIsValid(r Register, validity integer, day text) RETURNS boolean AS $$
    SELECT r.StartDate <= day AND day <= r.DateOut AND (r.sessionCount > 0 OR validity = -1);
$$ LANGUAGE sql STABLE;

CREATE OR REPLACE FUNCTION AddNewPlanning(salonid integer DEFAULT NULL, title text DEFAULT NULL, validity integer DEFAULT 0,
    space integer DEFAULT 0, percent integer DEFAULT 0, gender boolean DEFAULT NULL, cost numeric DEFAULT 0,
    max integer DEFAULT 0, capacityspace integer DEFAULT 0, capacity integer DEFAULT 0, sport text DEFAULT NULL,
    coach text DEFAULT NULL, sessioncount integer DEFAULT 0, daychecker boolean DEFAULT false,
    description text DEFAULT NULL, enabled boolean DEFAULT true, allocatelock boolean DEFAULT false)
RETURNS TABLE ("PlanningId" numeric) AS $$
    INSERT INTO Planning (SalonId, Title, Validity, Space, Percent, Gender, Cost, Max, CapacitySpace, Capacity, Sport,
        Coach, SessionCount, DayChecker, Description, Enabled, AllocateLock)
    VALUES (salonid, title, validity, space, percent, gender, cost, max, capacityspace, capacity, sport,
        coach, sessioncount, daychecker, description, enabled, allocatelock)
    RETURNING PlanningId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditPlanning(planningid integer DEFAULT NULL, salonid integer DEFAULT NULL,
    title text DEFAULT NULL, validity integer DEFAULT 0, space integer DEFAULT 0, percent integer DEFAULT 0,
    gender boolean DEFAULT NULL, cost numeric DEFAULT 0, max integer DEFAULT 0, capacityspace integer DEFAULT 0,
    capacity integer DEFAULT 0, sport text DEFAULT NULL, coach text DEFAULT NULL, sessioncount integer DEFAULT 0,
    daychecker boolean DEFAULT false, description text DEFAULT NULL, enabled boolean DEFAULT true,
    allocatelock boolean DEFAULT false) RETURNS void AS $$
    UPDATE Planning SET SalonId = EditPlanning.salonid, Title = EditPlanning.title, Validity = EditPlanning.validity,
        Space = EditPlanning.space, Percent = EditPlanning.percent, Gender = EditPlanning.gender,
        Cost = EditPlanning.cost, Max = EditPlanning.max, CapacitySpace = EditPlanning.capacityspace,
        Capacity = EditPlanning.capacity, Sport = EditPlanning.sport, Coach = EditPlanning.coach,
        SessionCount = EditPlanning.sessioncount, DayChecker = EditPlanning.daychecker,
        Description = EditPlanning.description, Enabled = EditPlanning.enabled, AllocateLock = EditPlanning.allocatelock
    WHERE PlanningId = EditPlanning.planningid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeletePlanning(planningid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Planning WHERE PlanningId = DeletePlanning.planningid;
$$ LANGUAGE sql;

-- A planning for both genders (Gender NULL) shows under either.
CREATE OR REPLACE FUNCTION GetPlanning(planningid integer DEFAULT NULL, gender boolean DEFAULT NULL,
    sport text DEFAULT NULL, salonid integer DEFAULT NULL, coach text DEFAULT NULL) RETURNS SETOF Planning AS $$
    SELECT * FROM Planning p
    WHERE (GetPlanning.planningid IS NULL OR p.PlanningId = GetPlanning.planningid)
      AND (GetPlanning.gender IS NULL OR p.Gender IS NULL OR p.Gender = GetPlanning.gender)
      AND (GetPlanning.sport IS NULL OR strpos(p.Sport, GetPlanning.sport) > 0)
      AND (GetPlanning.salonid IS NULL OR p.SalonId = GetPlanning.salonid)
      AND (GetPlanning.coach IS NULL OR strpos(p.Coach, GetPlanning.coach) > 0)
    ORDER BY p.PlanningId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetSports(gender boolean DEFAULT NULL, salonid integer DEFAULT NULL)
RETURNS TABLE ("Sport" text) AS $$
    SELECT DISTINCT p.Sport FROM GetPlanning(gender => GetSports.gender, salonid => GetSports.salonid) p ORDER BY 1;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetCoachs(sport text DEFAULT NULL, gender boolean DEFAULT NULL, salonid integer DEFAULT NULL)
RETURNS TABLE ("Coach" text) AS $$
    SELECT DISTINCT p.Coach
    FROM GetPlanning(sport => GetCoachs.sport, gender => GetCoachs.gender, salonid => GetCoachs.salonid) p ORDER BY 1;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetCapacity(planningid integer DEFAULT NULL, date text DEFAULT NULL)
RETURNS TABLE ("MemberId" integer, "CardId" text, "FirstName" text, "LastName" text, "RegisterId" numeric,
    "StartDate" text, "DateOut" text, "sessionCount" integer) AS $$
    SELECT m.MemberId, m.CardId, m.FirstName, m.LastName, r.RegisterId, r.StartDate, r.DateOut, r.sessionCount
    FROM Register r JOIN Planning p ON p.PlanningId = r.PlanningId JOIN Member m ON m.MemberId = r.MemberId
    WHERE r.PlanningId = GetCapacity.planningid AND RegisterIsValid(r, p.Validity, GetCapacity.date)
    ORDER BY r.RegisterId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewTimeTable(starttime text DEFAULT NULL, timeout text DEFAULT NULL, day integer DEFAULT NULL,
    planningid integer DEFAULT NULL) RETURNS void AS $$
    INSERT INTO TimeTable (Starttime, Timeout, Day, PlanningId) VALUES (starttime, timeout, day, planningid);
$$ LANGUAGE sql;

-- With all four parameters the one row; with PlanningId alone every row of the planning.
CREATE OR REPLACE FUNCTION DeleteTimeTable(starttime text DEFAULT NULL, timeout text DEFAULT NULL,
    day integer DEFAULT NULL, planningid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM TimeTable t
    WHERE t.PlanningId = DeleteTimeTable.planningid
      AND (DeleteTimeTable.starttime IS NULL OR t.Starttime = DeleteTimeTable.starttime)
      AND (DeleteTimeTable.timeout IS NULL OR t.Timeout = DeleteTimeTable.timeout)
      AND (DeleteTimeTable.day IS NULL OR t.Day = DeleteTimeTable.day);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTimeTableByPlanning(planningid integer DEFAULT NULL) RETURNS SETOF TimeTable AS $$
    SELECT * FROM TimeTable t WHERE t.PlanningId = GetTimeTableByPlanning.planningid ORDER BY t.Day, t.Starttime;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION FindTimeTableByDateTime(daynumber integer DEFAULT NULL, "time" text DEFAULT NULL,
    planningid integer DEFAULT NULL) RETURNS SETOF TimeTable AS $$
    SELECT * FROM TimeTable t
    WHERE t.PlanningId = FindTimeTableByDateTime.planningid AND t.Day = FindTimeTableByDateTime.daynumber
      AND t.Starttime <= FindTimeTableByDateTime."time" AND FindTimeTableByDateTime."time" <= t.Timeout;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewRegister(startdate text DEFAULT NULL, dateout text DEFAULT NULL, logdate text DEFAULT NULL,
    planningid integer DEFAULT NULL, memberid integer DEFAULT NULL, registerdate text DEFAULT NULL,
    clubdiscount numeric DEFAULT 0, coachdiscount numeric DEFAULT 0, discount numeric DEFAULT 0, cost numeric DEFAULT 0,
    sessioncount integer DEFAULT 0, number integer DEFAULT 0) RETURNS TABLE ("RegisterId" numeric) AS $$
    INSERT INTO Register (StartDate, DateOut, LogDate, PlanningId, MemberId, RegisterDate, ClubDiscount, CoachDiscount,
        Discount, Cost, sessionCount, Number)
    VALUES (startdate, dateout, logdate, planningid, memberid, registerdate, clubdiscount, coachdiscount,
        discount, cost, sessioncount, number)
    RETURNING RegisterId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditRegister(registerid numeric DEFAULT NULL, registerdate text DEFAULT NULL,
    startdate text DEFAULT NULL, dateout text DEFAULT NULL, logdate text DEFAULT NULL, sessioncount integer DEFAULT 0,
    number integer DEFAULT 0, cost numeric DEFAULT 0, clubdiscount numeric DEFAULT 0, coachdiscount numeric DEFAULT 0,
    discount numeric DEFAULT 0, planningid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Register SET RegisterDate = EditRegister.registerdate, StartDate = EditRegister.startdate,
        DateOut = EditRegister.dateout, LogDate = EditRegister.logdate, sessionCount = EditRegister.sessioncount,
        Number = EditRegister.number, Cost = EditRegister.cost, ClubDiscount = EditRegister.clubdiscount,
        CoachDiscount = EditRegister.coachdiscount, Discount = EditRegister.discount,
        PlanningId = EditRegister.planningid
    WHERE RegisterId = EditRegister.registerid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteRegister(registerid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Register WHERE RegisterId = DeleteRegister.registerid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetRegisterById(registerid numeric DEFAULT NULL) RETURNS SETOF Register AS $$
    SELECT * FROM Register r WHERE r.RegisterId = GetRegisterById.registerid;
$$ LANGUAGE sql;

-- Registrations with their member and planning, for the screen; Validation is judged on today.
CREATE OR REPLACE FUNCTION GetRegisters(today text DEFAULT NULL, memberid integer DEFAULT NULL, cardid text DEFAULT NULL,
    firstname text DEFAULT NULL, lastname text DEFAULT NULL, gender boolean DEFAULT NULL, salonid integer DEFAULT NULL,
    sport text DEFAULT NULL, coach text DEFAULT NULL, planningid integer DEFAULT NULL,
    registerdatefrom text DEFAULT NULL, registerdateto text DEFAULT NULL, startdatefrom text DEFAULT NULL,
    startdateto text DEFAULT NULL, expiredatefrom text DEFAULT NULL, expiredateto text DEFAULT NULL,
    validation text DEFAULT NULL)
RETURNS TABLE ("RegisterId" numeric, "MemberId" integer, "CardId" text, "FirstName" text, "LastName" text,
    "PlanningId" integer, "Title" text, "Sport" text, "Coach" text, "RegisterDate" text, "StartDate" text,
    "DateOut" text, "Cost" numeric, "Discount" numeric, "Number" integer, "sessionCount" integer, "Validation" text) AS $$
    SELECT r.RegisterId, m.MemberId, m.CardId, m.FirstName, m.LastName, p.PlanningId, p.Title, p.Sport, p.Coach,
        r.RegisterDate, r.StartDate, r.DateOut, r.Cost, r.Discount, r.Number, r.sessionCount,
        CASE WHEN RegisterIsValid(r, p.Validity, GetRegisters.today) THEN 'معتبر' ELSE 'نامعتبر' END
    FROM Register r JOIN Member m ON m.MemberId = r.MemberId JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE (GetRegisters.memberid IS NULL OR m.MemberId = GetRegisters.memberid)
      AND (GetRegisters.cardid IS NULL OR m.CardId = GetRegisters.cardid)
      AND (GetRegisters.firstname IS NULL OR strpos(m.FirstName, GetRegisters.firstname) > 0)
      AND (GetRegisters.lastname IS NULL OR strpos(m.LastName, GetRegisters.lastname) > 0)
      AND (GetRegisters.gender IS NULL OR m.Gender = GetRegisters.gender)
      AND (GetRegisters.salonid IS NULL OR p.SalonId = GetRegisters.salonid)
      AND (GetRegisters.sport IS NULL OR strpos(p.Sport, GetRegisters.sport) > 0)
      AND (GetRegisters.coach IS NULL OR strpos(p.Coach, GetRegisters.coach) > 0)
      AND (GetRegisters.planningid IS NULL OR p.PlanningId = GetRegisters.planningid)
      AND (GetRegisters.registerdatefrom IS NULL OR r.RegisterDate >= GetRegisters.registerdatefrom)
      AND (GetRegisters.registerdateto IS NULL OR r.RegisterDate <= GetRegisters.registerdateto)
      AND (GetRegisters.startdatefrom IS NULL OR r.StartDate >= GetRegisters.startdatefrom)
      AND (GetRegisters.startdateto IS NULL OR r.StartDate <= GetRegisters.startdateto)
      AND (GetRegisters.expiredatefrom IS NULL OR r.DateOut >= GetRegisters.expiredatefrom)
      AND (GetRegisters.expiredateto IS NULL OR r.DateOut <= GetRegisters.expiredateto)
      AND (GetRegisters.validation IS NULL
           OR RegisterIsValid(r, p.Validity, GetRegisters.today) = (GetRegisters.validation = 'معتبر'))
    ORDER BY r.RegisterId;
$$ LANGUAGE sql;

-- The rows of GetRegisters, over the members who belong to a group.
CREATE OR REPLACE FUNCTION GetGroupRegisters(today text DEFAULT NULL, cardid text DEFAULT NULL,
    firstname text DEFAULT NULL, lastname text DEFAULT NULL, gender boolean DEFAULT NULL, salonid integer DEFAULT NULL,
    sport text DEFAULT NULL, coach text DEFAULT NULL, planningid integer DEFAULT NULL,
    registerdatefrom text DEFAULT NULL, registerdateto text DEFAULT NULL, startdatefrom text DEFAULT NULL,
    startdateto text DEFAULT NULL, expiredatefrom text DEFAULT NULL, expiredateto text DEFAULT NULL,
    validation text DEFAULT NULL)
RETURNS TABLE ("RegisterId" numeric, "MemberId" integer, "CardId" text, "FirstName" text, "LastName" text,
    "PlanningId" integer, "Title" text, "Sport" text, "Coach" text, "RegisterDate" text, "StartDate" text,
    "DateOut" text, "Cost" numeric, "Discount" numeric, "Number" integer, "sessionCount" integer, "Validation" text,
    "GroupID" integer) AS $$
    SELECT r.*, m.GroupID
    FROM GetRegisters(GetGroupRegisters.today, NULL, GetGroupRegisters.cardid, GetGroupRegisters.firstname,
        GetGroupRegisters.lastname, GetGroupRegisters.gender, GetGroupRegisters.salonid, GetGroupRegisters.sport,
        GetGroupRegisters.coach, GetGroupRegisters.planningid, GetGroupRegisters.registerdatefrom,
        GetGroupRegisters.registerdateto, GetGroupRegisters.startdatefrom, GetGroupRegisters.startdateto,
        GetGroupRegisters.expiredatefrom, GetGroupRegisters.expiredateto, GetGroupRegisters.validation) r
    JOIN Member m ON m.MemberId = r."MemberId"
    WHERE m.GroupID IS NOT NULL;
$$ LANGUAGE sql;

-- Registrations running out: not ended before StartDate, and either ending by DateOut or, where
-- the planning has a session limit, with at most SessionCount sessions left.
CREATE OR REPLACE FUNCTION GetExpireRegister(sessioncount integer DEFAULT NULL, startdate text DEFAULT NULL,
    dateout text DEFAULT NULL) RETURNS SETOF Register AS $$
    SELECT r.* FROM Register r JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE r.DateOut >= GetExpireRegister.startdate
      AND (r.DateOut <= GetExpireRegister.dateout
           OR (p.Validity <> -1 AND r.sessionCount <= GetExpireRegister.sessioncount))
    ORDER BY r.RegisterId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetValidationRegisters(date text DEFAULT NULL, cardid text DEFAULT NULL,
    salonid integer DEFAULT NULL)
RETURNS TABLE ("RegisterId" numeric, "MemberId" integer, "CardId" text, "FirstName" text, "LastName" text,
    "PlanningId" integer, "Title" text, "Sport" text, "Coach" text, "RegisterDate" text, "StartDate" text,
    "DateOut" text, "Cost" numeric, "Discount" numeric, "Number" integer, "sessionCount" integer, "Validation" text) AS $$
    SELECT * FROM GetRegisters(today => GetValidationRegisters.date, cardid => GetValidationRegisters.cardid,
        salonid => GetValidationRegisters.salonid, validation => 'معتبر');
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION MemberIsValid(memberid integer DEFAULT NULL, date text DEFAULT NULL)
RETURNS TABLE ("Validation" integer) AS $$
    SELECT count(*)::int FROM Register r JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE r.MemberId = MemberIsValid.memberid AND RegisterIsValid(r, p.Validity, MemberIsValid.date);
$$ LANGUAGE sql;

CREATE TABLE IF NOT EXISTS RollCall (
    RegisterId numeric NOT NULL REFERENCES Register ON DELETE CASCADE,
    Date text NOT NULL,
    LoginTime text NOT NULL,
    LogoutTime text NOT NULL DEFAULT '00:00:00'
);

-- Each roll call uses one session of its registration (not below zero).
CREATE OR REPLACE FUNCTION AddNewRollCall(registerid numeric DEFAULT NULL, date text DEFAULT NULL,
    logintime text DEFAULT NULL, logouttime text DEFAULT '00:00:00') RETURNS void AS $$
    INSERT INTO RollCall (RegisterId, Date, LoginTime, LogoutTime) VALUES (registerid, date, logintime, logouttime);
    UPDATE Register SET sessionCount = greatest(sessionCount - 1, 0) WHERE RegisterId = AddNewRollCall.registerid;
$$ LANGUAGE sql;

-- The member leaves: the roll call with this date and login time gets its logout time.
CREATE OR REPLACE FUNCTION EditRollCall(registerid numeric DEFAULT NULL, date text DEFAULT NULL,
    logintime text DEFAULT NULL, logouttime text DEFAULT NULL) RETURNS void AS $$
    UPDATE RollCall SET LogoutTime = EditRollCall.logouttime
    WHERE RegisterId = EditRollCall.registerid AND Date = EditRollCall.date AND LoginTime = EditRollCall.logintime;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditRollCall2(registerid numeric DEFAULT NULL, olddate text DEFAULT NULL,
    oldlogintime text DEFAULT NULL, oldlogouttime text DEFAULT NULL, newdate text DEFAULT NULL,
    newlogintime text DEFAULT NULL, newlogouttime text DEFAULT NULL) RETURNS void AS $$
    UPDATE RollCall SET Date = EditRollCall2.newdate, LoginTime = EditRollCall2.newlogintime,
        LogoutTime = EditRollCall2.newlogouttime
    WHERE RegisterId = EditRollCall2.registerid AND Date = EditRollCall2.olddate
      AND LoginTime = EditRollCall2.oldlogintime AND LogoutTime = EditRollCall2.oldlogouttime;
$$ LANGUAGE sql;

-- The registration gets back the session of each roll call removed.
CREATE OR REPLACE FUNCTION DeleteRollCall(registerid numeric DEFAULT NULL, date text DEFAULT NULL,
    logintime text DEFAULT NULL, logouttime text DEFAULT NULL) RETURNS void AS $$
    WITH removed AS (
        DELETE FROM RollCall
        WHERE RegisterId = DeleteRollCall.registerid AND Date = DeleteRollCall.date
          AND LoginTime = DeleteRollCall.logintime AND LogoutTime = DeleteRollCall.logouttime
        RETURNING 1)
    UPDATE Register SET sessionCount = sessionCount + (SELECT count(*) FROM removed)
    WHERE RegisterId = DeleteRollCall.registerid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetListOfRollCall(registerid numeric DEFAULT NULL, salonid integer DEFAULT NULL,
    date text DEFAULT NULL)
RETURNS TABLE ("RegisterID" numeric, "Date" text, "LoginTime" text, "LogoutTime" text) AS $$
    SELECT c.RegisterId, c.Date, c.LoginTime, c.LogoutTime
    FROM RollCall c JOIN Register r ON r.RegisterId = c.RegisterId JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE (GetListOfRollCall.registerid IS NULL OR c.RegisterId = GetListOfRollCall.registerid)
      AND (GetListOfRollCall.salonid IS NULL OR p.SalonId = GetListOfRollCall.salonid)
      AND (GetListOfRollCall.date IS NULL OR c.Date = GetListOfRollCall.date)
    ORDER BY c.Date, c.LoginTime;
$$ LANGUAGE sql;

-- Who is inside: the roll calls of the day still open.
CREATE OR REPLACE FUNCTION GetLoginRollCalls(date text DEFAULT NULL)
RETURNS TABLE ("RegisterID" numeric, "Date" text, "LoginTime" text, "LogoutTime" text) AS $$
    SELECT c.RegisterId, c.Date, c.LoginTime, c.LogoutTime FROM RollCall c
    WHERE (GetLoginRollCalls.date IS NULL OR c.Date = GetLoginRollCalls.date) AND c.LogoutTime = '00:00:00'
    ORDER BY c.Date, c.LoginTime;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetRegistersLastRollCall(salonid integer DEFAULT NULL, memberid integer DEFAULT NULL,
    date text DEFAULT NULL) RETURNS TABLE ("RegisterID" numeric) AS $$
    SELECT c.RegisterId
    FROM RollCall c JOIN Register r ON r.RegisterId = c.RegisterId JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE r.MemberId = GetRegistersLastRollCall.memberid AND c.Date = GetRegistersLastRollCall.date
      AND (GetRegistersLastRollCall.salonid IS NULL OR p.SalonId = GetRegistersLastRollCall.salonid)
    ORDER BY c.LoginTime DESC;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLastRollCall(registerid numeric DEFAULT NULL, memberid integer DEFAULT NULL,
    date text DEFAULT NULL) RETURNS TABLE ("Date" text, "LoginTime" text, "LogoutTime" text) AS $$
    SELECT c.Date, c.LoginTime, c.LogoutTime FROM RollCall c JOIN Register r ON r.RegisterId = c.RegisterId
    WHERE c.Date = GetLastRollCall.date
      AND (GetLastRollCall.registerid IS NULL OR c.RegisterId = GetLastRollCall.registerid)
      AND (GetLastRollCall.memberid IS NULL OR r.MemberId = GetLastRollCall.memberid)
    ORDER BY c.LoginTime DESC LIMIT 1;
$$ LANGUAGE sql;

-- The open roll call of the member on the day: one row while the member is inside, none otherwise.
CREATE OR REPLACE FUNCTION GetRollCallType(date text DEFAULT NULL, memberid integer DEFAULT NULL,
    salonid integer DEFAULT NULL)
RETURNS TABLE ("Date" text, "loginTime" text, "LogoutTime" text, "RegisterId" numeric) AS $$
    SELECT c.Date, c.LoginTime, c.LogoutTime, c.RegisterId
    FROM RollCall c JOIN Register r ON r.RegisterId = c.RegisterId JOIN Planning p ON p.PlanningId = r.PlanningId
    WHERE c.Date = GetRollCallType.date AND c.LogoutTime = '00:00:00'
      AND (GetRollCallType.memberid IS NULL OR r.MemberId = GetRollCallType.memberid)
      AND (GetRollCallType.salonid IS NULL OR p.SalonId = GetRollCallType.salonid)
    ORDER BY c.LoginTime DESC LIMIT 1;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetRollCalls(registerid numeric DEFAULT NULL, salonid integer DEFAULT NULL,
    startdate text DEFAULT NULL, dateout text DEFAULT NULL, sport text DEFAULT NULL, coach text DEFAULT NULL,
    planningid integer DEFAULT NULL, gender boolean DEFAULT NULL, cardid text DEFAULT NULL,
    firstname text DEFAULT NULL, lastname text DEFAULT NULL)
RETURNS TABLE ("RegisterId" numeric, "Date" text, "LoginTime" text, "LogoutTime" text, "MemberId" integer,
    "CardId" text, "FirstName" text, "LastName" text, "PlanningId" integer, "Title" text, "Sport" text,
    "Coach" text) AS $$
    SELECT c.RegisterId, c.Date, c.LoginTime, c.LogoutTime, m.MemberId, m.CardId, m.FirstName, m.LastName,
        p.PlanningId, p.Title, p.Sport, p.Coach
    FROM RollCall c JOIN Register r ON r.RegisterId = c.RegisterId JOIN Planning p ON p.PlanningId = r.PlanningId
        JOIN Member m ON m.MemberId = r.MemberId
    WHERE (GetRollCalls.registerid IS NULL OR c.RegisterId = GetRollCalls.registerid)
      AND (GetRollCalls.salonid IS NULL OR p.SalonId = GetRollCalls.salonid)
      AND (GetRollCalls.startdate IS NULL OR c.Date >= GetRollCalls.startdate)
      AND (GetRollCalls.dateout IS NULL OR c.Date <= GetRollCalls.dateout)
      AND (GetRollCalls.sport IS NULL OR strpos(p.Sport, GetRollCalls.sport) > 0)
      AND (GetRollCalls.coach IS NULL OR strpos(p.Coach, GetRollCalls.coach) > 0)
      AND (GetRollCalls.planningid IS NULL OR p.PlanningId = GetRollCalls.planningid)
      AND (GetRollCalls.gender IS NULL OR m.Gender = GetRollCalls.gender)
      AND (GetRollCalls.cardid IS NULL OR m.CardId = GetRollCalls.cardid)
      AND (GetRollCalls.firstname IS NULL OR strpos(m.FirstName, GetRollCalls.firstname) > 0)
      AND (GetRollCalls.lastname IS NULL OR strpos(m.LastName, GetRollCalls.lastname) > 0)
    ORDER BY c.Date, c.LoginTime;
$$ LANGUAGE sql;

-- D. Accounts, shop and expenses
CREATE TABLE IF NOT EXISTS Account (
    AccountId serial PRIMARY KEY,
    Title text
);

CREATE TABLE IF NOT EXISTS Category (
    CategoryId serial PRIMARY KEY,
    Title text
);

CREATE TABLE IF NOT EXISTS Unit (
    UnitId serial PRIMARY KEY,
    Title text
);

CREATE TABLE IF NOT EXISTS Product (
    ProductId serial PRIMARY KEY,
    CategoryId integer NOT NULL REFERENCES Category,
    UnitId integer NOT NULL REFERENCES Unit,
    Name text,
    Price numeric NOT NULL DEFAULT 0,
    Description text
);

CREATE SEQUENCE IF NOT EXISTS Sale_SaleId_seq;
CREATE TABLE IF NOT EXISTS Sale (
    SaleId numeric PRIMARY KEY DEFAULT nextval('Sale_SaleId_seq'),
    MemberId integer NOT NULL REFERENCES Member,
    Date text,
    Time text,
    Cost numeric NOT NULL DEFAULT 0,
    Discount numeric NOT NULL DEFAULT 0
);

CREATE SEQUENCE IF NOT EXISTS SaleLineItem_SaleLineItemId_seq;
CREATE TABLE IF NOT EXISTS SaleLineItem (
    SaleLineItemId numeric PRIMARY KEY DEFAULT nextval('SaleLineItem_SaleLineItemId_seq'),
    SaleId numeric NOT NULL REFERENCES Sale ON DELETE CASCADE,
    ProductId integer NOT NULL REFERENCES Product,
    Count integer NOT NULL DEFAULT 0,
    Cost numeric NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS CostCenter (
    CostCenterId serial PRIMARY KEY,
    Title text
);

CREATE TABLE IF NOT EXISTS Cost (
    CostId serial PRIMARY KEY,
    CostCenterId integer NOT NULL REFERENCES CostCenter,
    AccountId integer NOT NULL REFERENCES Account,
    Date text,
    Cost numeric NOT NULL DEFAULT 0,
    Description text
);

CREATE OR REPLACE FUNCTION AddNewAccount(title text DEFAULT NULL) RETURNS TABLE ("AccountId" numeric) AS $$
    INSERT INTO Account (Title) VALUES (title) RETURNING AccountId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditAccount(title text DEFAULT NULL, accountid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Account SET Title = EditAccount.title WHERE AccountId = EditAccount.accountid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteAccount(accountid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Account WHERE AccountId = DeleteAccount.accountid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetAccounts(accountid integer DEFAULT NULL) RETURNS SETOF Account AS $$
    SELECT * FROM Account a WHERE GetAccounts.accountid IS NULL OR a.AccountId = GetAccounts.accountid ORDER BY a.AccountId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewCategory(title text DEFAULT NULL) RETURNS TABLE ("CategoryId" numeric) AS $$
    INSERT INTO Category (Title) VALUES (title) RETURNING CategoryId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditCategory(title text DEFAULT NULL, categoryid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Category SET Title = EditCategory.title WHERE CategoryId = EditCategory.categoryid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteCategory(categoryid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Category WHERE CategoryId = DeleteCategory.categoryid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetCategories(categoryid integer DEFAULT NULL) RETURNS SETOF Category AS $$
    SELECT * FROM Category c WHERE GetCategories.categoryid IS NULL OR c.CategoryId = GetCategories.categoryid
    ORDER BY c.CategoryId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewUnit(title text DEFAULT NULL) RETURNS TABLE ("UnitId" numeric) AS $$
    INSERT INTO Unit (Title) VALUES (title) RETURNING UnitId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditUnit(title text DEFAULT NULL, unitid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE Unit SET Title = EditUnit.title WHERE UnitId = EditUnit.unitid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteUnit(unitid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Unit WHERE UnitId = DeleteUnit.unitid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetUnits(unitid integer DEFAULT NULL) RETURNS SETOF Unit AS $$
    SELECT * FROM Unit u WHERE GetUnits.unitid IS NULL OR u.UnitId = GetUnits.unitid ORDER BY u.UnitId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewProduct(categoryid integer DEFAULT NULL, unitid integer DEFAULT NULL,
    name text DEFAULT NULL, price numeric DEFAULT 0, description text DEFAULT NULL)
RETURNS TABLE ("ProductId" numeric) AS $$
    INSERT INTO Product (CategoryId, UnitId, Name, Price, Description) VALUES (categoryid, unitid, name, price, description)
    RETURNING ProductId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditProduct(productid integer DEFAULT NULL, categoryid integer DEFAULT NULL,
    unitid integer DEFAULT NULL, name text DEFAULT NULL, price numeric DEFAULT 0, description text DEFAULT NULL)
RETURNS void AS $$
    UPDATE Product SET CategoryId = EditProduct.categoryid, UnitId = EditProduct.unitid, Name = EditProduct.name,
        Price = EditProduct.price, Description = EditProduct.description
    WHERE ProductId = EditProduct.productid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteProduct(productid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Product WHERE ProductId = DeleteProduct.productid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetProducts(productid integer DEFAULT NULL, name text DEFAULT NULL,
    categoryid integer DEFAULT NULL, unitid integer DEFAULT NULL, keyword text DEFAULT NULL)
RETURNS TABLE ("ProductId" integer, "CategoryId" integer, "UnitId" integer, "Name" text, "Price" numeric,
    "Description" text, "CategoryTitle" text, "UnitTitle" text) AS $$
    SELECT p.ProductId, p.CategoryId, p.UnitId, p.Name, p.Price, p.Description, c.Title, u.Title
    FROM Product p JOIN Category c ON c.CategoryId = p.CategoryId JOIN Unit u ON u.UnitId = p.UnitId
    WHERE (GetProducts.productid IS NULL OR p.ProductId = GetProducts.productid)
      AND (GetProducts.name IS NULL OR strpos(p.Name, GetProducts.name) > 0)
      AND (GetProducts.categoryid IS NULL OR p.CategoryId = GetProducts.categoryid)
      AND (GetProducts.unitid IS NULL OR p.UnitId = GetProducts.unitid)
      AND (GetProducts.keyword IS NULL OR strpos(p.Name, GetProducts.keyword) > 0
           OR strpos(p.Description, GetProducts.keyword) > 0)
    ORDER BY p.ProductId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewSale(date text DEFAULT NULL, "time" text DEFAULT NULL, cost numeric DEFAULT 0,
    discount numeric DEFAULT 0, memberid integer DEFAULT NULL) RETURNS TABLE ("SaleId" numeric) AS $$
    INSERT INTO Sale (Date, Time, Cost, Discount, MemberId)
    VALUES (AddNewSale.date, AddNewSale."time", AddNewSale.cost, AddNewSale.discount, AddNewSale.memberid)
    RETURNING SaleId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteSale(saleid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Sale WHERE SaleId = DeleteSale.saleid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetSales(saleid numeric DEFAULT NULL, memberid numeric DEFAULT NULL,
    gender boolean DEFAULT NULL, cardid text DEFAULT NULL, firstname text DEFAULT NULL, lastname text DEFAULT NULL,
    startdate text DEFAULT NULL, dateout text DEFAULT NULL)
RETURNS TABLE ("SaleId" numeric, "MemberId" integer, "Date" text, "Time" text, "Cost" numeric, "Discount" numeric,
    "CardId" text, "FirstName" text, "LastName" text) AS $$
    SELECT s.SaleId, s.MemberId, s.Date, s.Time, s.Cost, s.Discount, m.CardId, m.FirstName, m.LastName
    FROM Sale s JOIN Member m ON m.MemberId = s.MemberId
    WHERE (GetSales.saleid IS NULL OR s.SaleId = GetSales.saleid)
      AND (GetSales.memberid IS NULL OR s.MemberId = GetSales.memberid)
      AND (GetSales.gender IS NULL OR m.Gender = GetSales.gender)
      AND (GetSales.cardid IS NULL OR m.CardId = GetSales.cardid)
      AND (GetSales.firstname IS NULL OR strpos(m.FirstName, GetSales.firstname) > 0)
      AND (GetSales.lastname IS NULL OR strpos(m.LastName, GetSales.lastname) > 0)
      AND (GetSales.startdate IS NULL OR s.Date >= GetSales.startdate)
      AND (GetSales.dateout IS NULL OR s.Date <= GetSales.dateout)
    ORDER BY s.SaleId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewSaleLineItem(saleid numeric DEFAULT NULL, productid integer DEFAULT NULL,
    count integer DEFAULT 0, cost numeric DEFAULT 0) RETURNS TABLE ("SaleLineItemId" numeric) AS $$
    INSERT INTO SaleLineItem (SaleId, ProductId, Count, Cost)
    VALUES (AddNewSaleLineItem.saleid, AddNewSaleLineItem.productid, AddNewSaleLineItem.count, AddNewSaleLineItem.cost)
    RETURNING SaleLineItemId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetSaleLineItems(saleid numeric DEFAULT NULL, salelineitemid numeric DEFAULT NULL)
RETURNS SETOF SaleLineItem AS $$
    SELECT * FROM SaleLineItem i
    WHERE (GetSaleLineItems.saleid IS NULL OR i.SaleId = GetSaleLineItems.saleid)
      AND (GetSaleLineItems.salelineitemid IS NULL OR i.SaleLineItemId = GetSaleLineItems.salelineitemid)
    ORDER BY i.SaleLineItemId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewCostCenter(title text DEFAULT NULL) RETURNS TABLE ("CostCenterId" numeric) AS $$
    INSERT INTO CostCenter (Title) VALUES (title) RETURNING CostCenterId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditCostCenter(title text DEFAULT NULL, costcenterid integer DEFAULT NULL) RETURNS void AS $$
    UPDATE CostCenter SET Title = EditCostCenter.title WHERE CostCenterId = EditCostCenter.costcenterid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteCostCenter(costcenterid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM CostCenter WHERE CostCenterId = DeleteCostCenter.costcenterid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetCostCenters(costcenterid integer DEFAULT NULL) RETURNS SETOF CostCenter AS $$
    SELECT * FROM CostCenter c WHERE GetCostCenters.costcenterid IS NULL OR c.CostCenterId = GetCostCenters.costcenterid
    ORDER BY c.CostCenterId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewCost(costcenterid integer DEFAULT NULL, accountid integer DEFAULT NULL,
    date text DEFAULT NULL, cost numeric DEFAULT 0, description text DEFAULT NULL) RETURNS TABLE ("CostId" numeric) AS $$
    INSERT INTO Cost (CostCenterId, AccountId, Date, Cost, Description)
    VALUES (AddNewCost.costcenterid, AddNewCost.accountid, AddNewCost.date, AddNewCost.cost, AddNewCost.description)
    RETURNING CostId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditCost(costid integer DEFAULT NULL, costcenterid integer DEFAULT NULL,
    accountid integer DEFAULT NULL, date text DEFAULT NULL, cost numeric DEFAULT 0, description text DEFAULT NULL)
RETURNS void AS $$
    UPDATE Cost SET CostCenterId = EditCost.costcenterid, AccountId = EditCost.accountid, Date = EditCost.date,
        Cost = EditCost.cost, Description = EditCost.description
    WHERE CostId = EditCost.costid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteCost(costid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Cost WHERE CostId = DeleteCost.costid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetCosts(costid integer DEFAULT NULL, startdate text DEFAULT NULL, dateout text DEFAULT NULL,
    accountid integer DEFAULT NULL, costcenterid integer DEFAULT NULL, keyword text DEFAULT NULL)
RETURNS TABLE ("CostId" integer, "CostCenterId" integer, "AccountId" integer, "Date" text, "Cost" numeric,
    "Description" text, "CostCenterTitle" text, "AccountTitle" text) AS $$
    SELECT c.CostId, c.CostCenterId, c.AccountId, c.Date, c.Cost, c.Description, cc.Title, a.Title
    FROM Cost c JOIN CostCenter cc ON cc.CostCenterId = c.CostCenterId JOIN Account a ON a.AccountId = c.AccountId
    WHERE (GetCosts.costid IS NULL OR c.CostId = GetCosts.costid)
      AND (GetCosts.startdate IS NULL OR c.Date >= GetCosts.startdate)
      AND (GetCosts.dateout IS NULL OR c.Date <= GetCosts.dateout)
      AND (GetCosts.accountid IS NULL OR c.AccountId = GetCosts.accountid)
      AND (GetCosts.costcenterid IS NULL OR c.CostCenterId = GetCosts.costcenterid)
      AND (GetCosts.keyword IS NULL OR strpos(c.Description, GetCosts.keyword) > 0)
    ORDER BY c.CostId;
$$ LANGUAGE sql;

-- G. Users, activity log, messages
CREATE TABLE IF NOT EXISTS Users (
    UserName text PRIMARY KEY,
    Password text,
    Type integer NOT NULL DEFAULT 2,
    FirstName text,
    LastName text,
    Email text,
    HomePhone text,
    Mobile text,
    Permissions text NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS Activity (
    ActivityId serial PRIMARY KEY,
    UserName text NOT NULL REFERENCES Users,
    TableName text,
    RecordedID numeric,
    Details text,
    Type integer NOT NULL DEFAULT 0,
    Date text,
    Time text
);

CREATE SEQUENCE IF NOT EXISTS Message_MessageId_seq;
CREATE TABLE IF NOT EXISTS Message (
    MessageId numeric PRIMARY KEY DEFAULT nextval('Message_MessageId_seq'),
    Type integer NOT NULL DEFAULT 0,
    Reference text,
    ReferenceId integer NOT NULL DEFAULT 0,
    Value text,
    DefaultId text,
    Parameter1 text,
    Parameter2 text,
    Parameter3 text,
    Parameter4 text,
    Parameter5 text,
    Parameter6 text,
    Parameter7 text,
    Parameter8 text,
    Mobile text,
    GenerateDate text,
    GenerateTime text,
    ExpireDate text,
    Expired boolean NOT NULL DEFAULT false,
    Sent boolean NOT NULL DEFAULT false,
    SentDate text,
    SentTime text,
    SentReferenceId text
);

CREATE OR REPLACE FUNCTION AddNewUser(username text DEFAULT NULL, password text DEFAULT NULL, type integer DEFAULT 2,
    firstname text DEFAULT NULL, lastname text DEFAULT NULL, email text DEFAULT NULL, homephone text DEFAULT NULL,
    mobile text DEFAULT NULL, permissions text DEFAULT '') RETURNS void AS $$
    INSERT INTO Users (UserName, Password, Type, FirstName, LastName, Email, HomePhone, Mobile, Permissions)
    VALUES (username, password, type, firstname, lastname, email, homephone, mobile, permissions);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditUser(username text DEFAULT NULL, password text DEFAULT NULL, firstname text DEFAULT NULL,
    lastname text DEFAULT NULL, email text DEFAULT NULL, homephone text DEFAULT NULL, mobile text DEFAULT NULL,
    permissions text DEFAULT '') RETURNS void AS $$
    UPDATE Users SET Password = EditUser.password, FirstName = EditUser.firstname, LastName = EditUser.lastname,
        Email = EditUser.email, HomePhone = EditUser.homephone, Mobile = EditUser.mobile,
        Permissions = EditUser.permissions
    WHERE UserName = EditUser.username;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteUser(username text DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Users WHERE UserName = DeleteUser.username;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION ChangePassword(username text DEFAULT NULL, password text DEFAULT NULL) RETURNS void AS $$
    UPDATE Users SET Password = ChangePassword.password WHERE UserName = ChangePassword.username;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetUserByName(username text DEFAULT NULL) RETURNS SETOF Users AS $$
    SELECT * FROM Users u WHERE u.UserName = GetUserByName.username;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetUsers(username text DEFAULT NULL, firstname text DEFAULT NULL, lastname text DEFAULT NULL)
RETURNS TABLE ("UserName" text, "Type" integer, "FirstName" text, "LastName" text, "Email" text, "HomePhone" text,
    "Mobile" text, "Permissions" text) AS $$
    SELECT u.UserName, u.Type, u.FirstName, u.LastName, u.Email, u.HomePhone, u.Mobile, u.Permissions FROM Users u
    WHERE (GetUsers.username IS NULL OR strpos(u.UserName, GetUsers.username) > 0)
      AND (GetUsers.firstname IS NULL OR strpos(u.FirstName, GetUsers.firstname) > 0)
      AND (GetUsers.lastname IS NULL OR strpos(u.LastName, GetUsers.lastname) > 0)
    ORDER BY u.UserName;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewActivity(username text DEFAULT NULL, tablename text DEFAULT NULL,
    recordedid numeric DEFAULT NULL, details text DEFAULT NULL, type integer DEFAULT 0, date text DEFAULT NULL,
    "time" text DEFAULT NULL) RETURNS void AS $$
    INSERT INTO Activity (UserName, TableName, RecordedID, Details, Type, Date, Time)
    VALUES (AddNewActivity.username, AddNewActivity.tablename, AddNewActivity.recordedid, AddNewActivity.details,
        AddNewActivity.type, AddNewActivity.date, AddNewActivity."time");
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetActivities(username text DEFAULT NULL, tablename text DEFAULT NULL,
    recordid numeric DEFAULT NULL, datefrom text DEFAULT NULL, dateto text DEFAULT NULL, timefrom text DEFAULT NULL,
    timeto text DEFAULT NULL) RETURNS SETOF Activity AS $$
    SELECT * FROM Activity a
    WHERE (GetActivities.username IS NULL OR a.UserName = GetActivities.username)
      AND (GetActivities.tablename IS NULL OR a.TableName = GetActivities.tablename)
      AND (GetActivities.recordid IS NULL OR a.RecordedID = GetActivities.recordid)
      AND (GetActivities.datefrom IS NULL OR a.Date >= GetActivities.datefrom)
      AND (GetActivities.dateto IS NULL OR a.Date <= GetActivities.dateto)
      AND (GetActivities.timefrom IS NULL OR a.Time >= GetActivities.timefrom)
      AND (GetActivities.timeto IS NULL OR a.Time <= GetActivities.timeto)
    ORDER BY a.ActivityId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewMessage(type integer DEFAULT 0, reference text DEFAULT NULL,
    referenceid integer DEFAULT 0, value text DEFAULT NULL, defaultid text DEFAULT NULL, parameter1 text DEFAULT NULL,
    parameter2 text DEFAULT NULL, parameter3 text DEFAULT NULL, parameter4 text DEFAULT NULL,
    parameter5 text DEFAULT NULL, parameter6 text DEFAULT NULL, parameter7 text DEFAULT NULL,
    parameter8 text DEFAULT NULL, mobile text DEFAULT NULL, generatedate text DEFAULT NULL,
    generatetime text DEFAULT NULL, expiredate text DEFAULT NULL, expired boolean DEFAULT false,
    sent boolean DEFAULT false, sentdate text DEFAULT NULL, senttime text DEFAULT NULL,
    sentreferenceid text DEFAULT NULL) RETURNS TABLE ("MessageId" numeric) AS $$
    INSERT INTO Message (Type, Reference, ReferenceId, Value, DefaultId, Parameter1, Parameter2, Parameter3, Parameter4,
        Parameter5, Parameter6, Parameter7, Parameter8, Mobile, GenerateDate, GenerateTime, ExpireDate, Expired, Sent,
        SentDate, SentTime, SentReferenceId)
    VALUES (type, reference, referenceid, value, defaultid, parameter1, parameter2, parameter3, parameter4,
        parameter5, parameter6, parameter7, parameter8, mobile, generatedate, generatetime, expiredate, expired, sent,
        sentdate, senttime, sentreferenceid)
    RETURNING MessageId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditMessage(messageid numeric DEFAULT NULL, type integer DEFAULT 0,
    reference text DEFAULT NULL, referenceid integer DEFAULT 0, value text DEFAULT NULL, defaultid text DEFAULT NULL,
    parameter1 text DEFAULT NULL, parameter2 text DEFAULT NULL, parameter3 text DEFAULT NULL,
    parameter4 text DEFAULT NULL, parameter5 text DEFAULT NULL, parameter6 text DEFAULT NULL,
    parameter7 text DEFAULT NULL, parameter8 text DEFAULT NULL, mobile text DEFAULT NULL,
    generatedate text DEFAULT NULL, generatetime text DEFAULT NULL, expiredate text DEFAULT NULL,
    expired boolean DEFAULT false, sent boolean DEFAULT false, sentdate text DEFAULT NULL, senttime text DEFAULT NULL,
    sentreferenceid text DEFAULT NULL) RETURNS void AS $$
    UPDATE Message SET Type = EditMessage.type, Reference = EditMessage.reference,
        ReferenceId = EditMessage.referenceid, Value = EditMessage.value, DefaultId = EditMessage.defaultid,
        Parameter1 = EditMessage.parameter1, Parameter2 = EditMessage.parameter2, Parameter3 = EditMessage.parameter3,
        Parameter4 = EditMessage.parameter4, Parameter5 = EditMessage.parameter5, Parameter6 = EditMessage.parameter6,
        Parameter7 = EditMessage.parameter7, Parameter8 = EditMessage.parameter8, Mobile = EditMessage.mobile,
        GenerateDate = EditMessage.generatedate, GenerateTime = EditMessage.generatetime,
        ExpireDate = EditMessage.expiredate, Expired = EditMessage.expired, Sent = EditMessage.sent,
        SentDate = EditMessage.sentdate, SentTime = EditMessage.senttime, SentReferenceId = EditMessage.sentreferenceid
    WHERE MessageId = EditMessage.messageid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteMessage(messageid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Message WHERE MessageId = DeleteMessage.messageid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetMessages(messageid numeric DEFAULT NULL, reference text DEFAULT NULL,
    referenceid integer DEFAULT NULL, value text DEFAULT NULL, type integer DEFAULT NULL, expired boolean DEFAULT NULL,
    generatedatestart text DEFAULT NULL, generatedatefinish text DEFAULT NULL, sentdatestart text DEFAULT NULL,
    sentdatefinish text DEFAULT NULL, sent boolean DEFAULT NULL, mobile text DEFAULT NULL) RETURNS SETOF Message AS $$
    SELECT * FROM Message g
    WHERE (GetMessages.messageid IS NULL OR g.MessageId = GetMessages.messageid)
      AND (GetMessages.reference IS NULL OR g.Reference = GetMessages.reference)
      AND (GetMessages.referenceid IS NULL OR g.ReferenceId = GetMessages.referenceid)
      AND (GetMessages.value IS NULL OR strpos(g.Value, GetMessages.value) > 0)
      AND (GetMessages.type IS NULL OR g.Type = GetMessages.type)
      AND (GetMessages.expired IS NULL OR g.Expired = GetMessages.expired)
      AND (GetMessages.generatedatestart IS NULL OR g.GenerateDate >= GetMessages.generatedatestart)
      AND (GetMessages.generatedatefinish IS NULL OR g.GenerateDate <= GetMessages.generatedatefinish)
      AND (GetMessages.sentdatestart IS NULL OR g.SentDate >= GetMessages.sentdatestart)
      AND (GetMessages.sentdatefinish IS NULL OR g.SentDate <= GetMessages.sentdatefinish)
      AND (GetMessages.sent IS NULL OR g.Sent = GetMessages.sent)
      AND (GetMessages.mobile IS NULL OR g.Mobile = GetMessages.mobile)
    ORDER BY g.MessageId;
$$ LANGUAGE sql;

-- E. Transactions, tickets, member balance and member search
CREATE SEQUENCE IF NOT EXISTS Transaction_TransactionId_seq;
CREATE TABLE IF NOT EXISTS Transaction (
    TransactionId numeric PRIMARY KEY DEFAULT nextval('Transaction_TransactionId_seq'),
    MemberId integer NOT NULL REFERENCES Member,
    AccountId integer NOT NULL REFERENCES Account,
    UserName text REFERENCES Users,
    Price integer NOT NULL DEFAULT 0,
    Date text,
    Time text,
    Description text,
    Type boolean NOT NULL DEFAULT true
);

CREATE SEQUENCE IF NOT EXISTS Ticket_TicketId_seq;
CREATE TABLE IF NOT EXISTS Ticket (
    TicketId numeric PRIMARY KEY DEFAULT nextval('Ticket_TicketId_seq'),
    CardId text,
    Gender boolean NOT NULL DEFAULT true,
    FullName text,
    Mobile text,
    UserName text REFERENCES Users,
    AccountId integer NOT NULL REFERENCES Account,
    PlanningId integer NOT NULL REFERENCES Planning,
    Number integer NOT NULL DEFAULT 1,
    Cost numeric NOT NULL DEFAULT 0,
    Discount numeric NOT NULL DEFAULT 0,
    Date text,
    Time text,
    LoginDate text,
    LoginTime text,
    LogoutTime text
);

-- Type true is a payment by the member, false a receipt (the club pays the member).
CREATE OR REPLACE FUNCTION AddNewTransaction(accountid integer DEFAULT NULL, memberid integer DEFAULT NULL,
    username text DEFAULT NULL, price integer DEFAULT 0, date text DEFAULT NULL, "time" text DEFAULT NULL,
    description text DEFAULT NULL, type boolean DEFAULT true) RETURNS TABLE ("TransactionId" numeric) AS $$
    INSERT INTO Transaction (AccountId, MemberId, UserName, Price, Date, Time, Description, Type)
    VALUES (AddNewTransaction.accountid, AddNewTransaction.memberid, AddNewTransaction.username,
        AddNewTransaction.price, AddNewTransaction.date, AddNewTransaction."time", AddNewTransaction.description,
        AddNewTransaction.type)
    RETURNING TransactionId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditTransaction(transactionid numeric DEFAULT NULL, accountid integer DEFAULT NULL,
    username text DEFAULT NULL, price integer DEFAULT 0, date text DEFAULT NULL, "time" text DEFAULT NULL,
    description text DEFAULT NULL, type boolean DEFAULT true) RETURNS void AS $$
    UPDATE Transaction SET AccountId = EditTransaction.accountid, UserName = EditTransaction.username,
        Price = EditTransaction.price, Date = EditTransaction.date, Time = EditTransaction."time",
        Description = EditTransaction.description, Type = EditTransaction.type
    WHERE TransactionId = EditTransaction.transactionid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteTransaction(transactionid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Transaction WHERE TransactionId = DeleteTransaction.transactionid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTransactionById(transactionid numeric DEFAULT NULL) RETURNS SETOF Transaction AS $$
    SELECT * FROM Transaction t WHERE t.TransactionId = GetTransactionById.transactionid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTransactions(memberid integer DEFAULT NULL, gender boolean DEFAULT NULL,
    cardid text DEFAULT NULL, firstname text DEFAULT NULL, lastname text DEFAULT NULL, accountid integer DEFAULT NULL,
    transactiontype boolean DEFAULT NULL, startdate text DEFAULT NULL, dateout text DEFAULT NULL)
RETURNS TABLE ("TransactionId" numeric, "MemberId" integer, "CardId" text, "FirstName" text, "LastName" text,
    "AccountId" integer, "AccountTitle" text, "UserName" text, "Price" integer, "Date" text, "Time" text,
    "Type" boolean, "Description" text) AS $$
    SELECT t.TransactionId, m.MemberId, m.CardId, m.FirstName, m.LastName, a.AccountId, a.Title, t.UserName, t.Price,
        t.Date, t.Time, t.Type, t.Description
    FROM Transaction t JOIN Member m ON m.MemberId = t.MemberId JOIN Account a ON a.AccountId = t.AccountId
    WHERE (GetTransactions.memberid IS NULL OR m.MemberId = GetTransactions.memberid)
      AND (GetTransactions.gender IS NULL OR m.Gender = GetTransactions.gender)
      AND (GetTransactions.cardid IS NULL OR m.CardId = GetTransactions.cardid)
      AND (GetTransactions.firstname IS NULL OR strpos(m.FirstName, GetTransactions.firstname) > 0)
      AND (GetTransactions.lastname IS NULL OR strpos(m.LastName, GetTransactions.lastname) > 0)
      AND (GetTransactions.accountid IS NULL OR a.AccountId = GetTransactions.accountid)
      AND (GetTransactions.transactiontype IS NULL OR t.Type = GetTransactions.transactiontype)
      AND (GetTransactions.startdate IS NULL OR t.Date >= GetTransactions.startdate)
      AND (GetTransactions.dateout IS NULL OR t.Date <= GetTransactions.dateout)
    ORDER BY t.Date, t.TransactionId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTotalPayments(memberid integer DEFAULT NULL) RETURNS TABLE ("totalPayments" integer) AS $$
    SELECT coalesce(sum(t.Price), 0)::int FROM Transaction t WHERE t.MemberId = GetTotalPayments.memberid AND t.Type;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTotalReceipts(memberid integer DEFAULT NULL) RETURNS TABLE ("totalReceipts" integer) AS $$
    SELECT coalesce(sum(t.Price), 0)::int FROM Transaction t WHERE t.MemberId = GetTotalReceipts.memberid AND NOT t.Type;
$$ LANGUAGE sql;

-- The member's charges: Cost - Discount over the registrations and the sales.
CREATE OR REPLACE FUNCTION GetTotalCosts(memberid integer DEFAULT NULL) RETURNS TABLE ("totalCosts" numeric) AS $$
    SELECT coalesce((SELECT sum(r.Cost - r.Discount) FROM Register r WHERE r.MemberId = GetTotalCosts.memberid), 0)
         + coalesce((SELECT sum(s.Cost - s.Discount) FROM Sale s WHERE s.MemberId = GetTotalCosts.memberid), 0);
$$ LANGUAGE sql;

-- The balance: > 0 the member owes, < 0 the club owes the member.
CREATE OR REPLACE FUNCTION MemberBalance(memberid integer) RETURNS numeric AS $$
    SELECT (SELECT "totalCosts" FROM GetTotalCosts(memberid)) - (SELECT "totalPayments" FROM GetTotalPayments(memberid))
         + (SELECT "totalReceipts" FROM GetTotalReceipts(memberid));
$$ LANGUAGE sql STABLE;

CREATE OR REPLACE FUNCTION AddNewTicket(cardid text DEFAULT NULL, gender boolean DEFAULT true, fullname text DEFAULT NULL,
    mobile text DEFAULT NULL, username text DEFAULT NULL, accountid integer DEFAULT NULL,
    planningid integer DEFAULT NULL, number integer DEFAULT 1, cost numeric DEFAULT 0, discount numeric DEFAULT 0,
    date text DEFAULT NULL, "time" text DEFAULT NULL, logindate text DEFAULT NULL, logintime text DEFAULT NULL,
    logouttime text DEFAULT NULL) RETURNS TABLE ("TicketId" numeric) AS $$
    INSERT INTO Ticket (CardId, Gender, FullName, Mobile, UserName, AccountId, PlanningId, Number, Cost, Discount, Date,
        Time, LoginDate, LoginTime, LogoutTime)
    VALUES (AddNewTicket.cardid, AddNewTicket.gender, AddNewTicket.fullname, AddNewTicket.mobile,
        AddNewTicket.username, AddNewTicket.accountid, AddNewTicket.planningid, AddNewTicket.number, AddNewTicket.cost,
        AddNewTicket.discount, AddNewTicket.date, AddNewTicket."time", AddNewTicket.logindate, AddNewTicket.logintime,
        AddNewTicket.logouttime)
    RETURNING TicketId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditTicket(ticketid numeric DEFAULT NULL, cardid text DEFAULT NULL, gender boolean DEFAULT true,
    fullname text DEFAULT NULL, mobile text DEFAULT NULL, username text DEFAULT NULL, accountid integer DEFAULT NULL,
    planningid integer DEFAULT NULL, number integer DEFAULT 1, cost numeric DEFAULT 0, discount numeric DEFAULT 0,
    date text DEFAULT NULL, "time" text DEFAULT NULL, logindate text DEFAULT NULL, logintime text DEFAULT NULL,
    logouttime text DEFAULT NULL) RETURNS void AS $$
    UPDATE Ticket SET CardId = EditTicket.cardid, Gender = EditTicket.gender, FullName = EditTicket.fullname,
        Mobile = EditTicket.mobile, UserName = COALESCE(EditTicket.username, UserName),
        AccountId = COALESCE(EditTicket.accountid, AccountId), PlanningId = COALESCE(EditTicket.planningid, PlanningId),
        Number = EditTicket.number, Cost = EditTicket.cost,
        Discount = EditTicket.discount, Date = EditTicket.date, Time = EditTicket."time",
        LoginDate = EditTicket.logindate, LoginTime = EditTicket.logintime, LogoutTime = EditTicket.logouttime
    WHERE TicketId = EditTicket.ticketid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteTicket(ticketid numeric DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Ticket WHERE TicketId = DeleteTicket.ticketid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetTickets(ticketid numeric DEFAULT NULL, cardid text DEFAULT NULL, fullname text DEFAULT NULL,
    gender boolean DEFAULT NULL, accountid integer DEFAULT NULL, planningid integer DEFAULT NULL,
    coach text DEFAULT NULL, sport text DEFAULT NULL, startdate text DEFAULT NULL, dateout text DEFAULT NULL)
RETURNS TABLE ("TicketId" numeric, "CardId" text, "Gender" boolean, "FullName" text, "Mobile" text, "Number" integer,
    "Cost" numeric, "Discount" numeric, "Date" text, "Time" text, "LoginDate" text, "LoginTime" text,
    "LogoutTime" text, "PlanningId" integer, "Title" text, "Sport" text, "Coach" text, "AccountId" integer,
    "AccountTitle" text, "Username" text) AS $$
    SELECT t.TicketId, t.CardId, t.Gender, t.FullName, t.Mobile, t.Number, t.Cost, t.Discount, t.Date, t.Time,
        t.LoginDate, t.LoginTime, t.LogoutTime, p.PlanningId, p.Title, p.Sport, p.Coach, a.AccountId, a.Title, t.UserName
    FROM Ticket t JOIN Planning p ON p.PlanningId = t.PlanningId JOIN Account a ON a.AccountId = t.AccountId
    WHERE (GetTickets.ticketid IS NULL OR t.TicketId = GetTickets.ticketid)
      AND (GetTickets.cardid IS NULL OR t.CardId = GetTickets.cardid)
      AND (GetTickets.fullname IS NULL OR strpos(t.FullName, GetTickets.fullname) > 0)
      AND (GetTickets.gender IS NULL OR t.Gender = GetTickets.gender)
      AND (GetTickets.accountid IS NULL OR t.AccountId = GetTickets.accountid)
      AND (GetTickets.planningid IS NULL OR t.PlanningId = GetTickets.planningid)
      AND (GetTickets.coach IS NULL OR strpos(p.Coach, GetTickets.coach) > 0)
      AND (GetTickets.sport IS NULL OR strpos(p.Sport, GetTickets.sport) > 0)
      AND (GetTickets.startdate IS NULL OR t.Date >= GetTickets.startdate)
      AND (GetTickets.dateout IS NULL OR t.Date <= GetTickets.dateout)
    ORDER BY t.TicketId;
$$ LANGUAGE sql;

-- Members matching every filter sent, with three status words judged on Date: the balance
-- (Debtor), a registration valid on the day (Validation) and the insurance (InsuranceValidation).
-- A six-character birthday bound ("/MM/dd") is compared with the same slice of BirthDay.
CREATE OR REPLACE FUNCTION GetMembers(date text DEFAULT NULL, memberid integer DEFAULT NULL, gender boolean DEFAULT NULL,
    cardid text DEFAULT NULL, firstname text DEFAULT NULL, lastname text DEFAULT NULL, jobtitle text DEFAULT NULL,
    presentationid integer DEFAULT NULL, groupid integer DEFAULT NULL, reagent text DEFAULT NULL,
    startbirthday text DEFAULT NULL, endbirthday text DEFAULT NULL, marriagedate text DEFAULT NULL,
    startinsurance text DEFAULT NULL, endinsurance text DEFAULT NULL, expirestartdate text DEFAULT NULL,
    expireenddate text DEFAULT NULL, registerstartdate text DEFAULT NULL, registerenddate text DEFAULT NULL,
    debtor text DEFAULT NULL, validation text DEFAULT NULL, insurance text DEFAULT NULL,
    planningid integer DEFAULT NULL)
RETURNS TABLE ("MemberId" integer, "CardId" text, "Date" text, "FirstName" text, "LastName" text, "FatherName" text,
    "BirthDay" text, "MarriageDate" text, "NationalId" text, "Enabled" boolean, "Gender" boolean, "JobTitle" text,
    "HomePhone" text, "Mobile" text, "Address" text, "Reagent" text, "Description" text, "Email" text,
    "Insurance" text, "ExpirationDate" text, "ShopEnabled" boolean, "GroupID" integer, "PresentationID" integer,
    "Debtor" text, "Validation" text, "InsuranceValidation" text) AS $$
    SELECT s.* FROM (
        SELECT m.MemberId, m.CardId, m.Date, m.FirstName, m.LastName, m.FatherName, m.BirthDay, m.MarriageDate,
            m.NationalId, m.Enabled, m.Gender, m.JobTitle, m.HomePhone, m.Mobile, m.Address, m.Reagent, m.Description,
            m.Email, m.Insurance, m.ExpirationDate, m.ShopEnabled, m.GroupID, m.PresentationID,
            CASE sign(MemberBalance(m.MemberId)) WHEN 1 THEN 'بدهکار' WHEN -1 THEN 'بستانکار' ELSE 'عادی' END
                AS DebtorWord,
            CASE WHEN EXISTS (SELECT 1 FROM Register r JOIN Planning p ON p.PlanningId = r.PlanningId
                              WHERE r.MemberId = m.MemberId AND RegisterIsValid(r, p.Validity, GetMembers.date))
                 THEN 'معتبر' ELSE 'نامعتبر' END AS ValidationWord,
            CASE WHEN m.ExpirationDate >= GetMembers.date THEN 'معتبر' ELSE 'نامعتبر' END AS InsuranceWord
        FROM Member m
        WHERE (GetMembers.memberid IS NULL OR m.MemberId = GetMembers.memberid)
          AND (GetMembers.gender IS NULL OR m.Gender = GetMembers.gender)
          AND (GetMembers.cardid IS NULL OR m.CardId = GetMembers.cardid)
          AND (GetMembers.firstname IS NULL OR strpos(m.FirstName, GetMembers.firstname) > 0)
          AND (GetMembers.lastname IS NULL OR strpos(m.LastName, GetMembers.lastname) > 0)
          AND (GetMembers.jobtitle IS NULL OR strpos(m.JobTitle, GetMembers.jobtitle) > 0)
          AND (GetMembers.presentationid IS NULL OR m.PresentationID = GetMembers.presentationid)
          AND (GetMembers.groupid IS NULL OR m.GroupID = GetMembers.groupid)
          AND (GetMembers.reagent IS NULL OR strpos(m.Reagent, GetMembers.reagent) > 0)
          AND (GetMembers.startbirthday IS NULL OR CASE WHEN length(GetMembers.startbirthday) = 6
               THEN substr(m.BirthDay, 5, 6) >= GetMembers.startbirthday ELSE m.BirthDay >= GetMembers.startbirthday END)
          AND (GetMembers.endbirthday IS NULL OR CASE WHEN length(GetMembers.endbirthday) = 6
               THEN substr(m.BirthDay, 5, 6) <= GetMembers.endbirthday ELSE m.BirthDay <= GetMembers.endbirthday END)
          AND (GetMembers.marriagedate IS NULL OR substr(m.MarriageDate, 5, 6) = GetMembers.marriagedate)
          AND (GetMembers.startinsurance IS NULL OR m.ExpirationDate >= GetMembers.startinsurance)
          AND (GetMembers.endinsurance IS NULL OR m.ExpirationDate <= GetMembers.endinsurance)
          AND (GetMembers.expirestartdate IS NULL AND GetMembers.expireenddate IS NULL
               OR EXISTS (SELECT 1 FROM Register r WHERE r.MemberId = m.MemberId
                          AND (GetMembers.expirestartdate IS NULL OR r.DateOut >= GetMembers.expirestartdate)
                          AND (GetMembers.expireenddate IS NULL OR r.DateOut <= GetMembers.expireenddate)))
          AND (GetMembers.registerstartdate IS NULL OR m.Date >= GetMembers.registerstartdate)
          AND (GetMembers.registerenddate IS NULL OR m.Date <= GetMembers.registerenddate)
          AND (GetMembers.planningid IS NULL
               OR EXISTS (SELECT 1 FROM Register r WHERE r.MemberId = m.MemberId AND r.PlanningId = GetMembers.planningid))
    ) s
    WHERE (GetMembers.debtor IS NULL OR s.DebtorWord = GetMembers.debtor)
      AND (GetMembers.validation IS NULL OR s.ValidationWord = GetMembers.validation)
      AND (GetMembers.insurance IS NULL OR s.InsuranceWord = GetMembers.insurance)
    ORDER BY s.MemberId;
$$ LANGUAGE sql;

-- F. Lockers
CREATE TABLE IF NOT EXISTS Lock (
    LockId serial PRIMARY KEY,
    Category text,
    Number integer NOT NULL DEFAULT 0,
    Port text,
    Address integer NOT NULL DEFAULT 0,
    Relay integer NOT NULL DEFAULT 0,
    Busy boolean NOT NULL DEFAULT false,
    Enabled boolean NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS LockSalon (
    LockId integer NOT NULL REFERENCES Lock ON DELETE CASCADE,
    SalonId integer NOT NULL REFERENCES Salon,
    PRIMARY KEY (LockId, SalonId)
);

-- Type false hands the key to the member, true takes it back.
CREATE TABLE IF NOT EXISTS LockHistory (
    LockHistoryId serial PRIMARY KEY,
    LockId integer NOT NULL REFERENCES Lock,
    MemberId integer NOT NULL REFERENCES Member,
    Date text,
    Time text,
    Type boolean NOT NULL
);

-- A key is out while the latest history row of its lock is a hand-out.
CREATE OR REPLACE VIEW KeyOut AS
    SELECT h.* FROM (SELECT DISTINCT ON (LockId) * FROM LockHistory ORDER BY LockId, LockHistoryId DESC) h
    WHERE NOT h.Type;

CREATE OR REPLACE FUNCTION AddNewLock(category text DEFAULT NULL, number integer DEFAULT 0, port text DEFAULT NULL,
    address integer DEFAULT 0, relay integer DEFAULT 0, busy boolean DEFAULT false, enabled boolean DEFAULT true)
RETURNS TABLE ("LockId" numeric) AS $$
    INSERT INTO Lock (Category, Number, Port, Address, Relay, Busy, Enabled)
    VALUES (category, number, port, address, relay, busy, enabled)
    RETURNING LockId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION EditLock(lockid integer DEFAULT NULL, category text DEFAULT NULL, number integer DEFAULT 0,
    port text DEFAULT NULL, address integer DEFAULT 0, relay integer DEFAULT 0, busy boolean DEFAULT false,
    enabled boolean DEFAULT true) RETURNS void AS $$
    UPDATE Lock SET Category = EditLock.category, Number = EditLock.number, Port = EditLock.port,
        Address = EditLock.address, Relay = EditLock.relay, Busy = EditLock.busy, Enabled = EditLock.enabled
    WHERE LockId = EditLock.lockid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeleteLock(lockid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM Lock WHERE LockId = DeleteLock.lockid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLocks(lockid integer DEFAULT NULL, number integer DEFAULT NULL, category text DEFAULT NULL)
RETURNS SETOF Lock AS $$
    SELECT * FROM Lock l
    WHERE (GetLocks.lockid IS NULL OR l.LockId = GetLocks.lockid)
      AND (GetLocks.number IS NULL OR l.Number = GetLocks.number)
      AND (GetLocks.category IS NULL OR l.Category = GetLocks.category)
    ORDER BY l.Category, l.Number;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLockCategories() RETURNS TABLE ("Category" text) AS $$
    SELECT DISTINCT Category FROM Lock ORDER BY 1;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION AddNewLockSalon(salonid integer DEFAULT NULL, lockid integer DEFAULT NULL) RETURNS void AS $$
    INSERT INTO LockSalon (SalonId, LockId) VALUES (salonid, lockid);
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION ClearLockSalons(lockid integer DEFAULT NULL) RETURNS void AS $$
    DELETE FROM LockSalon WHERE LockId = ClearLockSalons.lockid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLockSalons(lockid integer DEFAULT NULL) RETURNS TABLE ("SalonID" integer) AS $$
    SELECT s.SalonId FROM LockSalon s WHERE s.LockId = GetLockSalons.lockid ORDER BY s.SalonId;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLocksBySalon(salonid integer DEFAULT NULL) RETURNS SETOF Lock AS $$
    SELECT * FROM Lock l
    WHERE GetLocksBySalon.salonid IS NULL
       OR EXISTS (SELECT 1 FROM LockSalon s WHERE s.LockId = l.LockId AND s.SalonId = GetLocksBySalon.salonid)
    ORDER BY l.Category, l.Number;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetKey(lockid integer DEFAULT NULL)
RETURNS TABLE ("Date" text, "Time" text, "MemberID" integer) AS $$
    SELECT k.Date, k.Time, k.MemberId FROM KeyOut k WHERE k.LockId = GetKey.lockid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLockMember(lockid integer DEFAULT NULL) RETURNS TABLE ("MemberID" integer) AS $$
    SELECT k.MemberId FROM KeyOut k WHERE k.LockId = GetLockMember.lockid;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetDelivredLocks(memberid integer DEFAULT NULL, category text DEFAULT NULL,
    salonid integer DEFAULT NULL) RETURNS SETOF Lock AS $$
    SELECT l.* FROM Lock l JOIN KeyOut k ON k.LockId = l.LockId
    WHERE (GetDelivredLocks.memberid IS NULL OR k.MemberId = GetDelivredLocks.memberid)
      AND (GetDelivredLocks.category IS NULL OR l.Category = GetDelivredLocks.category)
      AND (GetDelivredLocks.salonid IS NULL
           OR EXISTS (SELECT 1 FROM LockSalon s WHERE s.LockId = l.LockId AND s.SalonId = GetDelivredLocks.salonid))
    ORDER BY l.Category, l.Number;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeliveryLockToMember(memberid integer DEFAULT NULL, lockid integer DEFAULT NULL,
    date text DEFAULT NULL, "time" text DEFAULT NULL) RETURNS TABLE ("LockHistoryID" numeric) AS $$
    INSERT INTO LockHistory (MemberId, LockId, Date, Time, Type)
    VALUES (DeliveryLockToMember.memberid, DeliveryLockToMember.lockid, DeliveryLockToMember.date,
        DeliveryLockToMember."time", false)
    RETURNING LockHistoryId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION DeliveryLockFromMember(memberid integer DEFAULT NULL, lockid integer DEFAULT NULL,
    date text DEFAULT NULL, "time" text DEFAULT NULL) RETURNS TABLE ("LockHistoryID" numeric) AS $$
    INSERT INTO LockHistory (MemberId, LockId, Date, Time, Type)
    VALUES (DeliveryLockFromMember.memberid, DeliveryLockFromMember.lockid, DeliveryLockFromMember.date,
        DeliveryLockFromMember."time", true)
    RETURNING LockHistoryId::numeric;
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION GetLockHistories(cardid text DEFAULT NULL, firstname text DEFAULT NULL,
    lastname text DEFAULT NULL, busy boolean DEFAULT NULL, gender boolean DEFAULT NULL, category text DEFAULT NULL,
    lockid integer DEFAULT NULL, type boolean DEFAULT NULL, startdate text DEFAULT NULL, lastdate text DEFAULT NULL,
    hoursfrom text DEFAULT NULL, hoursto text DEFAULT NULL)
RETURNS TABLE ("LockHistoryID" integer, "LockId" integer, "Category" text, "Number" integer, "Busy" boolean,
    "MemberId" integer, "CardId" text, "FirstName" text, "LastName" text, "Gender" boolean, "Date" text, "Time" text,
    "Type" boolean) AS $$
    SELECT h.LockHistoryId, l.LockId, l.Category, l.Number, l.Busy, m.MemberId, m.CardId, m.FirstName, m.LastName,
        m.Gender, h.Date, h.Time, h.Type
    FROM LockHistory h JOIN Lock l ON l.LockId = h.LockId JOIN Member m ON m.MemberId = h.MemberId
    WHERE (GetLockHistories.cardid IS NULL OR m.CardId = GetLockHistories.cardid)
      AND (GetLockHistories.firstname IS NULL OR strpos(m.FirstName, GetLockHistories.firstname) > 0)
      AND (GetLockHistories.lastname IS NULL OR strpos(m.LastName, GetLockHistories.lastname) > 0)
      AND (GetLockHistories.busy IS NULL OR l.Busy = GetLockHistories.busy)
      AND (GetLockHistories.gender IS NULL OR m.Gender = GetLockHistories.gender)
      AND (GetLockHistories.category IS NULL OR l.Category = GetLockHistories.category)
      AND (GetLockHistories.lockid IS NULL OR l.LockId = GetLockHistories.lockid)
      AND (GetLockHistories.type IS NULL OR h.Type = GetLockHistories.type)
      AND (GetLockHistories.startdate IS NULL OR h.Date >= GetLockHistories.startdate)
      AND (GetLockHistories.lastdate IS NULL OR h.Date <= GetLockHistories.lastdate)
      AND (GetLockHistories.hoursfrom IS NULL OR h.Time >= GetLockHistories.hoursfrom)
      AND (GetLockHistories.hoursto IS NULL OR h.Time <= GetLockHistories.hoursto)
    ORDER BY h.LockHistoryId;
$$ LANGUAGE sql;
