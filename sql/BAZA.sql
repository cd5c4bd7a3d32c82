-- ZendeRio: the local database BAZA (documents copied from the main server while they are issued,
-- and the operators). Runs on SQL Server; the SQL Server stand-in in stubs/SqlServer builds it too.

CREATE TABLE BOSkladiste (
    BrojPoduzeca int NOT NULL,
    BrojInt int NOT NULL,
    Broj int NOT NULL,
    GodinaKnj int NOT NULL,
    OdSkl int NOT NULL,
    ZaSkl int NOT NULL,
    Datum datetime NULL,
    Opis1 nvarchar(250) NULL,
    Opis2 nvarchar(250) NULL,
    IzdajeSe bit NULL,
    Zavrsena bit NULL,
    Operater nvarchar(50) NULL,
    Opcija int NULL
)
GO

CREATE TABLE BOSkladisteS (
    BrojPoduzeca int NOT NULL,
    BrojInt int NOT NULL,
    Broj int NOT NULL,
    GodinaKnj int NOT NULL,
    OdSkl int NOT NULL,
    ZaSkl int NOT NULL,
    SifraMat nvarchar(25) NULL,
    NazivMat nvarchar(100) NULL,
    BarCode nvarchar(500) NULL,
    Grupa nvarchar(20) NULL,
    Proizvođač nvarchar(50) NULL,
    Dobavljač nvarchar(50) NULL,
    Količina int NULL,
    Izdato int NULL,
    Operater nvarchar(50) NULL,
    RedniBroj int NULL,
    VI datetime NULL,
    RB int NULL,
    JedCijena decimal(18,4) NULL,
    Cijena decimal(18,4) NULL,
    Rabat decimal(18,4) NULL,
    Rabat2 decimal(18,4) NULL,
    StopaPP decimal(18,4) NULL,
    StopaPU decimal(18,4) NULL,
    NabCijena decimal(18,4) NULL,
    Porez decimal(18,4) NULL,
    PorezNaPotr decimal(18,4) NULL,
    RUC decimal(18,4) NULL,
    TBroj int NULL,
    TBrojUsl int NULL,
    Proknjizen bit NULL,
    Storniran bit NULL,
    ObračunatiPorez bit NULL,
    IspisOpisaArtikla bit NULL,
    IzMM bit NULL,
    MT nvarchar(20) NULL,
    Oznaka1 nvarchar(50) NULL,
    Rok_Ozn2 nvarchar(50) NULL,
    Duzina decimal(18,4) NULL,
    Precnik decimal(18,4) NULL,
    OpisStavke nvarchar(250) NULL,
    Napomena nvarchar(250) NULL,
    DatumOtprem datetime NULL
)
GO

CREATE TABLE Operateri (
    Ime nvarchar(10) NOT NULL,
    Email nvarchar(50) NULL
)
GO
