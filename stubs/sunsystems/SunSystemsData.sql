-- Stand-in: catálogo SunSystemsData del ERP, parte común: las unidades de negocio. Las tablas de cada
-- unidad (<UNIDAD>_...) están en los archivos SunSystemsData.<Area>.sql.
IF DB_ID('SunSystemsData') IS NULL CREATE DATABASE [SunSystemsData];
GO
USE [SunSystemsData];
GO
CREATE TABLE BUSINESS_UNIT (
    BU_ID int NOT NULL PRIMARY KEY,
    BU_CODE nvarchar(5) NOT NULL UNIQUE,
    BU_NAME nvarchar(100) NOT NULL,
    NIT nvarchar(20) NULL,
    TELEFONO nvarchar(30) NULL,
    DIRECCION nvarchar(100) NULL,
    CIUDAD nvarchar(50) NULL,
    PAIS nvarchar(50) NULL
);
INSERT INTO BUSINESS_UNIT (BU_ID, BU_CODE, BU_NAME, NIT, TELEFONO, DIRECCION, CIUDAD, PAIS) VALUES
    (1, 'FA1', 'Compras Corporativas', '900100001', '6015550101', 'Calle 100 # 10-20', 'Bogotá', 'Colombia'),
    (2, 'CO1', 'Comercializadora Andina', '900100002', '6015550102', 'Carrera 7 # 71-21', 'Bogotá', 'Colombia'),
    (3, 'CO2', 'Servicios del Caribe', '900100003', '6055550103', 'Calle 72 # 54-10', 'Barranquilla', 'Colombia'),
    (4, 'CL1', 'Industrias Minozo COLGAP', '900100004', '6045550104', 'Calle 10 # 43-50', 'Medellín', 'Colombia'),
    (5, 'NI1', 'Industrias Minozo NIIF', '900100004', '6045550104', 'Calle 10 # 43-50', 'Medellín', 'Colombia'),
    (6, 'MG1', 'Unidad a Migrar', '900100006', '6015550106', 'Avenida 68 # 20-30', 'Bogotá', 'Colombia'),
    (7, 'MG2', 'Unidad Migrada', '900100006', '6015550106', 'Avenida 68 # 20-30', 'Bogotá', 'Colombia'),
    (8, 'PE1', 'Minozo Perú', '20100100008', '5115550108', 'Av. Javier Prado 1500', 'Lima', 'Perú'),
    (9, 'EC1', 'Minozo Ecuador', '1790010009001', '59325550109', 'Av. Amazonas N30-10', 'Quito', 'Ecuador');
GO
