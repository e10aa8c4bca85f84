-- Stand-in: catálogo SunSystemsData del ERP, tablas de las unidades CO1 y CO2 (dispersión de fondos, Elrinix):
-- libro mayor con los pagos abiertos (<UNIDAD>_A_SALFLDG), cuentas de terceros (<UNIDAD>_ACNT), sus direcciones
-- con los datos bancarios (<UNIDAD>_ADDR), bancos (<UNIDAD>_BANK), cuentas bancarias de la unidad
-- (<UNIDAD>_BANK_ACCNT) y códigos de análisis (<UNIDAD>_ANL_CODE; la dimensión 5 son los marcadores de pago).
-- En el mayor, la columna ANAL_Tn es la dimensión de análisis n; D_C 'C' = crédito; ALLOCATION 'A' = ya pagado.
-- OTHER_AMT es el importe en la divisa CONV_CODE.
USE [SunSystemsData];
GO
CREATE TABLE CO1_A_SALFLDG (
    JRNL_NO int NOT NULL,
    JRNL_LINE int NOT NULL,
    ACCNT_CODE nvarchar(15) NOT NULL,
    TRANS_DATE date NOT NULL,
    D_C nvarchar(1) NOT NULL,
    ALLOCATION nvarchar(1) NOT NULL,
    TREFERENCE nvarchar(30) NULL,
    DESCRIPTN nvarchar(50) NULL,
    CONV_CODE nvarchar(5) NOT NULL,
    OTHER_AMT decimal(18,2) NOT NULL,
    ANAL_T0 nvarchar(15) NULL, ANAL_T1 nvarchar(15) NULL, ANAL_T2 nvarchar(15) NULL, ANAL_T3 nvarchar(15) NULL, ANAL_T4 nvarchar(15) NULL,
    ANAL_T5 nvarchar(15) NULL, ANAL_T6 nvarchar(15) NULL, ANAL_T7 nvarchar(15) NULL, ANAL_T8 nvarchar(15) NULL, ANAL_T9 nvarchar(15) NULL,
    PRIMARY KEY (JRNL_NO, JRNL_LINE)
);
CREATE TABLE CO1_ACNT (
    ACNT_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    DESCR nvarchar(100) NOT NULL,
    ADDR_CODE nvarchar(15) NULL
);
CREATE TABLE CO1_ADDR (
    ADDR_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    NIT nvarchar(20) NULL,
    NAME nvarchar(100) NULL,
    BANK_CODE nvarchar(10) NULL,
    BANK_ACCNT_NO nvarchar(30) NULL,
    BANK_ACCNT_TYPE nvarchar(1) NULL
);
CREATE TABLE CO1_BANK (
    BANK_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    NAME nvarchar(100) NOT NULL,
    ACH_CODE nvarchar(5) NOT NULL
);
CREATE TABLE CO1_BANK_ACCNT (
    BANK_DETAIL_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    BANK_CODE nvarchar(10) NOT NULL,
    SUB_CODE nvarchar(10) NULL,
    NIT nvarchar(20) NOT NULL,
    ACCNT_NO nvarchar(30) NOT NULL,
    ACCNT_TYPE nvarchar(1) NOT NULL,
    ACCNT_NAME nvarchar(100) NOT NULL,
    BRANCH nvarchar(50) NULL,
    STATUS nvarchar(1) NOT NULL
);
CREATE TABLE CO1_ANL_CODE (
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    NAME nvarchar(50) NOT NULL,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);
CREATE TABLE CO2_A_SALFLDG (
    JRNL_NO int NOT NULL,
    JRNL_LINE int NOT NULL,
    ACCNT_CODE nvarchar(15) NOT NULL,
    TRANS_DATE date NOT NULL,
    D_C nvarchar(1) NOT NULL,
    ALLOCATION nvarchar(1) NOT NULL,
    TREFERENCE nvarchar(30) NULL,
    DESCRIPTN nvarchar(50) NULL,
    CONV_CODE nvarchar(5) NOT NULL,
    OTHER_AMT decimal(18,2) NOT NULL,
    ANAL_T0 nvarchar(15) NULL, ANAL_T1 nvarchar(15) NULL, ANAL_T2 nvarchar(15) NULL, ANAL_T3 nvarchar(15) NULL, ANAL_T4 nvarchar(15) NULL,
    ANAL_T5 nvarchar(15) NULL, ANAL_T6 nvarchar(15) NULL, ANAL_T7 nvarchar(15) NULL, ANAL_T8 nvarchar(15) NULL, ANAL_T9 nvarchar(15) NULL,
    PRIMARY KEY (JRNL_NO, JRNL_LINE)
);
CREATE TABLE CO2_ACNT (
    ACNT_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    DESCR nvarchar(100) NOT NULL,
    ADDR_CODE nvarchar(15) NULL
);
CREATE TABLE CO2_ADDR (
    ADDR_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    NIT nvarchar(20) NULL,
    NAME nvarchar(100) NULL,
    BANK_CODE nvarchar(10) NULL,
    BANK_ACCNT_NO nvarchar(30) NULL,
    BANK_ACCNT_TYPE nvarchar(1) NULL
);
CREATE TABLE CO2_BANK (
    BANK_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    NAME nvarchar(100) NOT NULL,
    ACH_CODE nvarchar(5) NOT NULL
);
CREATE TABLE CO2_BANK_ACCNT (
    BANK_DETAIL_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    BANK_CODE nvarchar(10) NOT NULL,
    SUB_CODE nvarchar(10) NULL,
    NIT nvarchar(20) NOT NULL,
    ACCNT_NO nvarchar(30) NOT NULL,
    ACCNT_TYPE nvarchar(1) NOT NULL,
    ACCNT_NAME nvarchar(100) NOT NULL,
    BRANCH nvarchar(50) NULL,
    STATUS nvarchar(1) NOT NULL
);
CREATE TABLE CO2_ANL_CODE (
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    NAME nvarchar(50) NOT NULL,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);

