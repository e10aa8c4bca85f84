-- Catálogo ActivosFijos.Data del programa: los procedimientos de activos fijos ([BD] af), sobre las tablas
-- de la unidad en SunSystemsData (<UNIDAD>_ASSET, <UNIDAD>_ASSET_NOTE, <UNIDAD>_ANL_CODE, <UNIDAD>_EMPLEADO).
-- Las tablas del ERP van por unidad y solo PE1 tiene activos fijos: los procedimientos leen las de PE1
-- (otra unidad se agrega con UNION ALL) y no dan nada para otra unidad.
IF DB_ID('ActivosFijos.Data') IS NULL CREATE DATABASE [ActivosFijos.Data];
GO
USE [ActivosFijos.Data];
GO
-- Empleados de la unidad (lista para elegir responsable: CODNAME = código - nombre).
CREATE PROCEDURE listadoEmpleadosAF @unidad nvarchar(5)
AS
SELECT c.ANL_CAT_ID, c.ANL_CODE, c.NAME, e.EMP_CODE, concat(c.ANL_CODE, ' - ', c.NAME) AS CODNAME, e.TITLE, e.ROL,
       e.DIRECCION, e.CIUDAD, e.MOBILE_PHONE, e.EMAIL, e.PAIS
FROM SunSystemsData.dbo.PE1_ANL_CODE c
LEFT JOIN SunSystemsData.dbo.PE1_EMPLEADO e ON e.ANL_CODE = c.ANL_CODE
WHERE c.ANL_CAT_ID = 'EMP' AND @unidad = 'PE1'
ORDER BY c.NAME;
GO
-- Un empleado por su código de análisis.
CREATE PROCEDURE listadoEmpleadosAFxId @id nvarchar(15), @unidad nvarchar(5)
AS
SELECT c.ANL_CAT_ID, c.ANL_CODE, c.NAME, e.EMP_CODE, concat(c.ANL_CODE, ' - ', c.NAME) AS CODNAME, e.TITLE, e.ROL,
       e.DIRECCION, e.CIUDAD, e.MOBILE_PHONE, e.EMAIL, e.PAIS
FROM SunSystemsData.dbo.PE1_ANL_CODE c
LEFT JOIN SunSystemsData.dbo.PE1_EMPLEADO e ON e.ANL_CODE = c.ANL_CODE
WHERE c.ANL_CAT_ID = 'EMP' AND c.ANL_CODE = @id AND @unidad = 'PE1';
GO
-- Activos de la unidad, cada código de análisis al lado de su nombre (también la ficha de uno y los de un
-- responsable, que el controlador toma de esta lista).
CREATE PROCEDURE listadoActivosFijos @unidad nvarchar(5)
AS
SELECT a.ASSET_CODE, a.STATUS, a.ASSET_STATUS, a.S_HEAD, a.DESCR AS DESCRAF, a.BASE_GROSS,
       a.ANL_TIP AS CODTIPO, tip.NAME AS TIPO_ACTIVO, a.ANL_GRU AS CODGRUPO, gru.NAME AS GRUPO_ACTIVO,
       a.ANL_SUB AS CODSUBGRUPO, sub.NAME AS SUBGRUPO_ACTIVO, a.ANL_ORI AS CODORIGEN, ori.NAME AS ORIGEN_GEOGRAFICO,
       a.ANL_EMP AS CEDULA, emp.NAME AS RESPONSABLE, a.ANL_EST AS CODESTADO, est.NAME AS ESTADO
FROM SunSystemsData.dbo.PE1_ASSET a
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE tip ON tip.ANL_CAT_ID = 'TIP' AND tip.ANL_CODE = a.ANL_TIP
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE gru ON gru.ANL_CAT_ID = 'GRU' AND gru.ANL_CODE = a.ANL_GRU
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE sub ON sub.ANL_CAT_ID = 'SUB' AND sub.ANL_CODE = a.ANL_SUB
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE ori ON ori.ANL_CAT_ID = 'ORI' AND ori.ANL_CODE = a.ANL_ORI
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE emp ON emp.ANL_CAT_ID = 'EMP' AND emp.ANL_CODE = a.ANL_EMP
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE est ON est.ANL_CAT_ID = 'EST' AND est.ANL_CODE = a.ANL_EST
WHERE @unidad = 'PE1'
ORDER BY a.ASSET_CODE;
GO
-- Una fila por tipo de activo: NAME (el mismo texto de TIPO_ACTIVO), cantidad de activos y suma de su costo.
CREATE PROCEDURE gruposActivosFijos @unidad nvarchar(5)
AS
SELECT tip.NAME, count(*) AS CANTIDAD, sum(a.BASE_GROSS) AS VALOR
FROM SunSystemsData.dbo.PE1_ASSET a
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE tip ON tip.ANL_CAT_ID = 'TIP' AND tip.ANL_CODE = a.ANL_TIP
WHERE @unidad = 'PE1'
GROUP BY tip.NAME
ORDER BY tip.NAME;
GO
-- Notas de todos los activos de la unidad (las de un activo las toma el controlador de esta lista).
CREATE PROCEDURE todoNotasActivoFijo @unidad nvarchar(5)
AS
SELECT n.ASSET_CODE, a.S_HEAD, a.BASE_GROSS, n.ASSET_NOTE_CODE, n.DESCR, n.DESCR_2, n.LOCN_EMP, emp.NAME AS RESPONSABLE,
       n.FINANCE_START_DATETIME, n.FINANCE_END_DATETIME
