-- Stand-in: tablas del ERP (catálogo SunSystemsData) de activos fijos de la unidad PE1, con unas filas de
-- ejemplo: activos (PE1_ASSET), notas de los activos (PE1_ASSET_NOTE), códigos de análisis (PE1_ANL_CODE:
-- empleados, estados, tipos, grupos, subgrupos y origen geográfico) y los datos de los empleados (PE1_EMPLEADO).
IF DB_ID('SunSystemsData') IS NULL CREATE DATABASE [SunSystemsData];
GO
USE [SunSystemsData];
GO
-- Categorías (ANL_CAT_ID): EMP empleado (el código es su documento de identidad), EST estado o novedad,
-- TIP tipo de activo, GRU grupo, SUB subgrupo, ORI origen geográfico (ubicación).
CREATE TABLE PE1_ANL_CODE (
    ANL_CAT_ID nvarchar(3) NOT NULL,
    ANL_CODE nvarchar(15) NOT NULL,
    NAME nvarchar(100) NOT NULL,
    PRIMARY KEY (ANL_CAT_ID, ANL_CODE)
);
INSERT INTO PE1_ANL_CODE (ANL_CAT_ID, ANL_CODE, NAME) VALUES
    ('EMP', '40123456', 'Rosa Quispe Mamani'),
    ('EMP', '41234567', 'Jorge Huamán Torres'),
    ('EMP', '42345678', 'Lucía Flores Vargas'),
    ('EST', 'USO', 'En uso'),
    ('EST', 'REP', 'En reparación'),
    ('EST', 'TRA', 'En traslado'),
    ('EST', 'BAJ', 'Para baja'),
    ('TIP', 'EQC', 'Equipo de cómputo'),
    ('TIP', 'MUE', 'Muebles y enseres'),
    ('TIP', 'VEH', 'Vehículos'),
    ('GRU', 'COM', 'Cómputo'),
    ('GRU', 'OFI', 'Oficina'),
    ('GRU', 'TRA', 'Transporte'),
    ('SUB', 'LAP', 'Portátiles'),
    ('SUB', 'IMP', 'Impresoras'),
    ('SUB', 'ESC', 'Escritorios'),
    ('SUB', 'SIL', 'Sillas'),
    ('SUB', 'CAM', 'Camionetas'),
    ('ORI', 'LIM', 'Lima - Sede central'),
    ('ORI', 'AQP', 'Arequipa - Sucursal');
GO
-- Datos de los empleados (código de análisis EMP); EMAIL recibe el correo de las novedades.
CREATE TABLE PE1_EMPLEADO (
    ANL_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    EMP_CODE nvarchar(10) NOT NULL,
    TITLE nvarchar(50) NULL,
    ROL nvarchar(50) NULL,
    DIRECCION nvarchar(100) NULL,
    CIUDAD nvarchar(50) NULL,
    PAIS nvarchar(50) NULL,
    MOBILE_PHONE nvarchar(20) NULL,
    EMAIL nvarchar(100) NULL
);
INSERT INTO PE1_EMPLEADO (ANL_CODE, EMP_CODE, TITLE, ROL, DIRECCION, CIUDAD, PAIS, MOBILE_PHONE, EMAIL) VALUES
    ('40123456', 'E001', 'Analista Contable', 'Contabilidad', 'Av. Arequipa 1234', 'Lima', 'Perú', '987654321', 'rquispe@minozo.local'),
    ('41234567', 'E002', 'Jefe de Sistemas', 'Tecnología', 'Jr. Lampa 456', 'Lima', 'Perú', '987654322', 'jhuaman@minozo.local'),
    ('42345678', 'E003', 'Asistente Administrativa', 'Administración', 'Calle Mercaderes 120', 'Arequipa', 'Perú', '987654323', 'lflores@minozo.local');
