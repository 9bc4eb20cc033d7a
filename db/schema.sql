-- Tables of the KDS settings page, with the columns that its SQL and its DataRows name.

CREATE TABLE property (
    HeadOrBranch INT NOT NULL DEFAULT 0
);

CREATE TABLE productlevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelCode VARCHAR(20) NOT NULL DEFAULT '',
    ProductLevelName VARCHAR(100) NOT NULL DEFAULT '',
    IsShop INT NOT NULL DEFAULT 1,
    Deleted INT NOT NULL DEFAULT 0
);

CREATE TABLE salemode (
    SaleModeID INT NOT NULL PRIMARY KEY,
    SaleModeName VARCHAR(100) NOT NULL DEFAULT '',
    Deleted INT NOT NULL DEFAULT 0
);

CREATE TABLE printers (
    PrinterID INT NOT NULL PRIMARY KEY,
    PrinterName VARCHAR(100) NOT NULL DEFAULT '',
    Deleted INT NOT NULL DEFAULT 0
);

-- One row per shop and sale mode, written by the page's Save.
CREATE TABLE kds_salemodepropertysetting (
    ProductLevelID INT NOT NULL,
    SaleMode INT NOT NULL,
    KDSHeaderWarningTime DECIMAL(10,2) NOT NULL DEFAULT 0,
    KDSHeaderCriticalTime DECIMAL(10,2) NOT NULL DEFAULT 0,
    DisplayTimeInScreenAfterFinish DECIMAL(10,2) NOT NULL DEFAULT 2,
    IsPrintToPrinter INT NOT NULL DEFAULT 0,
    IsPrintSummaryToPrinter INT NOT NULL DEFAULT 0,
    SummaryPrinterID INT NOT NULL DEFAULT 0,
    InsertDataToKDSTransactionAfterPaid INT NOT NULL DEFAULT 0,
    KDSSummaryType INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductLevelID, SaleMode)
);

-- Page_Load reads the first row of property.
INSERT INTO property (HeadOrBranch) VALUES (1);
