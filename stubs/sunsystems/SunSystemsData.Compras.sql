-- Stand-in: catálogo SunSystemsData del ERP, área de compras (unidad FA1): las tablas que lee
-- ProveedorController (requisiciones RQ-, cotizaciones CO-, contratos CT-, sus líneas, valores y análisis,
-- los proveedores y los contratos abiertos), con unas filas de ejemplo.
-- Una requisición lleva en MISC_REF_1 de cada línea la cotización que generó; una cotización lleva la
-- requisición en MISC_DESCR_2, su propia referencia en MISC_REF_1 y su contrato en MISC_REF_2; un contrato
-- lleva la cotización en MISC_REF_1 y su propia referencia en MISC_REF_2. Como en el ERP, lo vacío es ''.
-- PREQ_LINE_NUM (en el modelo LineaPO como fecha) no se incluye.
IF DB_ID('SunSystemsData') IS NULL CREATE DATABASE [SunSystemsData];
GO
USE [SunSystemsData];
GO
CREATE TABLE FA1_SUPP (
    SUPP_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    NAME nvarchar(50) NOT NULL,
    LOOKUP nvarchar(10) NOT NULL DEFAULT '',
    STATUS int NOT NULL DEFAULT 0,
    ACNT_CODE nvarchar(15) NOT NULL DEFAULT ''
);
INSERT INTO FA1_SUPP (SUPP_CODE, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, NAME, LOOKUP, ACNT_CODE) VALUES
    ('800100200', 'ADM', '2025-11-03 10:12:45', 'Papelería El Cid S.A.S.', 'ELCID', '22050501'),
    ('830045678', 'ADM', '2025-11-18 15:40:02', 'Tecnología Andina Ltda.', 'TECAND', '22050501'),
    ('900456789', 'ADM', '2026-01-12 08:05:31', 'Servicios Integrales del Norte S.A.S.', 'SINORTE', '22050502'),
    ('901234567', 'ADM', '2026-01-20 11:27:19', 'Muebles y Oficinas S.A.', 'MUEBOF', '22050501');
GO
CREATE TABLE FA1_PO (
    PO_TXN_REF nvarchar(15) NOT NULL PRIMARY KEY,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    SECOND_REF nvarchar(15) NOT NULL DEFAULT '',
    PURCH_DEFN_CODE nvarchar(5) NOT NULL,
    SUPP_CODE_ORDER_ADDR nvarchar(15) NOT NULL,
    SUPP_ADDR_CODE nvarchar(15) NOT NULL DEFAULT '',
    INV_TO_ADDR_CODE nvarchar(15) NOT NULL DEFAULT '',
    ORDER_BY_ADDR_CODE nvarchar(15) NOT NULL DEFAULT '',
    ENTRY_DATETIME datetime NOT NULL,
    STATUS int NOT NULL DEFAULT 0,
    CMMNT nvarchar(255) NOT NULL DEFAULT '',
    MISC_DESCR_1 nvarchar(50) NOT NULL DEFAULT '',
    MISC_DESCR_2 nvarchar(50) NOT NULL DEFAULT '',
    MISC_REF_1 nvarchar(15) NOT NULL DEFAULT '',
    MISC_REF_2 nvarchar(15) NOT NULL DEFAULT '',
    MISC_INPUT_1 nvarchar(15) NOT NULL DEFAULT '',
    MISC_INPUT_2 nvarchar(15) NOT NULL DEFAULT '',
    COMPLETE_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    SUPP_CODE nvarchar(15) NOT NULL DEFAULT '',
    MISC_1_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    MISC_2_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    TXN_REF_NUM float NOT NULL DEFAULT 0,
    PO_PRINT_CNT int NOT NULL DEFAULT 0,
    CONTACT_CODE nvarchar(15) NOT NULL DEFAULT ''
);
INSERT INTO FA1_PO (PO_TXN_REF, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, PURCH_DEFN_CODE, SUPP_CODE_ORDER_ADDR, SUPP_CODE, ENTRY_DATETIME, STATUS, MISC_DESCR_1, MISC_DESCR_2, MISC_REF_1, MISC_REF_2, TXN_REF_NUM) VALUES
    ('RQ-000101', 'LMR', '2026-02-02 08:45:12', 'REQ', '800100200', '800100200', '2026-02-02 08:31:40', 1, 'Papelería sede principal', '', '', '', 101),
    ('RQ-000102', 'LMR', '2026-02-10 14:20:05', 'REQ', '830045678', '830045678', '2026-02-10 14:02:18', 1, 'Portátiles área financiera', '', '', '', 102),
    ('RQ-000103', 'JCA', '2026-03-03 10:05:41', 'REQ', '901234567', '901234567', '2026-03-03 09:58:07', 0, 'Sillas sala de reuniones', '', '', '', 103),
    ('CO-000201', 'LMR', '2026-02-05 09:30:00', 'COT', '800100200', '800100200', '2026-02-04 16:10:22', 1, 'Papelería sede principal', 'RQ-000101', 'CO-000201', 'CT-000301', 201),
    ('CO-000202', 'LMR', '2026-02-05 11:12:33', 'COT', '900456789', '900456789', '2026-02-04 16:25:51', 0, 'Papelería sede principal', 'RQ-000101', 'CO-000202', '', 202),
    ('CO-000203', 'JCA', '2026-02-16 16:40:27', 'COT', '830045678', '830045678', '2026-02-16 15:55:09', 1, 'Portátiles área financiera', 'RQ-000102', 'CO-000203', 'CT-000302', 203),
    ('CT-000301', 'DGV', '2026-02-12 15:02:10', 'CNT', '800100200', '800100200', '2026-02-12 14:48:36', 0, 'Papelería sede principal', 'RQ-000101', 'CO-000201', 'CT-000301', 301),
    ('CT-000302', 'DGV', '2026-02-24 09:18:44', 'CNT', '830045678', '830045678', '2026-02-24 09:01:15', 0, 'Portátiles área financiera', 'RQ-000102', 'CO-000203', 'CT-000302', 302);
