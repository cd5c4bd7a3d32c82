-- STAND-IN sample data for the local database BAZA: one operator without a password,
-- so that the first login saves one.
INSERT INTO Operateri (Ime) VALUES ('ADMIN')
