-- STAND-IN for the main (ERP) server's database: only the tables and columns that ZendeRio reads
-- and writes, with a little sample data for the current year.

CREATE TABLE KOMITENT (SifKomit int NOT NULL, ImeKomit1 nvarchar(250) NULL)
CREATE TABLE SIFMAT (BrojPoduzeca int NOT NULL, ŠifraMat nvarchar(25) NOT NULL, NazivMat nvarchar(100) NULL, BarCode nvarchar(50) NULL,
    Grupa nvarchar(20) NULL, Proizvođač nvarchar(50) NULL, Dobavljač nvarchar(50) NULL)
CREATE TABLE SifmatBC (ŠifraMat nvarchar(25) NOT NULL, BarCode nvarchar(50) NOT NULL)

CREATE TABLE MOTPREM (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    ŠifraKom int NOT NULL, Knjižen bit NOT NULL, Napomena nvarchar(250) NULL)
CREATE TABLE MOTPREMS (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    SifraMat nvarchar(25) NOT NULL, Količina decimal(18,3) NULL, JedCijena decimal(18,4) NULL, Rabat decimal(18,4) NULL, StopaPP decimal(18,4) NULL,
    T_BROJ int NULL, T_Usluge int NULL, Cijena decimal(18,4) NULL, Proknjizen bit NULL, Storniran bit NULL, Operater nvarchar(50) NULL,
    ObračunatiPorez bit NULL, IspisOpisaArtikla bit NULL, StopaPU decimal(18,4) NULL, NabCijena decimal(18,4) NULL, MT nvarchar(20) NULL,
    Oznaka1 nvarchar(50) NULL, Rok_Ozn2 nvarchar(50) NULL, Rabat2 decimal(18,4) NULL, Duzina decimal(18,4) NULL, Precnik decimal(18,4) NULL,
    OpisStavke nvarchar(250) NULL)

CREATE TABLE ROTPREM (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    DatumOtprem datetime NOT NULL, ŠifraKom int NOT NULL, Knjižen bit NOT NULL, Narudžba nvarchar(250) NULL)
CREATE TABLE ROTPREMS (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    DatumOtprem datetime NOT NULL, SifraMat nvarchar(25) NOT NULL, Količina decimal(18,3) NULL, JedCijena decimal(18,4) NULL,
    Cijena decimal(18,4) NULL, Proknjizen bit NULL, Storniran bit NULL, TBroj int NULL, TBrojUsl int NULL, NabCijena decimal(18,4) NULL,
    Napomena nvarchar(250) NULL, Rabat decimal(18,4) NULL, Rabat2 decimal(18,4) NULL, StopaPP decimal(18,4) NULL, Porez decimal(18,4) NULL,
    PorezNaPotr decimal(18,4) NULL, ObračunatiPorez bit NULL, IzMM bit NULL, RUC decimal(18,4) NULL, Operater nvarchar(50) NULL, RedniBroj int NULL)

CREATE TABLE MPRIMOP (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, SifSklad1 int NOT NULL, SifSklad2 int NOT NULL,
    BrojPrimop int NOT NULL, Knjižen bit NOT NULL, Opis nvarchar(250) NULL)
CREATE TABLE MPRIMOPS (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojPrimop int NOT NULL,
    SifraMat nvarchar(25) NOT NULL, Količina decimal(18,3) NULL, JedCijena decimal(18,4) NULL, Proknjizen bit NULL, Storniran bit NULL,
    Operater nvarchar(50) NULL, NabCijena decimal(18,4) NULL, Oznaka1 nvarchar(50) NULL, Rok_Ozn2 nvarchar(50) NULL)