GO
CREATE TABLE FA1_POL (
    PO_TXN_REF nvarchar(15) NOT NULL,
    POL_NUM int NOT NULL,
    POL_REV_NUM int NOT NULL DEFAULT 0,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    DELV_ADDR_CODE nvarchar(15) NOT NULL DEFAULT '',
    USER_LINE_NUM int NOT NULL DEFAULT 0,
    ITEM_CODE nvarchar(15) NOT NULL,
    ORIG_ITEM nvarchar(15) NOT NULL DEFAULT '',
    DESCR nvarchar(50) NOT NULL,
    SUPP_ITEM_CODE nvarchar(25) NOT NULL DEFAULT '',
    DEMAND_QTY float NOT NULL,
    ORIG_DEMAND_QTY float NOT NULL DEFAULT 0,
    UNIT_OF_PURCH nvarchar(5) NOT NULL,
    ACK_REF nvarchar(15) NOT NULL DEFAULT '',
    ACK_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    ENTRY_DATETIME datetime NOT NULL,
    TXN_PERD int NOT NULL DEFAULT 0,
    ORDER_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    SUPP_DUE_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    SUPP_LAT_DUE_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    OWN_DUE_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    OWN_LAT_DUE_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    PYMT_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    AUDIT_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    ACNT_CODE nvarchar(15) NOT NULL DEFAULT '',
    STATUS int NOT NULL DEFAULT 0,
    ASSET_CODE nvarchar(15) NOT NULL DEFAULT '',
    PYMT_TERMS_GRP_CODE nvarchar(5) NOT NULL DEFAULT '',
    DISC_1_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    DISC_PCENT_1 float NOT NULL DEFAULT 0,
    DISC_2_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    DISC_PCENT_2 float NOT NULL DEFAULT 0,
    LATE_PYMT_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    LATE_PYMT_PCENT float NOT NULL DEFAULT 0,
    INTEREST_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    INTEREST_PCENT float NOT NULL DEFAULT 0,
    PROMO_PB int NOT NULL DEFAULT 0,
    BLNKT_CNTRCT_ID int NOT NULL DEFAULT 0,
    SRCE_OPR_CODE nvarchar(5) NOT NULL DEFAULT '',
    BUYER_ROLE_CODE int NOT NULL DEFAULT 0,
    BUYER_EMP_CODE nvarchar(15) NOT NULL DEFAULT '',
    ORDER_CONFIRM_OPR_CODE nvarchar(5) NOT NULL DEFAULT '',
    CURR_CODE nvarchar(5) NOT NULL,
    SUPP_CARRIER nvarchar(15) NOT NULL DEFAULT '',
    STATUS_GRN int NOT NULL DEFAULT 0,
    STATUS_INV int NOT NULL DEFAULT 0,
    CONFIRM_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    CONFIRM_PERD int NOT NULL DEFAULT 0,
    NEG_POS_IND int NOT NULL DEFAULT 0,
    POL_IN_PROGRESS int NOT NULL DEFAULT 0,
    APRVL_STATUS int NOT NULL DEFAULT 0,
    BATCH_REF nvarchar(15) NOT NULL DEFAULT '',
    ENTRY_PERD int NOT NULL DEFAULT 0,
    PSET_CODE nvarchar(5) NOT NULL DEFAULT '',
    RPTG_UOM nvarchar(5) NOT NULL DEFAULT '',
    LOCN_ID nvarchar(15) NOT NULL DEFAULT '',
    EXPY_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRN_UPD_INV int NOT NULL DEFAULT 0,
    RTRN_LOCN_ID nvarchar(15) NOT NULL DEFAULT '',
    REASON_CODE nvarchar(5) NOT NULL DEFAULT '',
    PRN_ITEM_CODE nvarchar(15) NOT NULL DEFAULT '',
    PRN_SERIAL_NUM nvarchar(25) NOT NULL DEFAULT '',
    PREQ_TXN_REF nvarchar(15) NOT NULL DEFAULT '',
    PREQ_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    PREQ_EMP_CODE nvarchar(15) NOT NULL DEFAULT '',
    PREQ_DETAILS nvarchar(255) NOT NULL DEFAULT '',
    RCVN_REQD int NOT NULL DEFAULT 0,
    PURCH_APRVL_SEQ int NOT NULL DEFAULT 0,
    MISC_DESCR_1 nvarchar(50) NOT NULL DEFAULT '',
    MISC_DESCR_2 nvarchar(50) NOT NULL DEFAULT '',
    MISC_REF_1 nvarchar(15) NOT NULL DEFAULT '',
    MISC_REF_2 nvarchar(15) NOT NULL DEFAULT '',
    MISC_INPUT_1 nvarchar(15) NOT NULL DEFAULT '',
    MISC_INPUT_2 nvarchar(15) NOT NULL DEFAULT '',
    MISC_1_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    MISC_2_DATETIME datetime NOT NULL DEFAULT '1900-01-01 00:00:00',
    BDGT_STATUS int NOT NULL DEFAULT 0,
    OS_TXN_QTY float NOT NULL DEFAULT 0,
    PRIMARY KEY (PO_TXN_REF, POL_NUM, POL_REV_NUM)
);
-- STATUS de la línea: 0 abierta, 2 retenida, otro valor cerrada.
INSERT INTO FA1_POL (PO_TXN_REF, POL_NUM, USER_LINE_NUM, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, ITEM_CODE, DESCR, DEMAND_QTY, ORIG_DEMAND_QTY, UNIT_OF_PURCH, ENTRY_DATETIME, TXN_PERD, ACNT_CODE, STATUS, BLNKT_CNTRCT_ID, BUYER_EMP_CODE, CURR_CODE, PREQ_TXN_REF, PREQ_EMP_CODE, MISC_REF_1, OS_TXN_QTY) VALUES
    ('RQ-000101', 1, 1, 'LMR', '2026-02-02 08:45:12', 'PAP-001', 'Resma papel carta 75 g', 120, 120, 'RES', '2026-02-02 08:31:40', 2026002, '51551001', 0, 0, 'LMR', 'COP', '', 'LMR', 'CO-000201', 120),
    ('RQ-000101', 2, 2, 'LMR', '2026-02-02 08:45:12', 'PAP-017', 'Caja de esferos negros x 12', 30, 30, 'CJA', '2026-02-02 08:31:40', 2026002, '51551001', 0, 0, 'LMR', 'COP', '', 'LMR', 'CO-000202', 30),
    ('RQ-000102', 1, 1, 'LMR', '2026-02-10 14:20:05', 'TEC-014', 'Portátil 14 pulgadas 16 GB', 10, 10, 'UND', '2026-02-10 14:02:18', 2026002, '15280501', 0, 0, 'LMR', 'COP', '', 'LMR', 'CO-000203', 10),
    ('RQ-000103', 1, 1, 'JCA', '2026-03-03 10:05:41', 'MOB-003', 'Silla ergonómica con brazos', 15, 15, 'UND', '2026-03-03 09:58:07', 2026003, '15240501', 2, 0, 'JCA', 'COP', '', 'JCA', '', 15),
    ('CO-000201', 1, 1, 'LMR', '2026-02-05 09:30:00', 'PAP-001', 'Resma papel carta 75 g', 120, 120, 'RES', '2026-02-04 16:10:22', 2026002, '51551001', 1, 1, 'LMR', 'COP', 'RQ-000101', 'LMR', 'CO-000201', 0),
    ('CO-000201', 2, 2, 'LMR', '2026-02-05 09:30:00', 'PAP-017', 'Caja de esferos negros x 12', 30, 30, 'CJA', '2026-02-04 16:10:22', 2026002, '51551001', 1, 0, 'LMR', 'COP', 'RQ-000101', 'LMR', 'CO-000201', 0),
    ('CO-000202', 1, 1, 'LMR', '2026-02-05 11:12:33', 'PAP-001', 'Resma papel carta 75 g', 120, 120, 'RES', '2026-02-04 16:25:51', 2026002, '51551001', 0, 0, 'LMR', 'COP', 'RQ-000101', 'LMR', 'CO-000202', 120),
    ('CO-000202', 2, 2, 'LMR', '2026-02-05 11:12:33', 'PAP-017', 'Caja de esferos negros x 12', 30, 30, 'CJA', '2026-02-04 16:25:51', 2026002, '51551001', 0, 0, 'LMR', 'COP', 'RQ-000101', 'LMR', '', 30),
    ('CO-000203', 1, 1, 'JCA', '2026-02-16 16:40:27', 'TEC-014', 'Portátil 14 pulgadas 16 GB', 10, 10, 'UND', '2026-02-16 15:55:09', 2026002, '15280501', 0, 2, 'JCA', 'COP', 'RQ-000102', 'LMR', 'CO-000203', 10),
    ('CT-000301', 1, 1, 'DGV', '2026-02-12 15:02:10', 'PAP-001', 'Resma papel carta 75 g', 120, 120, 'RES', '2026-02-12 14:48:36', 2026002, '51551001', 0, 1, 'DGV', 'COP', 'RQ-000101', 'LMR', 'CO-000201', 120),
    ('CT-000301', 2, 2, 'DGV', '2026-02-12 15:02:10', 'PAP-017', 'Caja de esferos negros x 12', 30, 30, 'CJA', '2026-02-12 14:48:36', 2026002, '51551001', 0, 0, 'DGV', 'COP', 'RQ-000101', 'LMR', 'CO-000201', 30),
    ('CT-000302', 1, 1, 'DGV', '2026-02-24 09:18:44', 'TEC-014', 'Portátil 14 pulgadas 16 GB', 10, 10, 'UND', '2026-02-24 09:01:15', 2026002, '15280501', 2, 2, 'DGV', 'COP', 'RQ-000102', 'LMR', 'CO-000203', 10);
