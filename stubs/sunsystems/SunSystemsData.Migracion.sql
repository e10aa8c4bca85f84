-- Stand-in: tablas de la unidad MG1 en el catálogo SunSystemsData del ERP, el origen de /Migracion: los
-- maestros (cuentas y códigos de análisis), los movimientos (el libro mayor A_SALFLDG, tres diarios) y una
-- tabla que la lista de Migracion.Data no tiene.
USE [SunSystemsData];
GO
CREATE TABLE MG1_ACNT (
    ACNT_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    DESCR nvarchar(50) NULL,
    ACNT_TYPE nvarchar(1) NULL
);
INSERT INTO MG1_ACNT (ACNT_CODE, DESCR, ACNT_TYPE) VALUES
    ('1105', 'Caja general', 'B'),
    ('1110', 'Bancos', 'B'),
    ('4135', 'Ingresos por ventas', 'P');
CREATE TABLE MG1_ANL_CODE (
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    NAME nvarchar(50) NULL,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);
INSERT INTO MG1_ANL_CODE (ANL_CAT_ID, ANL_CODE, NAME) VALUES
    ('01', 'ADM', 'Administración'),
    ('01', 'VEN', 'Ventas'),
    ('01', 'PRD', 'Producción');
CREATE TABLE MG1_A_SALFLDG (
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
INSERT INTO MG1_A_SALFLDG (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, DESCRIPTN, TREFERENCE) VALUES
    ('1105', 2026001, '2026-01-15 00:00:00', 1, 1, 500000, 'D', 'Venta de contado', 'FV-1001'),
    ('4135', 2026001, '2026-01-15 00:00:00', 1, 2, 500000, 'C', 'Venta de contado', 'FV-1001'),
    ('1110', 2026001, '2026-01-20 00:00:00', 2, 1, 1200000, 'D', 'Venta con transferencia', 'FV-1002'),
    ('4135', 2026001, '2026-01-20 00:00:00', 2, 2, 1200000, 'C', 'Venta con transferencia', 'FV-1002'),
    ('1110', 2026002, '2026-02-03 00:00:00', 3, 1, 300000, 'D', 'Consignación de caja', 'CG-0001'),
    ('1105', 2026002, '2026-02-03 00:00:00', 3, 2, 300000, 'C', 'Consignación de caja', 'CG-0001');
CREATE TABLE MG1_RPT_FMT (
    FMT_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    DESCR nvarchar(50) NULL
);
INSERT INTO MG1_RPT_FMT (FMT_CODE, DESCR) VALUES
    ('BAL', 'Balance de prueba');
GO
