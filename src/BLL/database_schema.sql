-- The clinic's tables on SQL Server: one column per property of the table's class in src/.

CREATE TABLE tblAnimal (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblCustomerfldId INT,
    fldName NVARCHAR(MAX),
    fldRace NVARCHAR(MAX),
    fldType NVARCHAR(MAX),
    fldBirthDate NVARCHAR(MAX),
    fldEkstra NVARCHAR(MAX),
    fldOffline BIT,
    fldAnimalId NVARCHAR(MAX),
    fldDeleted BIT
);

CREATE TABLE tblCustomer (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldName NVARCHAR(MAX),
    fldAddress NVARCHAR(MAX),
    fldEmail NVARCHAR(MAX),
    fldOffline BIT,
    fldExtra NVARCHAR(MAX),
    fldPhone NVARCHAR(MAX),
    fldDeleted BIT,
    fldArchived INT
);

CREATE TABLE tblPhone (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblCustomerfldId INT
);

CREATE TABLE tblAppointments (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblCustomerfldId INT,
    fldDate DATETIME,
    fldTime TIME,
    fldText NVARCHAR(MAX),
    fldOffline BIT,
    fldRowNumber INT,
    fldCancelled BIT,
    fldDone BIT,
    fldSent BIT
);

CREATE TABLE tblAppointments_AnimalReferences (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblAppointmentsfldId INT,
    tblAnimalfldId INT,
    fldOffline BIT
);

CREATE TABLE tblApotek (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldApotek NVARCHAR(MAX)
);

CREATE TABLE tblBetaling (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldBeloeb DECIMAL(18,2),
    fldRestBeloeb DECIMAL(18,2),
    tblFakturaid INT,
    fldPayment INT,
    fldDate DATETIME,
    fldFirstPayment BIT
);

CREATE TABLE tblAutoComplete (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldText NVARCHAR(MAX),
    fldType INT
);

CREATE TABLE tblFaktura (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblCustomerfldId INT,
    fldFile NVARCHAR(MAX),
    fldDate DATETIME,
    fldPrice DECIMAL(18,2),
    tblPaymentfldId INT,
    fldOffline BIT,
    fldFakturaNr INT,
    fldRestBetaling DECIMAL(18,2),
    fldChecked BIT
);

CREATE TABLE tblFile (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldFilename NVARCHAR(MAX),
    fldSize INT,
    tblVersionid INT
);

CREATE TABLE tblImage (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblAnimalfldId INT,
    fldImage NVARCHAR(MAX),
    fldOffline BIT
);

CREATE TABLE tblJournal (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblAnimalfldId INT,
    fldTekst NVARCHAR(MAX),
    fldDate DATETIME,
    fldOffline BIT
);

CREATE TABLE tblJournalTemplateItem (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldText NVARCHAR(MAX),
    tblTemplateId INT
);

CREATE TABLE tblMassSms (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldPhone NVARCHAR(MAX),
    fldMessage NVARCHAR(MAX),
    fldCustomerId INT,
    fldSent BIT,
    fldDateTime DATETIME
);

CREATE TABLE tblPayment (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldPayment NVARCHAR(MAX),
    fldOffline BIT
);

CREATE TABLE tblSMSBesked (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldtlf NVARCHAR(MAX),
    fldBesked NVARCHAR(MAX),
    fldProcessed BIT,
    fldDate DATETIME
);

CREATE TABLE tblSMSBeskedSent (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldtlf NVARCHAR(MAX),
    fldBesked NVARCHAR(MAX),
    fldDate DATETIME
);

CREATE TABLE tblSettings (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldEmailAdresse NVARCHAR(MAX),
    fldSmtp NVARCHAR(MAX),
    fldSmtpPort NVARCHAR(MAX),
    fldEmailPassword NVARCHAR(MAX),
    fldVersion NVARCHAR(MAX),
    fldArkivLogin NVARCHAR(MAX),
    fldArkivPwd NVARCHAR(MAX),
    fldFakturaTekst NVARCHAR(MAX)
);

CREATE TABLE tblSmsSettings (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldVaccinationText NVARCHAR(MAX),
    fldSmsText NVARCHAR(MAX),
    fldSmsLogin NVARCHAR(MAX),
    fldSmsPassword NVARCHAR(MAX),
    fldAutoSendVaccination BIT,
    fldAutoSendReminders BIT,
    fldSendMassSmsMessages BIT
);

CREATE TABLE tblTemplate (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldTemplateName NVARCHAR(MAX),
    fldTemplateCount INT,
    fldTemplateDate DATETIME,
    fldTemplateType INT
);

CREATE TABLE tblTemplateItem (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldItemName NVARCHAR(MAX),
    fldItemYdelse NVARCHAR(MAX),
    fldItemType NVARCHAR(MAX),
    fldItemAntal NVARCHAR(MAX),
    fldItemPris NVARCHAR(MAX),
    tblTemplateId INT
);

CREATE TABLE tblTemplateRecept (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldRecept NVARCHAR(MAX),
    fldDosis NVARCHAR(MAX),
    fldVarighed NVARCHAR(MAX),
    fldFor NVARCHAR(MAX),
    tblTemplateid INT
);

CREATE TABLE tblUser (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldUserName NVARCHAR(MAX),
    fldPassWord NVARCHAR(MAX),
    fldOffline BIT
);

CREATE TABLE tblVaccination (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    tblCustomerfldId INT,
    fldDate DATETIME,
    fldOffline BIT,
    fldSent BIT
);

CREATE TABLE tblVersion (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldVersion NVARCHAR(MAX),
    fldSize DECIMAL(18,2)
);

CREATE TABLE tblVersionChanges (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldVersionId INT,
    fldVersionChange NVARCHAR(MAX)
);

CREATE TABLE tblCar (
    fldId INT IDENTITY(1,1) PRIMARY KEY,
    fldCarModel NVARCHAR(MAX),
    fldRegistration NVARCHAR(MAX),
    fldStelnr NVARCHAR(MAX),
    fldMotorKode NVARCHAR(MAX),
    tblCustomerid INT,
    fldCarBrand NVARCHAR(MAX),
    fldYear NVARCHAR(MAX)
);