GO
-- Valores de cada línea: VLAB_ID 2 valor unitario, 3 valor total; TXN_CURR_FLAG 1 en la moneda de la transacción.
CREATE TABLE FA1_POL_VAL_ENTRY (
    PO_TXN_REF nvarchar(15) NOT NULL,
    POL_NUM int NOT NULL,
    POL_REV_NUM int NOT NULL DEFAULT 0,
    VLAB_ID int NOT NULL,
    CURR_CODE nvarchar(5) NOT NULL,
    TXN_CURR_FLAG int NOT NULL,
    VAL float NOT NULL,
    PRIMARY KEY (PO_TXN_REF, POL_NUM, POL_REV_NUM, VLAB_ID, CURR_CODE, TXN_CURR_FLAG)
);
INSERT INTO FA1_POL_VAL_ENTRY (PO_TXN_REF, POL_NUM, VLAB_ID, CURR_CODE, TXN_CURR_FLAG, VAL) VALUES
    ('RQ-000101', 1, 2, 'COP', 1, 18500), ('RQ-000101', 1, 3, 'COP', 1, 2220000),
    ('RQ-000101', 2, 2, 'COP', 1, 21000), ('RQ-000101', 2, 3, 'COP', 1, 630000),
    ('RQ-000102', 1, 2, 'COP', 1, 3850000), ('RQ-000102', 1, 3, 'COP', 1, 38500000),
    ('RQ-000103', 1, 2, 'COP', 1, 689900.5), ('RQ-000103', 1, 3, 'COP', 1, 10348507.5),
    ('CO-000201', 1, 2, 'COP', 1, 18200), ('CO-000201', 1, 3, 'COP', 1, 2184000),
    ('CO-000201', 2, 2, 'COP', 1, 20500), ('CO-000201', 2, 3, 'COP', 1, 615000),
    ('CO-000202', 1, 2, 'COP', 1, 18900), ('CO-000202', 1, 3, 'COP', 1, 2268000),
    ('CO-000202', 2, 2, 'COP', 1, 21400), ('CO-000202', 2, 3, 'COP', 1, 642000),
    ('CO-000203', 1, 2, 'COP', 1, 3790000), ('CO-000203', 1, 3, 'COP', 1, 37900000),
    ('CT-000301', 1, 2, 'COP', 1, 18200), ('CT-000301', 1, 3, 'COP', 1, 2184000),
    ('CT-000301', 2, 2, 'COP', 1, 20500), ('CT-000301', 2, 3, 'COP', 1, 615000),
    ('CT-000302', 1, 2, 'COP', 1, 3790000), ('CT-000302', 1, 3, 'COP', 1, 37900000);
