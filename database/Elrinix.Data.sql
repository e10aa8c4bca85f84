-- Catálogo Elrinix.Data del programa.
IF DB_ID('Elrinix.Data') IS NULL CREATE DATABASE [Elrinix.Data];
GO
USE [Elrinix.Data];
GO
-- Unidades de negocio cuyos códigos están en @pais (los del usuario, separados por ", ").
CREATE PROCEDURE sp_CUni_Unidades @pais nvarchar(500)
AS
SELECT BU_ID AS BuId, BU_CODE AS BuCode, BU_NAME AS BuName, concat(BU_CODE, ' - ', BU_NAME) AS BuNameConcat
FROM SunSystemsData.dbo.BUSINESS_UNIT
WHERE concat(', ', @pais, ', ') LIKE concat('%, ', BU_CODE, ', %')
ORDER BY BU_CODE;
GO
-- Datos de la unidad de negocio.
CREATE PROCEDURE sp_CUni_UnidadDatos @unidad nvarchar(5)
AS
SELECT BU_ID AS BuId, BU_CODE AS BuCode, BU_NAME AS BuName, NIT AS BuNit, TELEFONO AS BuTel, DIRECCION AS BuDir, CIUDAD AS BuCiudad, PAIS AS BuPais
FROM SunSystemsData.dbo.BUSINESS_UNIT
WHERE BU_CODE = @unidad;
GO
