-- Stand-in: catálogo SunSystemsData del ERP, área NIIF: el libro A (mayor de movimientos) de la unidad origen
-- CL1 (COLGAP) y de la unidad destino NI1 (NIIF), y la definición de cada libro con sus períodos
-- (<UNIDAD>_LDG_DEFN, que lee ColgapNiif/GetPeriodoActivo). CL1 tiene diarios en dos períodos; NI1 ya
-- tiene transferido el diario 201 del período 2024002.
IF DB_ID('SunSystemsData') IS NULL CREATE DATABASE [SunSystemsData];
GO
USE [SunSystemsData];
GO
CREATE TABLE CL1_LDG_DEFN (
    CURRENT_PERD int NOT NULL,
    OPEN_PERD_FROM int NOT NULL,
    OPEN_PERD_TO int NOT NULL
);
INSERT INTO CL1_LDG_DEFN (CURRENT_PERD, OPEN_PERD_FROM, OPEN_PERD_TO) VALUES (2024002, 2024001, 2024003);
GO
CREATE TABLE NI1_LDG_DEFN (
    CURRENT_PERD int NOT NULL,
    OPEN_PERD_FROM int NOT NULL,
    OPEN_PERD_TO int NOT NULL
);
INSERT INTO NI1_LDG_DEFN (CURRENT_PERD, OPEN_PERD_FROM, OPEN_PERD_TO) VALUES (2024001, 2024001, 2024002);
GO
-- Líneas de diario: AMOUNT va sin signo y D_C dice si es débito o crédito. ANAL_T0 centro de costo,
-- ANAL_T5 tercero.
CREATE TABLE CL1_A_SALFLDG (
    ACCNT_CODE nvarchar(15) NOT NULL,
    PERIOD int NOT NULL,
    TRANS_DATETIME datetime NOT NULL,
    JRNAL_NO int NOT NULL,
    JRNAL_LINE int NOT NULL,
    AMOUNT decimal(18,3) NOT NULL,
    D_C nvarchar(1) NOT NULL,
    JRNAL_TYPE nvarchar(5) NULL,
    TREFERENCE nvarchar(30) NULL,
    DESCRIPTN nvarchar(50) NULL,
    LINK_REF_1 nvarchar(30) NULL,
    LINK_REF_2 nvarchar(30) NULL,
    ANAL_T0 nvarchar(15) NULL,
    ANAL_T1 nvarchar(15) NULL,
    ANAL_T2 nvarchar(15) NULL,
    ANAL_T3 nvarchar(15) NULL,
    ANAL_T4 nvarchar(15) NULL,
    ANAL_T5 nvarchar(15) NULL,
    ANAL_T6 nvarchar(15) NULL,
    ANAL_T7 nvarchar(15) NULL,
    ANAL_T8 nvarchar(15) NULL,
    ANAL_T9 nvarchar(15) NULL,
    PRIMARY KEY (JRNAL_NO, JRNAL_LINE)
);
INSERT INTO CL1_A_SALFLDG (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, JRNAL_TYPE, TREFERENCE, DESCRIPTN, LINK_REF_1, LINK_REF_2, ANAL_T0, ANAL_T5) VALUES
    ('130505', 2024001, '2024-01-15 00:00:00', 101, 1, 1190000, 'D', 'FV', 'FV-1001', 'Venta factura 1001', 'FV-1001', NULL, 'VEN', '800200300'),
    ('413505', 2024001, '2024-01-15 00:00:00', 101, 2, 1000000, 'C', 'FV', 'FV-1001', 'Venta factura 1001', 'FV-1001', NULL, 'VEN', '800200300'),
    ('240801', 2024001, '2024-01-15 00:00:00', 101, 3, 190000, 'C', 'FV', 'FV-1001', 'IVA factura 1001', 'FV-1001', NULL, 'VEN', '800200300'),
    ('510506', 2024001, '2024-01-31 00:00:00', 102, 1, 2500000, 'D', 'NOM', 'NOM-2024-01', 'Nómina enero', NULL, NULL, 'ADM', '900100004'),
    ('111005', 2024001, '2024-01-31 00:00:00', 102, 2, 2500000, 'C', 'NOM', 'NOM-2024-01', 'Pago nómina enero', NULL, NULL, 'ADM', '900100004'),
    ('111005', 2024001, '2024-01-31 00:00:00', 103, 1, 1190000, 'D', 'RC', 'RC-501', 'Recaudo factura 1001', 'FV-1001', 'RC-501', 'VEN', '800200300'),
    ('130505', 2024001, '2024-01-31 00:00:00', 103, 2, 1190000, 'C', 'RC', 'RC-501', 'Recaudo factura 1001', 'FV-1001', 'RC-501', 'VEN', '800200300'),
    ('519530', 2024002, '2024-02-10 00:00:00', 201, 1, 300000, 'D', 'CE', 'CE-77', 'Útiles de oficina', 'CE-77', NULL, 'ADM', '830300400'),
    ('111005', 2024002, '2024-02-10 00:00:00', 201, 2, 300000, 'C', 'CE', 'CE-77', 'Pago útiles de oficina', 'CE-77', NULL, 'ADM', '830300400'),
    ('130505', 2024002, '2024-02-20 00:00:00', 202, 1, 595000, 'D', 'FV', 'FV-1002', 'Venta factura 1002', 'FV-1002', NULL, 'VEN', '800200300'),
    ('413505', 2024002, '2024-02-20 00:00:00', 202, 2, 500000, 'C', 'FV', 'FV-1002', 'Venta factura 1002', 'FV-1002', NULL, 'VEN', '800200300'),
    ('240801', 2024002, '2024-02-20 00:00:00', 202, 3, 95000, 'C', 'FV', 'FV-1002', 'IVA factura 1002', 'FV-1002', NULL, 'VEN', NULL);