GO
CREATE TABLE FA1_ANL_CAT (
    ANL_CAT_ID nvarchar(2) NOT NULL PRIMARY KEY,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    DESCR nvarchar(30) NOT NULL,
    S_HEAD nvarchar(10) NOT NULL DEFAULT '',
    STATUS int NOT NULL DEFAULT 0
);
INSERT INTO FA1_ANL_CAT (ANL_CAT_ID, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, DESCR, S_HEAD) VALUES
    ('01', 'ADM', '2024-06-03 09:00:00', 'Origen Geografico', 'ORIGEN'),
    ('02', 'ADM', '2024-06-03 09:00:00', 'Centro de Responsabilidad', 'C.RESP'),
    ('03', 'ADM', '2024-06-03 09:00:00', 'Centro Operativo', 'C.OPER'),
    ('04', 'ADM', '2024-06-03 09:00:00', 'Presidencia', 'PRESID'),
    ('05', 'ADM', '2024-06-03 09:00:00', 'Estado', 'ESTADO'),
    ('06', 'ADM', '2024-06-03 09:00:00', 'Producto', 'PRODUCTO'),
    ('07', 'ADM', '2024-06-03 09:00:00', 'Nit', 'NIT'),
    ('08', 'ADM', '2025-02-17 10:30:00', 'Proyecto', 'PROYECTO');
