-- Catálogo BusNiif.Data del programa.
IF DB_ID('BusNiif.Data') IS NULL CREATE DATABASE [BusNiif.Data];
GO
USE [BusNiif.Data];
GO
-- Procedimientos de ColgapNiifController: transferencia de diarios del libro de la unidad origen (COLGAP) al
-- de la unidad destino (NIIF), config.ini [NIIF] origen=CL1, destino=NI1, libro=A. Las tablas del mayor del
-- ERP van escritas con su nombre (SunSystemsData.dbo.CL1_A_SALFLDG y NI1_A_SALFLDG, <unidad>_<libro>_SALFLDG):
-- un nombre de tabla no se pasa como parámetro sin SQL dinámico. @unidadOrigen, @unidadDestino, @categoria y
-- @libro se reciben tal como los envía el controlador. En IntegrarContabilidad y DesIntegrarContabilidad
-- @fechainicio y @fechafinal son el primer y el último diario de @periodo; en MovimientosPeriodo y
-- MovimientosValidacion son el primer y el último período.

-- Unidad origen y destino; BuCode queda NULL cuando los países del usuario (@pais, códigos separados por ", ")
-- no tienen ambas unidades (la página lo toma como "sin permisos").
CREATE PROCEDURE unidadesNiif @pais nvarchar(500), @origen nvarchar(5), @destino nvarchar(5)
AS
SELECT o.BU_ID AS BuId, o.BU_CODE AS BuCode, o.BU_NAME AS BuName, concat(o.BU_CODE, ' - ', o.BU_NAME) AS BuNameConcat,
       d.BU_CODE AS BuCodeDestino, d.BU_NAME AS BuNameDestino
FROM (SELECT @origen AS Origen, @destino AS Destino) p
LEFT JOIN SunSystemsData.dbo.BUSINESS_UNIT o ON o.BU_CODE = p.Origen
    AND concat(', ', @pais, ', ') LIKE concat('%, ', p.Origen, ', %')
    AND concat(', ', @pais, ', ') LIKE concat('%, ', p.Destino, ', %')
LEFT JOIN SunSystemsData.dbo.BUSINESS_UNIT d ON d.BU_CODE = p.Destino;
GO
-- Un renglón por período (la lista de períodos de la página) con su primer diario: para 'integrar' los
-- diarios del origen que aún no están en el destino, para 'eliminar' los que ya están en el destino.
CREATE PROCEDURE periodosDisponibles @unidadOrigen nvarchar(5), @unidadDestino nvarchar(5), @tipo nvarchar(10)
AS
SELECT o.PERIOD, min(o.JRNAL_NO) AS JRNAL_NO
FROM SunSystemsData.dbo.CL1_A_SALFLDG o
WHERE @tipo = 'integrar'
  AND NOT EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG d WHERE d.PERIOD = o.PERIOD AND d.JRNAL_NO = o.JRNAL_NO)
GROUP BY o.PERIOD
UNION ALL
SELECT d.PERIOD, min(d.JRNAL_NO) AS JRNAL_NO
FROM SunSystemsData.dbo.NI1_A_SALFLDG d
WHERE @tipo = 'eliminar'
GROUP BY d.PERIOD
ORDER BY PERIOD;
GO
-- Líneas de los períodos @fechainicio a @fechafinal: del libro origen con 'col', del destino con 'nif'.
CREATE PROCEDURE movimientosPeriodo @unidadOrigen nvarchar(5), @unidadDestino nvarchar(5), @fechainicio int, @fechafinal int, @categoria nvarchar(10), @libro nvarchar(5), @contabilidad nvarchar(5)
AS
SELECT ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, LINK_REF_1, LINK_REF_2, AMOUNT, D_C, TREFERENCE
FROM SunSystemsData.dbo.CL1_A_SALFLDG
WHERE @contabilidad = 'col' AND PERIOD BETWEEN @fechainicio AND @fechafinal
UNION ALL
SELECT ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, LINK_REF_1, LINK_REF_2, AMOUNT, D_C, TREFERENCE
FROM SunSystemsData.dbo.NI1_A_SALFLDG
WHERE @contabilidad = 'nif' AND PERIOD BETWEEN @fechainicio AND @fechafinal
ORDER BY PERIOD, JRNAL_NO, JRNAL_LINE;
GO
-- Copia al libro destino las líneas de los diarios @fechainicio a @fechafinal del período @periodo.
-- Codigo 0 hecho; 2 si el destino ya tiene algún diario del rango (no copia nada); 1 si el rango no tiene líneas.
CREATE PROCEDURE integracionNiif @unidadOrigen nvarchar(5), @unidadDestino nvarchar(5), @fechainicio int, @fechafinal int, @categoria nvarchar(10), @libro nvarchar(5), @periodo int
AS
SELECT CASE WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN 2
            WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.CL1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN 0
            ELSE 1 END AS Codigo,
       CASE WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN 'El rango ya fue transferido'
            WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.CL1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN ''
            ELSE 'No hay movimientos en el rango' END AS Error;