CREATE TABLE MOtpremDiskont (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    ŠifraKom int NOT NULL, Knjižen bit NOT NULL, Napomena nvarchar(250) NULL)
CREATE TABLE MOtpremDiskontS (BrojPoduzeca int NOT NULL, GodinaKnj int NOT NULL, BrojSklad int NOT NULL, BrojOtprem int NOT NULL,
    SifraMat nvarchar(25) NOT NULL, Količina decimal(18,3) NULL, JedCijena decimal(18,4) NULL, Cijena decimal(18,4) NULL, Proknjizen bit NULL,
    Storniran bit NULL, T_BROJ int NULL, T_Usluge int NULL, NabCijena decimal(18,4) NULL, Rabat decimal(18,4) NULL, StopaPP decimal(18,4) NULL,
    StopaPU decimal(18,4) NULL, ObračunatiPorez bit NULL, Oznaka1 nvarchar(50) NULL, Rok_Ozn2 nvarchar(50) NULL, IspisOpisaArtikla bit NULL,
    Operater nvarchar(50) NULL)
GO

DECLARE @GK int = YEAR(GETDATE())
DECLARE @Danas datetime = CAST(GETDATE() AS date)

INSERT INTO KOMITENT VALUES (3, 'Kupac d.o.o.'), (4, 'Ljekarna Centar')
INSERT INTO SIFMAT VALUES (1, 'A001', 'Vijak M6', '3850001000011', 'VIJCI', 'Proizvođač A', 'Dobavljač A'),
    (1, 'A002', 'Matica M6', '3850001000028', 'VIJCI', 'Proizvođač A', 'Dobavljač A'),
    (1, 'A003', 'Podloška M6', '3850001000035', 'PRIBOR', NULL, NULL)
INSERT INTO SifmatBC VALUES ('A001', '2000000000011'), ('A002', '2000000000028'), ('A002', '2000000000035')

-- otpremnica 101 iz skladišta 2 za kupca 3 (opcija 1)
INSERT INTO MOTPREM VALUES (1, @GK, 2, 101, 3, 0, '')
INSERT INTO MOTPREMS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojOtprem, SifraMat, Količina, JedCijena, Rabat, StopaPP, Cijena, Proknjizen, Storniran, ObračunatiPorez, IspisOpisaArtikla, StopaPU, NabCijena)
    VALUES (1, @GK, 2, 101, 'A001', 2, 1.5, 0, 25, 1.5, 0, 0, 1, 0, 0, 1.1), (1, @GK, 2, 101, 'A001', 1, 1.5, 0, 25, 1.5, 0, 0, 1, 0, 0, 1.1),
           (1, @GK, 2, 101, 'A002', 2, 0.5, 0, 25, 0.5, 0, 0, 1, 0, 0, 0.3)
-- otpremnica 201 brze pošte iz skladišta 11 za kupca 3 (opcija 2)
INSERT INTO ROTPREM VALUES (1, @GK, 11, 201, @Danas, 3, 0, '')
INSERT INTO ROTPREMS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojOtprem, DatumOtprem, SifraMat, Količina, JedCijena, Cijena, Proknjizen, Storniran, NabCijena, Napomena, Rabat, StopaPP, ObračunatiPorez, IzMM)
    VALUES (1, @GK, 11, 201, @Danas, 'A003', 3, 0.2, 0.2, 0, 0, 0.1, '', 0, 25, 1, 0)
-- međuskladišnica 301 iz skladišta 2 u skladište 5 (opcija 3)
INSERT INTO MPRIMOP VALUES (1, @GK, 2, 5, 301, 0, '')
INSERT INTO MPRIMOPS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojPrimop, SifraMat, Količina, JedCijena, Proknjizen, Storniran, NabCijena)
    VALUES (1, @GK, 2, 301, 'A002', 1, 0.5, 0, 0, 0.3)
-- diskontna otpremnica 401 iz skladišta 2 za kupca 4 (opcija 4)
INSERT INTO MOtpremDiskont VALUES (1, @GK, 2, 401, 4, 0, '')
INSERT INTO MOtpremDiskontS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojOtprem, SifraMat, Količina, JedCijena, Cijena, Proknjizen, Storniran, NabCijena, Rabat, StopaPP, StopaPU, ObračunatiPorez, IspisOpisaArtikla)
    VALUES (1, @GK, 2, 401, 'A001', 1, 1.5, 1.5, 0, 0, 1.1, 0, 25, 0, 1, 0)
GO