GO
-- Activos: título (S_HEAD), costo (BASE_GROSS) y sus códigos de análisis (ANL_<categoría>).
CREATE TABLE PE1_ASSET (
    ASSET_CODE nvarchar(10) NOT NULL PRIMARY KEY,
    STATUS nvarchar(1) NOT NULL,
    ASSET_STATUS nvarchar(30) NOT NULL,
    S_HEAD nvarchar(50) NOT NULL,
    DESCR nvarchar(200) NULL,
    BASE_GROSS decimal(18,2) NOT NULL,
    ANL_TIP nvarchar(15) NULL,
    ANL_GRU nvarchar(15) NULL,
    ANL_SUB nvarchar(15) NULL,
    ANL_ORI nvarchar(15) NULL,
    ANL_EMP nvarchar(15) NULL,
    ANL_EST nvarchar(15) NULL
);
INSERT INTO PE1_ASSET (ASSET_CODE, STATUS, ASSET_STATUS, S_HEAD, DESCR, BASE_GROSS, ANL_TIP, ANL_GRU, ANL_SUB, ANL_ORI, ANL_EMP, ANL_EST) VALUES
    ('AF0001', 'A', 'Depreciando', 'Laptop Dell Latitude', 'Laptop Dell Latitude 5440, 16 GB RAM, 512 GB SSD', 4500.00, 'EQC', 'COM', 'LAP', 'LIM', '40123456', 'USO'),
    ('AF0002', 'A', 'Depreciando', 'Laptop HP ProBook', 'Laptop HP ProBook 450 G10, 16 GB RAM', 3890.50, 'EQC', 'COM', 'LAP', 'AQP', '42345678', 'USO'),
    ('AF0003', 'A', 'Depreciando', 'Impresora Epson', 'Impresora multifuncional Epson L6270', 1250.75, 'EQC', 'COM', 'IMP', 'LIM', '41234567', 'REP'),
    ('AF0004', 'A', 'Depreciado', 'Escritorio gerencial', 'Escritorio de melamina 1,60 m', 2100.00, 'MUE', 'OFI', 'ESC', 'LIM', '40123456', 'USO'),
    ('AF0005', 'A', 'Depreciando', 'Silla ergonómica', 'Silla ergonómica con soporte lumbar', 850.00, 'MUE', 'OFI', 'SIL', 'AQP', '42345678', 'USO'),
    ('AF0006', 'A', 'Depreciando', 'Camioneta Toyota Hilux', 'Camioneta Toyota Hilux 4x4, placa ABC-123', 145000.00, 'VEH', 'TRA', 'CAM', 'LIM', '41234567', 'USO');
GO
-- Notas (novedades) de los activos: DESCR el estado, DESCR_2 las observaciones, LOCN_EMP el empleado,
-- FINANCE_START_DATETIME / FINANCE_END_DATETIME las fechas de la novedad.
CREATE TABLE PE1_ASSET_NOTE (
    ASSET_CODE nvarchar(10) NOT NULL,
    ASSET_NOTE_CODE int NOT NULL,
    DESCR nvarchar(100) NULL,
    DESCR_2 nvarchar(200) NULL,
    LOCN_EMP nvarchar(15) NULL,
    FINANCE_START_DATETIME datetime NULL,
    FINANCE_END_DATETIME datetime NULL,
    PRIMARY KEY (ASSET_CODE, ASSET_NOTE_CODE)
);
INSERT INTO PE1_ASSET_NOTE (ASSET_CODE, ASSET_NOTE_CODE, DESCR, DESCR_2, LOCN_EMP, FINANCE_START_DATETIME, FINANCE_END_DATETIME) VALUES
    ('AF0001', 1, 'En uso', 'Asignación inicial', '40123456', '2024-01-15 00:00:00', NULL),
    ('AF0003', 1, 'En uso', 'Asignación inicial', '41234567', '2024-02-01 00:00:00', NULL),
    ('AF0003', 2, 'En reparación', 'Falla del cabezal de impresión', '41234567', '2024-05-02 00:00:00', '2024-05-20 00:00:00');
GO