INSERT INTO SunSystemsData.dbo.NI1_A_SALFLDG (ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, JRNAL_TYPE, TREFERENCE, DESCRIPTN, LINK_REF_1, LINK_REF_2,
    ANAL_T0, ANAL_T1, ANAL_T2, ANAL_T3, ANAL_T4, ANAL_T5, ANAL_T6, ANAL_T7, ANAL_T8, ANAL_T9)
SELECT ACCNT_CODE, PERIOD, TRANS_DATETIME, JRNAL_NO, JRNAL_LINE, AMOUNT, D_C, JRNAL_TYPE, TREFERENCE, DESCRIPTN, LINK_REF_1, LINK_REF_2,
    ANAL_T0, ANAL_T1, ANAL_T2, ANAL_T3, ANAL_T4, ANAL_T5, ANAL_T6, ANAL_T7, ANAL_T8, ANAL_T9
FROM SunSystemsData.dbo.CL1_A_SALFLDG
WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal
  AND NOT EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal);
GO
-- Quita del libro destino los diarios @fechainicio a @fechafinal del período @periodo.
-- Codigo 0 hecho; 1 si el destino no tiene líneas en el rango.
CREATE PROCEDURE desIntegracionNiif @unidadDestino nvarchar(5), @fechainicio int, @fechafinal int, @periodo int, @libro nvarchar(5)
AS
SELECT CASE WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN 0 ELSE 1 END AS Codigo,
       CASE WHEN EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal) THEN '' ELSE 'No hay movimientos NIIF en el rango' END AS Error;
DELETE FROM SunSystemsData.dbo.NI1_A_SALFLDG
WHERE PERIOD = @periodo AND JRNAL_NO BETWEEN @fechainicio AND @fechafinal;
GO
-- Revisa el libro destino en los períodos @fechainicio a @fechafinal antes de 'integrar' (Codigo 2 si ya tiene
-- líneas) o de 'eliminar' (Codigo 1 si no tiene); si no, Codigo 0.
CREATE PROCEDURE movimientosValidacion @unidad nvarchar(5), @fechainicio int, @fechafinal int, @libro nvarchar(5), @tipo nvarchar(10)
AS
SELECT CASE WHEN @tipo = 'integrar' AND EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD BETWEEN @fechainicio AND @fechafinal) THEN 2
            WHEN @tipo = 'eliminar' AND NOT EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD BETWEEN @fechainicio AND @fechafinal) THEN 1
            ELSE 0 END AS Codigo,
       CASE WHEN @tipo = 'integrar' AND EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD BETWEEN @fechainicio AND @fechafinal) THEN 'El rango ya fue transferido'
            WHEN @tipo = 'eliminar' AND NOT EXISTS (SELECT 1 FROM SunSystemsData.dbo.NI1_A_SALFLDG WHERE PERIOD BETWEEN @fechainicio AND @fechafinal) THEN 'No hay movimientos NIIF en el rango'
            ELSE '' END AS Error;
GO
-- Líneas del libro de @unidad (CL1 o NI1) sin código en la dimensión de análisis @dimension (config.ini [ANL]),
-- una fila ERROR por línea. @planos se recibe tal como lo envía el controlador.
CREATE PROCEDURE logsErroresElrinix @unidad nvarchar(5), @dimension nvarchar(2), @planos nvarchar(500)
AS
WITH lineas AS (
    SELECT 'CL1' AS Unidad, JRNAL_NO, JRNAL_LINE, ACCNT_CODE, DESCRIPTN, ANAL_T0, ANAL_T1, ANAL_T2, ANAL_T3, ANAL_T4, ANAL_T5, ANAL_T6, ANAL_T7, ANAL_T8, ANAL_T9
    FROM SunSystemsData.dbo.CL1_A_SALFLDG
    UNION ALL
    SELECT 'NI1' AS Unidad, JRNAL_NO, JRNAL_LINE, ACCNT_CODE, DESCRIPTN, ANAL_T0, ANAL_T1, ANAL_T2, ANAL_T3, ANAL_T4, ANAL_T5, ANAL_T6, ANAL_T7, ANAL_T8, ANAL_T9
    FROM SunSystemsData.dbo.NI1_A_SALFLDG
)
SELECT concat(JRNAL_NO, '-', JRNAL_LINE) AS IdLog, 'Diario' AS TipoLog, ACCNT_CODE AS TerceroLog, DESCRIPTN AS TituloLog,
       'Diario' AS SunSystemsFormulario, concat('ANAL_T', @dimension) AS SunSystemsCampo, 'ERROR' AS EstadoLog,
       concat('La línea no tiene código en la dimensión de análisis ', @dimension) AS MensajeLog
FROM lineas
WHERE Unidad = @unidad
  AND isnull(CASE CAST(@dimension AS int) WHEN 0 THEN ANAL_T0 WHEN 1 THEN ANAL_T1 WHEN 2 THEN ANAL_T2 WHEN 3 THEN ANAL_T3 WHEN 4 THEN ANAL_T4
                 WHEN 5 THEN ANAL_T5 WHEN 6 THEN ANAL_T6 WHEN 7 THEN ANAL_T7 WHEN 8 THEN ANAL_T8 WHEN 9 THEN ANAL_T9 END, '') = ''
ORDER BY JRNAL_NO, JRNAL_LINE;
GO