-- CO1: Banco Andino (cuenta activa BA01) y Banco del Valle (cuenta suspendida).
INSERT INTO CO1_BANK (BANK_CODE, NAME, ACH_CODE) VALUES
    ('BANDINO', 'Banco Andino', '1001'),
    ('BVALLE', 'Banco del Valle', '1002'),
    ('BCARIBE', 'Banco Caribe', '1003');
INSERT INTO CO1_BANK_ACCNT (BANK_DETAIL_CODE, BANK_CODE, SUB_CODE, NIT, ACCNT_NO, ACCNT_TYPE, ACCNT_NAME, BRANCH, STATUS) VALUES
    ('BA01', 'BANDINO', 'PAB', '900100002', '1234567890', 'C', 'Banco Andino Corriente Pagos', 'Bogotá Centro', 'A'),
    ('BV01', 'BVALLE', 'PVA', '900100002', '9988776655', 'A', 'Banco del Valle Ahorros', 'Bogotá Norte', 'S');
INSERT INTO CO1_ANL_CODE (ANL_CAT_ID, ANL_CODE, NAME) VALUES
    ('0', 'CC100', 'Centro de costo Administración'),
    ('5', 'PP01', 'Pago proveedores quincena 1'),
    ('5', 'PP02', 'Pago proveedores quincena 2');
INSERT INTO CO1_ADDR (ADDR_CODE, NIT, NAME, BANK_CODE, BANK_ACCNT_NO, BANK_ACCNT_TYPE) VALUES
    ('A800200001', '800200001', 'Suministros Industriales El Roble S.A.S.', 'BANDINO', '20001234567', 'A'),
    ('A800200002', '800200002', 'Transportes La Sabana Ltda', 'BVALLE', '30009876543', 'C'),
    ('A79555123', '79555123', 'Carlos Rojas', 'BCARIBE', '40005551234', 'A');
INSERT INTO CO1_ACNT (ACNT_CODE, DESCR, ADDR_CODE) VALUES
    ('P800200001', 'Proveedor El Roble', 'A800200001'),
    ('P800200002', 'Proveedor La Sabana', 'A800200002'),
    ('H79555123', 'Honorarios Carlos Rojas', 'A79555123');
