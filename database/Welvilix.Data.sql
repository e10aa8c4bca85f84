-- Catálogo Welvilix.Data del programa: proveedores (/welvilix), sus archivos (UploadController) y el flujo
-- de procesos de compras (/Flujo). Los proveedores, su estado y su vigencia están en las tablas del ERP
-- (SunSystemsData.dbo.<UNIDAD>_SUPP y <UNIDAD>_ADDR): EC1 las tiene con vigencia; FA1 (compras) solo
-- <UNIDAD>_SUPP, sin dirección ni vigencia.
IF DB_ID('Welvilix.Data') IS NULL CREATE DATABASE [Welvilix.Data];
GO
USE [Welvilix.Data];
GO
-- Estados de un proveedor y su código en SunSystems (columna STATUS de <UNIDAD>_SUPP).
-- PermiteCompras: el proveedor en ese estado, con la vigencia al día, está habilitado para compras.
CREATE TABLE EstadosProveedores (
    IdEstadoProveedor int NOT NULL PRIMARY KEY,
    NombreEstadoProveedor nvarchar(30) NOT NULL,
    CodigoEstadoProveedorSS nvarchar(5) NOT NULL,
    PermiteCompras bit NOT NULL
);
INSERT INTO EstadosProveedores (IdEstadoProveedor, NombreEstadoProveedor, CodigoEstadoProveedorSS, PermiteCompras) VALUES
    (1, 'Activo', '0', 1),
    (2, 'Pendiente', '1', 0),
    (3, 'Suspendido', '2', 0),
    (4, 'Inactivo', '3', 0);
-- Los cambios de estado permitidos (de un estado a otro).
CREATE TABLE TransicionesEstadosProveedores (
    IdEstadoOrigen int NOT NULL,
    IdEstadoDestino int NOT NULL,
    PRIMARY KEY (IdEstadoOrigen, IdEstadoDestino)
);
INSERT INTO TransicionesEstadosProveedores (IdEstadoOrigen, IdEstadoDestino) VALUES
    (2, 1), (2, 4),
    (1, 3), (1, 4),
    (3, 1), (3, 4),
    (4, 2);
-- Archivos subidos para un proveedor de una unidad (UploadController).
CREATE TABLE ArchivosProveedores (
    IdArchivoProveedor int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NombreArchivo nvarchar(260) NOT NULL,
    RutaArchivo nvarchar(500) NOT NULL,
    RutaUrlArchivo nvarchar(500) NOT NULL,
    IdProveedor nvarchar(20) NOT NULL,
    IdCategoria int NOT NULL,
    IdEstado int NOT NULL,
    Unidad nvarchar(5) NOT NULL
);
-- Procesos del flujo de compras; DependenciaProceso es el IdProceso anterior (0: ninguno).
CREATE TABLE Procesos (
    IdProceso int NOT NULL PRIMARY KEY,
    NivelProceso int NOT NULL,
    NombreProceso nvarchar(100) NOT NULL,
    DescripcionProceso nvarchar(250) NULL,
    DependenciaProceso int NOT NULL
);
INSERT INTO Procesos (IdProceso, NivelProceso, NombreProceso, DescripcionProceso, DependenciaProceso) VALUES
    (1, 1, 'Requisición', 'Solicitud de compra del área', 0),
    (2, 2, 'Cotización', 'Cotizaciones de los proveedores para la requisición', 1),
    (3, 3, 'Contrato', 'Contrato con el proveedor elegido', 2),
    (4, 4, 'Aprobación', 'Aprobación del contrato', 3);
CREATE TABLE UsuariosProceso (
    IdUsuarioProceso int NOT NULL PRIMARY KEY,
    NombreUsuarioProceso nvarchar(100) NOT NULL,
    CorreoUsuarioProceso nvarchar(100) NOT NULL,
    IdProceso int NOT NULL
);
INSERT INTO UsuariosProceso (IdUsuarioProceso, NombreUsuarioProceso, CorreoUsuarioProceso, IdProceso) VALUES
    (1, 'María Pérez', 'mperez@jalnovo.local', 1),
    (2, 'Jorge Gómez', 'jgomez@jalnovo.local', 1),
    (3, 'María Pérez', 'mperez@jalnovo.local', 2),
    (4, 'María Pérez', 'mperez@jalnovo.local', 3),
    (5, 'Administrador JalnoVo', 'admin@jalnovo.local', 4);