GO
CREATE TABLE FA1_ANL_CODE (
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    NAME nvarchar(50) NOT NULL,
    LOOKUP nvarchar(10) NOT NULL DEFAULT '',
    STATUS int NOT NULL DEFAULT 0,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);
INSERT INTO FA1_ANL_CODE (ANL_CAT_ID, ANL_CODE, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, NAME) VALUES
    ('01', 'BOG', 'ADM', '2024-06-03 09:10:00', 'Bogotá'), ('01', 'MED', 'ADM', '2024-06-03 09:10:00', 'Medellín'),
    ('02', 'CR100', 'ADM', '2024-06-03 09:12:00', 'Gerencia Administrativa'), ('02', 'CR200', 'ADM', '2024-06-03 09:12:00', 'Gerencia de Tecnología'),
    ('03', 'CO10', 'ADM', '2024-06-03 09:14:00', 'Sede Principal'), ('03', 'CO20', 'ADM', '2024-06-03 09:14:00', 'Centro de Distribución'),
    ('04', 'P01', 'ADM', '2024-06-03 09:16:00', 'Presidencia Corporativa'), ('04', 'P02', 'ADM', '2024-06-03 09:16:00', 'Vicepresidencia Financiera'),
    ('05', 'ACT', 'ADM', '2024-06-03 09:18:00', 'Activo'), ('05', 'PEN', 'ADM', '2024-06-03 09:18:00', 'Pendiente'),
    ('06', 'PAP', 'ADM', '2024-06-03 09:20:00', 'Papelería'), ('06', 'TEC', 'ADM', '2024-06-03 09:20:00', 'Equipos de Cómputo'), ('06', 'MOB', 'ADM', '2024-06-03 09:20:00', 'Mobiliario'),
    ('07', '800100200', 'ADM', '2025-11-03 10:12:45', 'Papelería El Cid S.A.S.'), ('07', '830045678', 'ADM', '2025-11-18 15:40:02', 'Tecnología Andina Ltda.'),
    ('07', '900456789', 'ADM', '2026-01-12 08:05:31', 'Servicios Integrales del Norte S.A.S.'), ('07', '901234567', 'ADM', '2026-01-20 11:27:19', 'Muebles y Oficinas S.A.'),
    ('08', 'PRY01', 'ADM', '2025-02-17 10:35:00', 'Proyecto Sede Norte');
