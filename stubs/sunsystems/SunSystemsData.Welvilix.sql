-- Stand-in: tablas de proveedores del ERP para la unidad EC1 (Welvilix): el proveedor (estado en STATUS,
-- con los códigos de Welvilix.Data.dbo.EstadosProveedores, y la vigencia en EXPIRY_DATE) y su dirección.
-- Unos proveedores de ejemplo: activos (uno con la vigencia vencida), uno pendiente y uno suspendido.
USE [SunSystemsData];
GO
CREATE TABLE EC1_ADDR (
    ADDR_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    ADDR_LINE_1 nvarchar(50) NULL,
    ADDR_LINE_2 nvarchar(50) NULL,
    ADDR_LINE_3 nvarchar(50) NULL,
    TOWN_CITY nvarchar(50) NULL,
    STATE nvarchar(50) NULL,
    COUNTRY nvarchar(50) NULL,
    TELEPHONE nvarchar(30) NULL
);
INSERT INTO EC1_ADDR (ADDR_CODE, ADDR_LINE_1, ADDR_LINE_2, ADDR_LINE_3, TOWN_CITY, STATE, COUNTRY, TELEPHONE) VALUES
    ('EC1A001', 'Av. Amazonas N34-120', 'Edificio Torre Azul', 'Piso 3', 'Quito', 'Pichincha', 'Ecuador', '022456789'),
    ('EC1A002', 'Av. 9 de Octubre 1520', 'Oficina 402', NULL, 'Guayaquil', 'Guayas', 'Ecuador', '042345678'),
    ('EC1A003', 'Av. Remigio Crespo 3-45', NULL, NULL, 'Cuenca', 'Azuay', 'Ecuador', '072812345'),
    ('EC1A004', 'Panamericana Norte km 7', 'Bodega 12', NULL, 'Quito', 'Pichincha', 'Ecuador', '022478900');
CREATE TABLE EC1_SUPP (
    SUPP_CODE nvarchar(15) NOT NULL PRIMARY KEY,
    NAME nvarchar(50) NOT NULL,
    ADDR_CODE nvarchar(15) NULL,
    STATUS smallint NOT NULL,
    EXPIRY_DATE date NULL
);
INSERT INTO EC1_SUPP (SUPP_CODE, NAME, ADDR_CODE, STATUS, EXPIRY_DATE) VALUES
    ('1790011223001', 'Distribuidora Quiteña S.A.', 'EC1A001', 0, '2030-06-30'),
    ('0990012345001', 'Importadora del Pacífico Cía. Ltda.', 'EC1A002', 2, '2030-09-30'),
    ('0190045678001', 'Servicios Australes S.A.', 'EC1A003', 0, '2024-01-31'),
    ('1790099887001', 'Transportes Pichincha S.A.', 'EC1A004', 1, '2030-03-31');
GO
