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