GO
CREATE TABLE FA1_POL_ANL_CODE (
    PO_TXN_REF nvarchar(15) NOT NULL,
    POL_NUM int NOT NULL,
    POL_REV_NUM int NOT NULL DEFAULT 0,
    ANL_CAT_ID nvarchar(2) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    PRIMARY KEY (PO_TXN_REF, POL_NUM, POL_REV_NUM, ANL_CAT_ID)
);
INSERT INTO FA1_POL_ANL_CODE (PO_TXN_REF, POL_NUM, ANL_CAT_ID, ANL_CODE) VALUES
    ('RQ-000101', 1, '01', 'BOG'), ('RQ-000101', 1, '02', 'CR100'), ('RQ-000101', 1, '03', 'CO10'), ('RQ-000101', 1, '04', 'P01'), ('RQ-000101', 1, '05', 'ACT'), ('RQ-000101', 1, '06', 'PAP'), ('RQ-000101', 1, '07', '800100200'),
    ('RQ-000101', 2, '01', 'MED'), ('RQ-000101', 2, '02', 'CR100'), ('RQ-000101', 2, '03', 'CO20'), ('RQ-000101', 2, '04', 'P01'), ('RQ-000101', 2, '05', 'ACT'), ('RQ-000101', 2, '06', 'PAP'), ('RQ-000101', 2, '07', '800100200'), ('RQ-000101', 2, '08', 'PRY01'),
    ('RQ-000102', 1, '01', 'BOG'), ('RQ-000102', 1, '02', 'CR200'), ('RQ-000102', 1, '03', 'CO10'), ('RQ-000102', 1, '04', 'P02'), ('RQ-000102', 1, '05', 'ACT'), ('RQ-000102', 1, '06', 'TEC'), ('RQ-000102', 1, '07', '830045678'),
    ('RQ-000103', 1, '01', 'MED'), ('RQ-000103', 1, '02', 'CR100'), ('RQ-000103', 1, '03', 'CO20'), ('RQ-000103', 1, '04', 'P01'), ('RQ-000103', 1, '05', 'PEN'), ('RQ-000103', 1, '06', 'MOB'), ('RQ-000103', 1, '07', '901234567'),
    ('CO-000201', 1, '01', 'BOG'), ('CO-000201', 1, '02', 'CR100'), ('CO-000201', 1, '03', 'CO10'), ('CO-000201', 1, '04', 'P01'), ('CO-000201', 1, '05', 'ACT'), ('CO-000201', 1, '06', 'PAP'), ('CO-000201', 1, '07', '800100200'),
    ('CO-000201', 2, '01', 'MED'), ('CO-000201', 2, '02', 'CR100'), ('CO-000201', 2, '03', 'CO20'), ('CO-000201', 2, '04', 'P01'), ('CO-000201', 2, '05', 'ACT'), ('CO-000201', 2, '06', 'PAP'), ('CO-000201', 2, '07', '800100200'),
    ('CO-000202', 1, '01', 'BOG'), ('CO-000202', 1, '02', 'CR100'), ('CO-000202', 1, '03', 'CO10'), ('CO-000202', 1, '04', 'P01'), ('CO-000202', 1, '05', 'ACT'), ('CO-000202', 1, '06', 'PAP'), ('CO-000202', 1, '07', '900456789'),
    ('CO-000202', 2, '01', 'MED'), ('CO-000202', 2, '02', 'CR100'), ('CO-000202', 2, '03', 'CO20'), ('CO-000202', 2, '04', 'P01'), ('CO-000202', 2, '05', 'ACT'), ('CO-000202', 2, '06', 'PAP'), ('CO-000202', 2, '07', '900456789'),
    ('CO-000203', 1, '01', 'BOG'), ('CO-000203', 1, '02', 'CR200'), ('CO-000203', 1, '03', 'CO10'), ('CO-000203', 1, '04', 'P02'), ('CO-000203', 1, '05', 'ACT'), ('CO-000203', 1, '06', 'TEC'), ('CO-000203', 1, '07', '830045678'),
    ('CT-000301', 1, '01', 'BOG'), ('CT-000301', 1, '02', 'CR100'), ('CT-000301', 1, '03', 'CO10'), ('CT-000301', 1, '04', 'P01'), ('CT-000301', 1, '05', 'ACT'), ('CT-000301', 1, '06', 'PAP'), ('CT-000301', 1, '07', '800100200'),
    ('CT-000301', 2, '01', 'MED'), ('CT-000301', 2, '02', 'CR100'), ('CT-000301', 2, '03', 'CO20'), ('CT-000301', 2, '04', 'P01'), ('CT-000301', 2, '05', 'ACT'), ('CT-000301', 2, '06', 'PAP'), ('CT-000301', 2, '07', '800100200'),
    ('CT-000302', 1, '01', 'BOG'), ('CT-000302', 1, '02', 'CR200'), ('CT-000302', 1, '03', 'CO10'), ('CT-000302', 1, '04', 'P02'), ('CT-000302', 1, '05', 'PEN'), ('CT-000302', 1, '06', 'TEC'), ('CT-000302', 1, '07', '830045678');
