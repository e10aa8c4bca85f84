-- Stand-in: catálogo SunSystemsDataMigration del ERP, el destino de /Migracion: las tablas de la unidad MG2,
-- iguales a las de MG1 en SunSystemsData, con parte de lo migrado antes (una cuenta y el diario 1) y sin
-- códigos de análisis.
IF DB_ID('SunSystemsDataMigration') IS NULL CREATE DATABASE [SunSystemsDataMigration];
GO
USE [SunSystemsDataMigration];
GO
CREATE TABLE MG2_ACNT (
    ACNT_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    DESCR nvarchar(50) NULL,
    ACNT_TYPE nvarchar(1) NULL
);
INSERT INTO MG2_ACNT (ACNT_CODE, DESCR, ACNT_TYPE) VALUES
    ('1105', 'Caja general', 'B');
CREATE TABLE MG2_ANL_CODE (
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    NAME nvarchar(50) NULL,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);
CREATE TABLE MG2_A_SALFLDG (
    ACCNT_CODE nvarchar(15) NOT NULL,
    PERIOD int NOT NULL,
    TRANS_DATETIME datetime NOT NULL,
    JRNAL_NO int NOT NULL,
    JRNAL_LINE int NOT NULL,
    AMOUNT decimal(18,3) NOT NULL,
    D_C nvarchar(1) NOT NULL,
    DESCRIPTN nvarchar(50) NULL,
    TREFERENCE nvarchar(30) NULL,
    PRIMARY KEY (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE)
);
INSERT INTO MG2_A_SALFLDG (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, DESCRIPTN, TREFERENCE) VALUES
    ('1105', 2026001, '2026-01-15 00:00:00', 1, 1, 500000, 'D', 'Venta de contado', 'FV-1001'),
    ('4135', 2026001, '2026-01-15 00:00:00', 1, 2, 500000, 'C', 'Venta de contado', 'FV-1001');
GO
