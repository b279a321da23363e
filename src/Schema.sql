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