GO
-- Contratos abiertos de compra: STATUS 0 abierto.
CREATE TABLE FA1_PURCH_BLNKT_CNTRCT (
    BLNKT_CNTRCT_ID int NOT NULL PRIMARY KEY,
    UPDATE_COUNT int NOT NULL DEFAULT 0,
    LAST_CHANGE_USER_ID nvarchar(3) NOT NULL DEFAULT '',
    LAST_CHANGE_DATETIME datetime NOT NULL,
    STATUS int NOT NULL DEFAULT 0,
    SUPP_CODE nvarchar(15) NOT NULL,
    ITEM_CODE nvarchar(15) NOT NULL,
    LOOKUP nvarchar(10) NOT NULL DEFAULT '',
    S_HEAD nvarchar(15) NOT NULL DEFAULT '',
    DESCR nvarchar(50) NOT NULL DEFAULT '',
    QTY float NOT NULL DEFAULT 0,
    PRICE float NOT NULL DEFAULT 0,
    CNTRCT_NUM nvarchar(15) NOT NULL DEFAULT '',
    RECON_PRICE float NOT NULL DEFAULT 0,
    UNIT_OF_PURCH_ULAB nvarchar(5) NOT NULL DEFAULT '',
    CURR_CODE nvarchar(5) NOT NULL,
    START_DATETIME datetime NOT NULL,
    END_DATETIME datetime NOT NULL
);
INSERT INTO FA1_PURCH_BLNKT_CNTRCT (BLNKT_CNTRCT_ID, LAST_CHANGE_USER_ID, LAST_CHANGE_DATETIME, STATUS, SUPP_CODE, ITEM_CODE, LOOKUP, S_HEAD, DESCR, QTY, PRICE, CNTRCT_NUM, RECON_PRICE, UNIT_OF_PURCH_ULAB, CURR_CODE, START_DATETIME, END_DATETIME) VALUES
    (1, 'DGV', '2025-12-15 10:20:00', 0, '800100200', 'PAP-001', 'RESMA', 'Resmas', 'Resma papel carta 75 g', 1500, 18200, 'CA-2026-001', 18000, 'RES', 'COP', '2026-01-01 00:00:00', '2026-12-31 23:59:59'),
    (2, 'DGV', '2026-01-22 16:45:30', 0, '830045678', 'TEC-014', 'PORTATIL', 'Portátiles', 'Portátil 14 pulgadas 16 GB', 40, 3790000, 'CA-2026-002', 3750000, 'UND', 'COP', '2026-02-01 00:00:00', '2027-01-31 23:59:59'),
    (3, 'DGV', '2025-06-30 09:05:12', 1, '901234567', 'MOB-003', 'SILLA', 'Sillas', 'Silla ergonómica con brazos', 60, 689900.5, 'CA-2025-014', 675000, 'UND', 'COP', '2025-01-01 00:00:00', '2025-12-31 23:59:59');
GO