INSERT INTO CO1_A_SALFLDG (JRNL_NO, JRNL_LINE, ACCNT_CODE, TRANS_DATE, D_C, ALLOCATION, TREFERENCE, DESCRIPTN, CONV_CODE, OTHER_AMT, ANAL_T0, ANAL_T5) VALUES
    (1001, 1, 'P800200001', '2026-03-02', 'C', ' ', 'FV-1001', 'Compra de insumos', 'COP', 1500000.00, 'CC100', 'PP01'),
    (1001, 2, 'P800200001', '2026-03-02', 'C', ' ', 'FV-1002', 'Compra de empaques', 'COP', 250000.50, 'CC100', 'PP01'),
    (1002, 1, 'P800200002', '2026-03-03', 'C', ' ', 'FT-77', 'Fletes marzo', 'COP', 980000.00, 'CC100', 'PP01'),
    (1003, 1, 'P800200001', '2026-03-04', 'C', ' ', 'FV-1003', 'Importación repuestos', 'USD', 1200.75, 'CC100', 'PP02'),
    (1004, 1, 'H79555123', '2026-03-05', 'C', ' ', 'CC-15', 'Honorarios marzo', 'COP', 3200000.00, 'CC100', 'PP02'),
    (1005, 1, 'P800200002', '2026-02-10', 'C', 'A', 'FT-70', 'Fletes febrero (pagado)', 'COP', 700000.00, 'CC100', 'PP01'),
    (1006, 1, 'P800200001', '2026-03-06', 'C', ' ', 'FV-1004', 'Compra sin marcar', 'COP', 90000.00, 'CC100', NULL);

-- CO2: Banco Caribe (cuenta BC01); Aseo Total Caribe no tiene datos bancarios.
INSERT INTO CO2_BANK (BANK_CODE, NAME, ACH_CODE) VALUES
    ('BCARIBE', 'Banco Caribe', '1003'),
    ('BANDINO', 'Banco Andino', '1001');
INSERT INTO CO2_BANK_ACCNT (BANK_DETAIL_CODE, BANK_CODE, SUB_CODE, NIT, ACCNT_NO, ACCNT_TYPE, ACCNT_NAME, BRANCH, STATUS) VALUES
    ('BC01', 'BCARIBE', 'PCA', '900100003', '5550001112', 'C', 'Banco Caribe Corriente', 'Barranquilla Centro', 'A');
INSERT INTO CO2_ANL_CODE (ANL_CAT_ID, ANL_CODE, NAME) VALUES
    ('5', 'PC01', 'Pagos Caribe semana 1');
INSERT INTO CO2_ADDR (ADDR_CODE, NIT, NAME, BANK_CODE, BANK_ACCNT_NO, BANK_ACCNT_TYPE) VALUES
    ('A800300001', '800300001', 'Mantenimientos del Norte S.A.S.', 'BANDINO', '20007654321', 'C'),
    ('A800300002', '800300002', 'Aseo Total Caribe S.A.S.', NULL, NULL, NULL);
INSERT INTO CO2_ACNT (ACNT_CODE, DESCR, ADDR_CODE) VALUES
    ('P800300001', 'Proveedor Mantenimientos del Norte', 'A800300001'),
    ('P800300002', 'Proveedor Aseo Total', 'A800300002');
INSERT INTO CO2_A_SALFLDG (JRNL_NO, JRNL_LINE, ACCNT_CODE, TRANS_DATE, D_C, ALLOCATION, TREFERENCE, DESCRIPTN, CONV_CODE, OTHER_AMT, ANAL_T5) VALUES
    (2001, 1, 'P800300001', '2026-03-02', 'C', ' ', 'MN-501', 'Mantenimiento aires', 'COP', 4100000.00, 'PC01'),
    (2002, 1, 'P800300002', '2026-03-03', 'C', ' ', 'AT-88', 'Aseo oficinas', 'COP', 760000.00, 'PC01'),
    (2003, 1, 'P800300001', '2026-03-04', 'C', ' ', 'MN-502', 'Repuestos importados', 'USD', 500.00, 'PC01');
GO
