-- The tables that CaltaRa reads and writes in the ERP database, in types that SQL Server and
-- MariaDB both take. On an ERP database v_Cynefen_Customers_DeliveryLocations is a view over the
-- ERP's delivery addresses; here it is a plain table.
CREATE TABLE u_CyneFen_Log (
    LogStamp nvarchar(25),
    LogType int,
    LogMessage nvarchar(4000),
    LogDetail nvarchar(4000),
    LogTerminal int
);

CREATE TABLE v_Cynefen_Customers_DeliveryLocations (
    DeliveryCode nvarchar(50),
    ClientCode nvarchar(50),
    Name nvarchar(100),
    Address1 nvarchar(100),
    Address2 nvarchar(100),
    City nvarchar(50),
    PostalCode nvarchar(20),
    PostalCodeAddress nvarchar(50),
    AreaCode nvarchar(20),
    Country nvarchar(10),
    CountryName nvarchar(50)
);

CREATE TABLE u_Cynefen_DossierLin (
    StampLin nvarchar(50),
    StampDocGer nvarchar(50),
    Status char(1),
    Integrada char(1),
    UserIntegracao nvarchar(50),
    DataIntegracao nvarchar(8),
    HoraIntegracao nvarchar(6),
    KeyDocGerado nvarchar(50)
);

CREATE TABLE u_Cynefen_StockLines (
    StampLin nvarchar(50),
    Syncr char(1),
    Status char(1),
    SyncrDate datetime,
    SyncrUser nvarchar(50)
);