FROM SunSystemsData.dbo.PE1_ASSET_NOTE n
JOIN SunSystemsData.dbo.PE1_ASSET a ON a.ASSET_CODE = n.ASSET_CODE
LEFT JOIN SunSystemsData.dbo.PE1_ANL_CODE emp ON emp.ANL_CAT_ID = 'EMP' AND emp.ANL_CODE = n.LOCN_EMP
WHERE @unidad = 'PE1'
ORDER BY n.ASSET_CODE, n.ASSET_NOTE_CODE;
GO
-- Estados (novedades) que se pueden dar a un activo.
CREATE PROCEDURE estadosActivoFijo @unidad nvarchar(5)
AS
SELECT ANL_CAT_ID, ANL_CODE, NAME
FROM SunSystemsData.dbo.PE1_ANL_CODE
WHERE ANL_CAT_ID = 'EST' AND @unidad = 'PE1'
ORDER BY ANL_CODE;
GO
-- Cambia el responsable y el estado de un activo. Codigo 0 si el activo, el empleado y el estado existen
-- (y entonces se cambia), si no 1 con el error.
CREATE PROCEDURE actualizarActivoFijo @unidad nvarchar(5), @idAF nvarchar(10), @idEmpleado nvarchar(15), @idEstado nvarchar(15)
AS
SELECT CASE WHEN count(*) = 1 THEN 0 ELSE 1 END AS Codigo,
       CASE WHEN count(*) = 1 THEN '' ELSE concat('No existe el activo fijo ', @idAF, ', el empleado ', @idEmpleado, ' o el estado ', @idEstado) END AS Error
FROM SunSystemsData.dbo.PE1_ASSET a
JOIN SunSystemsData.dbo.PE1_ANL_CODE emp ON emp.ANL_CAT_ID = 'EMP' AND emp.ANL_CODE = @idEmpleado
JOIN SunSystemsData.dbo.PE1_ANL_CODE est ON est.ANL_CAT_ID = 'EST' AND est.ANL_CODE = @idEstado
WHERE a.ASSET_CODE = @idAF AND @unidad = 'PE1';
UPDATE SunSystemsData.dbo.PE1_ASSET SET ANL_EMP = @idEmpleado, ANL_EST = @idEstado
WHERE ASSET_CODE = @idAF AND @unidad = 'PE1'
  AND EXISTS (SELECT 1 FROM SunSystemsData.dbo.PE1_ANL_CODE WHERE ANL_CAT_ID = 'EMP' AND ANL_CODE = @idEmpleado)
  AND EXISTS (SELECT 1 FROM SunSystemsData.dbo.PE1_ANL_CODE WHERE ANL_CAT_ID = 'EST' AND ANL_CODE = @idEstado);
GO
-- Agrega una nota al activo (número siguiente; DESCR = nombre del estado). Codigo como en actualizarActivoFijo.
CREATE PROCEDURE guardarNotaActivoFijo @unidad nvarchar(5), @idAF nvarchar(10), @idEmpleado nvarchar(15), @idEstado nvarchar(15),
    @fecIni datetime, @fecFin datetime, @descripcion nvarchar(200)
AS
SELECT CASE WHEN count(*) = 1 THEN 0 ELSE 1 END AS Codigo,
       CASE WHEN count(*) = 1 THEN '' ELSE concat('No existe el activo fijo ', @idAF, ', el empleado ', @idEmpleado, ' o el estado ', @idEstado) END AS Error
FROM SunSystemsData.dbo.PE1_ASSET a
JOIN SunSystemsData.dbo.PE1_ANL_CODE emp ON emp.ANL_CAT_ID = 'EMP' AND emp.ANL_CODE = @idEmpleado
JOIN SunSystemsData.dbo.PE1_ANL_CODE est ON est.ANL_CAT_ID = 'EST' AND est.ANL_CODE = @idEstado
WHERE a.ASSET_CODE = @idAF AND @unidad = 'PE1';
INSERT INTO SunSystemsData.dbo.PE1_ASSET_NOTE (ASSET_CODE, ASSET_NOTE_CODE, DESCR, DESCR_2, LOCN_EMP, FINANCE_START_DATETIME, FINANCE_END_DATETIME)
SELECT a.ASSET_CODE,
       (SELECT isnull(max(n.ASSET_NOTE_CODE), 0) + 1 FROM SunSystemsData.dbo.PE1_ASSET_NOTE n WHERE n.ASSET_CODE = a.ASSET_CODE),
       est.NAME, @descripcion, emp.ANL_CODE, @fecIni, @fecFin
FROM SunSystemsData.dbo.PE1_ASSET a
JOIN SunSystemsData.dbo.PE1_ANL_CODE emp ON emp.ANL_CAT_ID = 'EMP' AND emp.ANL_CODE = @idEmpleado
JOIN SunSystemsData.dbo.PE1_ANL_CODE est ON est.ANL_CAT_ID = 'EST' AND est.ANL_CODE = @idEstado
WHERE a.ASSET_CODE = @idAF AND @unidad = 'PE1';
GO