GO
-- Proveedores de la unidad, con su estado, su vigencia (yyyy-MM-dd) y el estado para compras.
-- Una consulta por unidad que tiene tablas de proveedores en el ERP (EC1 y FA1; otra se agrega con UNION ALL).
CREATE PROCEDURE proveedores @unidad nvarchar(5)
AS
SELECT s.SUPP_CODE AS IdNitCc, s.NAME AS NombreProveedor, concat(s.SUPP_CODE, ' - ', s.NAME) AS NombreProveedorConcat,
    a.TELEPHONE AS TelefonoProveedor, a.ADDR_LINE_1 AS Direccion1Proveedor, a.ADDR_LINE_2 AS Direccion2Proveedor,
    a.ADDR_LINE_3 AS Direccion3Proveedor, a.TOWN_CITY AS CiudadProveedor, a.STATE AS ProvinciaProveedor, a.COUNTRY AS PaisProveedor,
    e.NombreEstadoProveedor AS EstadoProveedor,
    substring(CAST(s.EXPIRY_DATE AS nvarchar(30)), 1, 10) AS VencimientoProveedor,
    CASE WHEN s.EXPIRY_DATE < getdate() THEN 'Vencido' WHEN e.PermiteCompras = 1 THEN 'Habilitado' ELSE 'Bloqueado' END AS EstadoProveedor2
FROM SunSystemsData.dbo.EC1_SUPP s
LEFT JOIN SunSystemsData.dbo.EC1_ADDR a ON a.ADDR_CODE = s.ADDR_CODE
LEFT JOIN EstadosProveedores e ON e.CodigoEstadoProveedorSS = CAST(s.STATUS AS nvarchar(5))
WHERE @unidad = 'EC1'
UNION ALL
-- Los proveedores de FA1 (compras), sin dirección ni vigencia en su tabla.
SELECT s.SUPP_CODE, s.NAME, concat(s.SUPP_CODE, ' - ', s.NAME), NULL, NULL, NULL, NULL, NULL, NULL, NULL,
    e.NombreEstadoProveedor, NULL, CASE WHEN e.PermiteCompras = 1 THEN 'Habilitado' ELSE 'Bloqueado' END
FROM SunSystemsData.dbo.FA1_SUPP s
LEFT JOIN EstadosProveedores e ON e.CodigoEstadoProveedorSS = CAST(s.STATUS AS nvarchar(5))
WHERE @unidad = 'FA1'
ORDER BY NombreProveedor;
GO
-- Estados a los que puede pasar un proveedor que está en @estadoActual (nombre del estado).
CREATE PROCEDURE estadosProveedor @estadoActual nvarchar(30)
AS
SELECT d.IdEstadoProveedor, d.NombreEstadoProveedor, d.CodigoEstadoProveedorSS
FROM EstadosProveedores o
JOIN TransicionesEstadosProveedores t ON t.IdEstadoOrigen = o.IdEstadoProveedor
JOIN EstadosProveedores d ON d.IdEstadoProveedor = t.IdEstadoDestino
WHERE o.NombreEstadoProveedor = @estadoActual
ORDER BY d.IdEstadoProveedor;
GO
-- @estado: el código SunSystems del nuevo estado (EC1 y FA1); '-1' ("Validar", solo EC1) deja el estado y pone
-- la vigencia a un año desde hoy (primero hoy, luego el año siguiente; un 29 de febrero pasa al 28).
CREATE PROCEDURE actualizarEstadoProveedor @idproveedor nvarchar(20), @estado nvarchar(5), @unidad nvarchar(5)
AS
BEGIN
UPDATE SunSystemsData.dbo.EC1_SUPP SET STATUS = CAST(@estado AS int)
WHERE SUPP_CODE = @idproveedor AND @unidad = 'EC1' AND @estado <> '-1';
UPDATE SunSystemsData.dbo.FA1_SUPP SET STATUS = CAST(@estado AS int)
WHERE SUPP_CODE = @idproveedor AND @unidad = 'FA1' AND @estado <> '-1';
UPDATE SunSystemsData.dbo.EC1_SUPP SET EXPIRY_DATE = getdate()
WHERE SUPP_CODE = @idproveedor AND @unidad = 'EC1' AND @estado = '-1';
UPDATE SunSystemsData.dbo.EC1_SUPP
SET EXPIRY_DATE = concat(CAST(substring(CAST(EXPIRY_DATE AS nvarchar(30)), 1, 4) AS int) + 1, replace(substring(CAST(EXPIRY_DATE AS nvarchar(30)), 5, 6), '-02-29', '-02-28'))
WHERE SUPP_CODE = @idproveedor AND @unidad = 'EC1' AND @estado = '-1';
END
GO
-- Archivos del proveedor @nit en la unidad @unidad, en el orden en que se subieron.
CREATE PROCEDURE archivosProveedor @nit nvarchar(20), @unidad nvarchar(5)
AS
SELECT NombreArchivo, RutaArchivo, RutaUrlArchivo, IdProveedor, IdCategoria, IdEstado, Unidad
FROM ArchivosProveedores
WHERE IdProveedor = @nit AND Unidad = @unidad
ORDER BY IdArchivoProveedor;
GO