GO
CREATE TABLE NI1_A_SALFLDG (
    ACCNT_CODE nvarchar(15) NOT NULL,
    PERIOD int NOT NULL,
    TRANS_DATETIME datetime NOT NULL,
    JRNAL_NO int NOT NULL,
    JRNAL_LINE int NOT NULL,
    AMOUNT decimal(18,3) NOT NULL,
    D_C nvarchar(1) NOT NULL,
    JRNAL_TYPE nvarchar(5) NULL,
    TREFERENCE nvarchar(30) NULL,
    DESCRIPTN nvarchar(50) NULL,
    LINK_REF_1 nvarchar(30) NULL,
    LINK_REF_2 nvarchar(30) NULL,
    ANAL_T0 nvarchar(15) NULL,
    ANAL_T1 nvarchar(15) NULL,
    ANAL_T2 nvarchar(15) NULL,
    ANAL_T3 nvarchar(15) NULL,
    ANAL_T4 nvarchar(15) NULL,
    ANAL_T5 nvarchar(15) NULL,
    ANAL_T6 nvarchar(15) NULL,
    ANAL_T7 nvarchar(15) NULL,
    ANAL_T8 nvarchar(15) NULL,
    ANAL_T9 nvarchar(15) NULL,
    PRIMARY KEY (JRNAL_NO, JRNAL_LINE)
);
INSERT INTO NI1_A_SALFLDG (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, JRNAL_TYPE, TREFERENCE, DESCRIPTN, LINK_REF_1, LINK_REF_2, ANAL_T0, ANAL_T5) VALUES
    ('519530', 2024002, '2024-02-10 00:00:00', 201, 1, 300000, 'D', 'CE', 'CE-77', 'Útiles de oficina', 'CE-77', NULL, 'ADM', '830300400'),
    ('111005', 2024002, '2024-02-10 00:00:00', 201, 2, 300000, 'C', 'CE', 'CE-77', 'Pago útiles de oficina', 'CE-77', NULL, 'ADM', '830300400');
GO
