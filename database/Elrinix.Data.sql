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
-- Archivos planos de los bancos: un maestro por archivo (unidad, marcador de pago que paga, cuenta dispersora
-- CodigoDetalleBanco y SubCodigoBanco, que nombra el archivo) y sus campos. TipoCampoDetails: CABECERA, DETALLE
-- o PIE. TablaValorCampoDetails: FIJO (el valor es ValorCampoDetails), MOVIMIENTO (ValorCampoDetails nombra un
-- dato del pago; en el pie, ValorPago es la suma) o PARAMETRO (ValorCampoDetails nombra un parámetro del
-- procedimiento). Cada valor se rellena con RellenoCampoDetails hasta LongCampoDetails, justificado a la
-- izquierda (I) o a la derecha (D); el que es más largo se corta. Los valores van sin separador decimal (x 100).
CREATE TABLE MasterPlano (
    IdPlano int NOT NULL PRIMARY KEY,
    NombrePlano nvarchar(100) NOT NULL,
    Unidad nvarchar(5) NOT NULL,
    Marcador nvarchar(15) NOT NULL,
    CodigoDetalleBanco nvarchar(10) NOT NULL,
    SubCodigoBanco nvarchar(10) NOT NULL
);
CREATE TABLE DetailsPlano (
    IdDetails int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdPlano int NOT NULL REFERENCES MasterPlano (IdPlano),
    NombreCampoDetails nvarchar(50) NOT NULL,
    TipoCampoDetails nvarchar(10) NOT NULL,
    TablaValorCampoDetails nvarchar(20) NOT NULL,
    ValorCampoDetails nvarchar(50) NULL,
    PosIniCampoDetails int NOT NULL,
    PosFinalCampoDetails int NOT NULL,
    LongCampoDetails int NOT NULL,
    JustifCampoDetails nvarchar(1) NOT NULL,
    RellenoCampoDetails nvarchar(1) NOT NULL
);
INSERT INTO MasterPlano (IdPlano, NombrePlano, Unidad, Marcador, CodigoDetalleBanco, SubCodigoBanco) VALUES
    (1, 'Banco Andino - Pago a Proveedores', 'CO1', 'PP01', 'BA01', 'PAB'),
    (2, 'Banco Caribe - Pago a Proveedores', 'CO2', 'PC01', 'BC01', 'PCA');
INSERT INTO DetailsPlano (IdPlano, NombreCampoDetails, TipoCampoDetails, TablaValorCampoDetails, ValorCampoDetails, PosIniCampoDetails, PosFinalCampoDetails, LongCampoDetails, JustifCampoDetails, RellenoCampoDetails) VALUES
    (1, 'Tipo de registro', 'CABECERA', 'FIJO', '1', 1, 1, 1, 'I', ' '),
    (1, 'NIT pagador', 'CABECERA', 'PARAMETRO', 'nit', 2, 16, 15, 'D', '0'),
    (1, 'Código banco pagador', 'CABECERA', 'PARAMETRO', 'codigoBanco', 17, 20, 4, 'D', '0'),
    (1, 'Cuenta pagadora', 'CABECERA', 'PARAMETRO', 'cuentaBanco', 21, 37, 17, 'D', '0'),
    (1, 'Fecha de pago', 'CABECERA', 'PARAMETRO', 'fechaPagoWeb', 38, 45, 8, 'I', ' '),
    (1, 'Tipo de registro', 'DETALLE', 'FIJO', '2', 1, 1, 1, 'I', ' '),
    (1, 'NIT beneficiario', 'DETALLE', 'MOVIMIENTO', 'IdNitCC', 2, 16, 15, 'D', '0'),
    (1, 'Nombre beneficiario', 'DETALLE', 'MOVIMIENTO', 'Beneficiario', 17, 46, 30, 'I', ' '),
    (1, 'Banco destino', 'DETALLE', 'MOVIMIENTO', 'CodigoBanco', 47, 50, 4, 'D', '0'),
    (1, 'Cuenta destino', 'DETALLE', 'MOVIMIENTO', 'NumeroCuentaBanco', 51, 67, 17, 'D', '0'),
    (1, 'Tipo de cuenta', 'DETALLE', 'MOVIMIENTO', 'TipoCuentaBanco', 68, 68, 1, 'I', ' '),
    (1, 'Valor', 'DETALLE', 'MOVIMIENTO', 'ValorPago', 69, 85, 17, 'D', '0'),
    (1, 'Referencia', 'DETALLE', 'MOVIMIENTO', 'NumFactura', 86, 97, 12, 'I', ' '),
    (1, 'Tipo de registro', 'PIE', 'FIJO', '3', 1, 1, 1, 'I', ' '),
    (1, 'Cantidad de registros', 'PIE', 'PARAMETRO', 'cantRegistros', 2, 7, 6, 'D', '0'),
    (1, 'Valor total', 'PIE', 'MOVIMIENTO', 'ValorPago', 8, 24, 17, 'D', '0'),
    (1, 'Fecha de pago', 'PIE', 'PARAMETRO', 'fechaPagoWeb', 25, 32, 8, 'I', ' '),
    (2, 'NIT beneficiario', 'DETALLE', 'MOVIMIENTO', 'IdNitCC', 1, 12, 12, 'I', ' '),
    (2, 'Cuenta destino', 'DETALLE', 'MOVIMIENTO', 'NumeroCuentaBanco', 13, 28, 16, 'I', ' '),
    (2, 'Valor', 'DETALLE', 'MOVIMIENTO', 'ValorPago', 29, 43, 15, 'D', ' '),
    (2, 'Divisa', 'DETALLE', 'MOVIMIENTO', 'Divisa', 44, 46, 3, 'I', ' ');
GO
-- Las tablas del ERP son de cada unidad (<UNIDAD>_...): sin SQL dinámico, los procedimientos que las leen unen
-- las de las unidades con dispersión de fondos (CO1, CO2) y se quedan con las de @unidad.
-- Bancos con cuentas activas de la unidad a nombre de su NIT.
CREATE PROCEDURE sp_CUni_UnidadBanco @unidad nvarchar(5), @nit nvarchar(20)
AS
WITH Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_BANK_ACCNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_BANK_ACCNT WHERE @unidad = 'CO2'),
Bancos AS (
    SELECT * FROM SunSystemsData.dbo.CO1_BANK WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_BANK WHERE @unidad = 'CO2')
SELECT DISTINCT b.BANK_CODE AS IdBanco, b.ACH_CODE AS CodigoBanco, b.NAME AS NombreBanco, b.NAME AS NombreCuentaBanco
FROM Cuentas c JOIN Bancos b ON b.BANK_CODE = c.BANK_CODE
WHERE c.NIT = @nit AND c.STATUS = 'A'
ORDER BY NombreBanco;
GO
-- Cuentas activas de la unidad en el banco @idBanco.
CREATE PROCEDURE sp_CUni_UnidadBancoCuenta @unidad nvarchar(5), @idBanco nvarchar(10)
AS
WITH Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_BANK_ACCNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_BANK_ACCNT WHERE @unidad = 'CO2'),
Bancos AS (
    SELECT * FROM SunSystemsData.dbo.CO1_BANK WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_BANK WHERE @unidad = 'CO2')
SELECT b.BANK_CODE AS IdBanco, c.BANK_DETAIL_CODE AS CodigoDetalleBanco, b.ACH_CODE AS CodigoBanco, c.SUB_CODE AS SubCodigoBanco,
    b.NAME AS NombreBanco, c.ACCNT_NO AS NumeroCuentaBanco, c.ACCNT_TYPE AS TipoCuentaBanco, c.ACCNT_NAME AS NombreCuentaBanco, c.BRANCH AS SucursalBanco
FROM Cuentas c JOIN Bancos b ON b.BANK_CODE = c.BANK_CODE
WHERE c.BANK_CODE = @idBanco AND c.STATUS = 'A'
ORDER BY c.BANK_DETAIL_CODE;
GO
-- Pagos abiertos de la unidad (créditos sin pagar del mayor) con marcador: el código de la dimensión de análisis
-- @dimension (columna ANAL_T<n> del mayor) que existe en los códigos de análisis de esa dimensión.
CREATE PROCEDURE sp_CMov_Movimientos @unidad nvarchar(5), @dimension nvarchar(2)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ACNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ACNT WHERE @unidad = 'CO2'),
Direcciones AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ADDR WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ADDR WHERE @unidad = 'CO2'),
Marcadores AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ANL_CODE WHERE @unidad = 'CO1' AND ANL_CAT_ID = @dimension
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ANL_CODE WHERE @unidad = 'CO2' AND ANL_CAT_ID = @dimension),
Pagos AS (
    SELECT l.JRNL_NO, l.JRNL_LINE, l.ACCNT_CODE AS IdNitCCTercero, c.DESCR AS NombreTercero, d.NIT AS IdNitCC, d.NAME AS Beneficiario,
        concat(l.JRNL_NO, '-', l.JRNL_LINE) AS IdMovimiento, l.OTHER_AMT AS ValorPago, l.TREFERENCE AS NumFactura, l.DESCRIPTN AS Descripcion,
        CAST(l.TRANS_DATE AS nvarchar(10)) AS FechaIngreso, m.ANL_CODE AS MarcadorAsignado, m.NAME AS MarcadorNombre, m.ANL_CODE AS MarcadorCodigo,
        concat(m.ANL_CODE, ' - ', m.NAME) AS MarcadorCodigoNombre, l.CONV_CODE AS Divisa
    FROM Mayor l
    JOIN Cuentas c ON c.ACNT_CODE = l.ACCNT_CODE
    LEFT JOIN Direcciones d ON d.ADDR_CODE = c.ADDR_CODE
    JOIN Marcadores m ON m.ANL_CODE = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2 WHEN '3' THEN l.ANAL_T3
        WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8 WHEN '9' THEN l.ANAL_T9 END
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A')
SELECT IdNitCCTercero, NombreTercero, IdNitCC, Beneficiario, IdMovimiento, ValorPago, NumFactura, Descripcion, FechaIngreso,
    MarcadorAsignado, MarcadorNombre, MarcadorCodigo, MarcadorCodigoNombre, Divisa
FROM Pagos
ORDER BY IdNitCCTercero, JRNL_NO, JRNL_LINE;
GO
-- Los pagos de sp_CMov_Movimientos sumados por tercero y divisa.
CREATE PROCEDURE sp_CMov_MovimientosResumidos @unidad nvarchar(5), @dimension nvarchar(2)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ACNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ACNT WHERE @unidad = 'CO2'),
Direcciones AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ADDR WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ADDR WHERE @unidad = 'CO2'),
Marcadores AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ANL_CODE WHERE @unidad = 'CO1' AND ANL_CAT_ID = @dimension
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ANL_CODE WHERE @unidad = 'CO2' AND ANL_CAT_ID = @dimension),
Pagos AS (
    SELECT l.ACCNT_CODE AS IdNitCCTercero, c.DESCR AS NombreTercero, d.NIT AS IdNitCC, d.NAME AS Beneficiario, l.OTHER_AMT AS ValorPago, l.CONV_CODE AS Divisa
    FROM Mayor l
    JOIN Cuentas c ON c.ACNT_CODE = l.ACCNT_CODE
    LEFT JOIN Direcciones d ON d.ADDR_CODE = c.ADDR_CODE
    JOIN Marcadores m ON m.ANL_CODE = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2 WHEN '3' THEN l.ANAL_T3
        WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8 WHEN '9' THEN l.ANAL_T9 END
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A')
SELECT IdNitCCTercero, NombreTercero, IdNitCC, Beneficiario, Divisa, CAST(sum(ValorPago) AS decimal(18,2)) AS ValorPago
FROM Pagos
GROUP BY IdNitCCTercero, NombreTercero, IdNitCC, Beneficiario, Divisa
ORDER BY IdNitCCTercero, Divisa;
GO
-- Los pagos de sp_CMov_Movimientos de un tercero (su NIT o su cuenta) en una divisa.
CREATE PROCEDURE sp_CMov_MovimientosDetallados @unidad nvarchar(5), @nit nvarchar(20), @dimension nvarchar(2), @divisa nvarchar(5)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ACNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ACNT WHERE @unidad = 'CO2'),
Direcciones AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ADDR WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ADDR WHERE @unidad = 'CO2'),
Marcadores AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ANL_CODE WHERE @unidad = 'CO1' AND ANL_CAT_ID = @dimension
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ANL_CODE WHERE @unidad = 'CO2' AND ANL_CAT_ID = @dimension),
Pagos AS (
    SELECT l.JRNL_NO, l.JRNL_LINE, l.ACCNT_CODE AS IdNitCCTercero, c.DESCR AS NombreTercero, d.NIT AS IdNitCC, d.NAME AS Beneficiario,
        concat(l.JRNL_NO, '-', l.JRNL_LINE) AS IdMovimiento, l.OTHER_AMT AS ValorPago, l.TREFERENCE AS NumFactura, l.DESCRIPTN AS Descripcion,
        CAST(l.TRANS_DATE AS nvarchar(10)) AS FechaIngreso, m.ANL_CODE AS MarcadorAsignado, m.NAME AS MarcadorNombre, m.ANL_CODE AS MarcadorCodigo,
        concat(m.ANL_CODE, ' - ', m.NAME) AS MarcadorCodigoNombre, l.CONV_CODE AS Divisa
    FROM Mayor l
    JOIN Cuentas c ON c.ACNT_CODE = l.ACCNT_CODE
    LEFT JOIN Direcciones d ON d.ADDR_CODE = c.ADDR_CODE
    JOIN Marcadores m ON m.ANL_CODE = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2 WHEN '3' THEN l.ANAL_T3
        WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8 WHEN '9' THEN l.ANAL_T9 END
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A')
SELECT IdNitCCTercero, NombreTercero, IdNitCC, Beneficiario, IdMovimiento, ValorPago, NumFactura, Descripcion, FechaIngreso,
    MarcadorAsignado, MarcadorNombre, MarcadorCodigo, MarcadorCodigoNombre, Divisa
FROM Pagos
WHERE (IdNitCC = @nit OR IdNitCCTercero = @nit) AND Divisa = @divisa
ORDER BY MarcadorCodigo, JRNL_NO, JRNL_LINE;
GO
-- Validación de terceros para los planos elegidos (@planos: sus SubCodigoBanco separados por ","): una fila por
-- tercero con pagos en los marcadores de esos planos; ERROR si le falta el banco o el número de cuenta.
CREATE PROCEDURE sp_CMov_MovimientosLogs @unidad nvarchar(5), @dimension nvarchar(2), @planos nvarchar(500)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ACNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ACNT WHERE @unidad = 'CO2'),
Direcciones AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ADDR WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ADDR WHERE @unidad = 'CO2'),
Marcadores AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ANL_CODE WHERE @unidad = 'CO1' AND ANL_CAT_ID = @dimension
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ANL_CODE WHERE @unidad = 'CO2' AND ANL_CAT_ID = @dimension),
Terceros AS (
    SELECT DISTINCT l.ACCNT_CODE AS IdNitCCTercero, c.DESCR AS NombreTercero, d.BANK_CODE AS BancoTercero, d.BANK_ACCNT_NO AS CuentaTercero
    FROM Mayor l
    JOIN Cuentas c ON c.ACNT_CODE = l.ACCNT_CODE
    LEFT JOIN Direcciones d ON d.ADDR_CODE = c.ADDR_CODE
    JOIN Marcadores m ON m.ANL_CODE = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2 WHEN '3' THEN l.ANAL_T3
        WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8 WHEN '9' THEN l.ANAL_T9 END
    JOIN MasterPlano p ON p.Unidad = @unidad AND p.Marcador = m.ANL_CODE AND concat(',', @planos, ',') LIKE concat('%,', p.SubCodigoBanco, ',%')
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A')
SELECT ROW_NUMBER() OVER (ORDER BY IdNitCCTercero) AS IdLog, 'Tercero' AS TipoLog, concat(IdNitCCTercero, ' - ', NombreTercero) AS TerceroLog,
    'Datos bancarios del tercero' AS TituloLog, 'Direcciones' AS SunSystemsFormulario, 'Banco / Número de cuenta' AS SunSystemsCampo,
    CASE WHEN isnull(BancoTercero, '') = '' OR isnull(CuentaTercero, '') = '' THEN 'ERROR' ELSE 'OK' END AS EstadoLog,
    CASE WHEN isnull(BancoTercero, '') = '' OR isnull(CuentaTercero, '') = '' THEN 'Falta el banco o el número de cuenta del tercero'
        ELSE 'Datos bancarios completos' END AS MensajeLog
FROM Terceros
ORDER BY IdNitCCTercero;
GO
-- Cabecera del plano @codigoPlano: sus campos CABECERA con los valores fijos o de los parámetros.
CREATE PROCEDURE sp_CPla_PlanoCabecera @unidad nvarchar(5), @nit nvarchar(20), @codigoBanco nvarchar(10), @cuentaBanco nvarchar(30), @fechaPagoWeb nvarchar(20), @codigoPlano int
AS
WITH Valores AS (
    SELECT PosIniCampoDetails, LongCampoDetails, JustifCampoDetails, RellenoCampoDetails,
        CASE TablaValorCampoDetails WHEN 'FIJO' THEN ValorCampoDetails
            ELSE CASE ValorCampoDetails WHEN 'nit' THEN @nit WHEN 'codigoBanco' THEN @codigoBanco WHEN 'cuentaBanco' THEN @cuentaBanco
                WHEN 'fechaPagoWeb' THEN @fechaPagoWeb END END AS Valor
    FROM DetailsPlano
    WHERE IdPlano = @codigoPlano AND TipoCampoDetails = 'CABECERA'),
Campos AS (
    SELECT PosIniCampoDetails,
        CASE JustifCampoDetails WHEN 'D' THEN right(concat(replicate(RellenoCampoDetails, LongCampoDetails), Valor), LongCampoDetails)
            ELSE left(concat(Valor, replicate(RellenoCampoDetails, LongCampoDetails)), LongCampoDetails) END AS Campo
    FROM Valores)
SELECT STRING_AGG(Campo, '') WITHIN GROUP (ORDER BY PosIniCampoDetails) AS Cadena
FROM Campos;
GO
-- Una línea por pago abierto con el marcador @marks: los campos DETALLE del plano @codigoPlano, en orden de posición.
CREATE PROCEDURE sp_CPla_PlanoDetalles @unidad nvarchar(5), @marks nvarchar(15), @dimension nvarchar(2), @codigoPlano int, @empresa nvarchar(10)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Cuentas AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ACNT WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ACNT WHERE @unidad = 'CO2'),
Direcciones AS (
    SELECT * FROM SunSystemsData.dbo.CO1_ADDR WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_ADDR WHERE @unidad = 'CO2'),
Bancos AS (
    SELECT * FROM SunSystemsData.dbo.CO1_BANK WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_BANK WHERE @unidad = 'CO2'),
Pagos AS (
    SELECT l.JRNL_NO, l.JRNL_LINE, d.NIT AS IdNitCC, d.NAME AS Beneficiario, b.ACH_CODE AS CodigoBanco, d.BANK_ACCNT_NO AS NumeroCuentaBanco,
        d.BANK_ACCNT_TYPE AS TipoCuentaBanco, CAST(CAST(round(l.OTHER_AMT * 100, 0) AS bigint) AS nvarchar(20)) AS ValorPago, l.TREFERENCE AS NumFactura,
        l.CONV_CODE AS Divisa
    FROM Mayor l
    JOIN Cuentas c ON c.ACNT_CODE = l.ACCNT_CODE
    LEFT JOIN Direcciones d ON d.ADDR_CODE = c.ADDR_CODE
    LEFT JOIN Bancos b ON b.BANK_CODE = d.BANK_CODE
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A' AND @marks = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2
        WHEN '3' THEN l.ANAL_T3 WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8
        WHEN '9' THEN l.ANAL_T9 END),
Valores AS (
    SELECT p.JRNL_NO, p.JRNL_LINE, f.PosIniCampoDetails, f.LongCampoDetails, f.JustifCampoDetails, f.RellenoCampoDetails,
        CASE f.TablaValorCampoDetails WHEN 'FIJO' THEN f.ValorCampoDetails
            WHEN 'PARAMETRO' THEN CASE f.ValorCampoDetails WHEN 'empresa' THEN @empresa END
            ELSE CASE f.ValorCampoDetails WHEN 'IdNitCC' THEN p.IdNitCC WHEN 'Beneficiario' THEN p.Beneficiario WHEN 'CodigoBanco' THEN p.CodigoBanco
                WHEN 'NumeroCuentaBanco' THEN p.NumeroCuentaBanco WHEN 'TipoCuentaBanco' THEN p.TipoCuentaBanco WHEN 'ValorPago' THEN p.ValorPago
                WHEN 'NumFactura' THEN p.NumFactura WHEN 'Divisa' THEN p.Divisa END END AS Valor
    FROM Pagos p JOIN DetailsPlano f ON f.IdPlano = @codigoPlano AND f.TipoCampoDetails = 'DETALLE'),
Campos AS (
    SELECT JRNL_NO, JRNL_LINE, PosIniCampoDetails,
        CASE JustifCampoDetails WHEN 'D' THEN right(concat(replicate(RellenoCampoDetails, LongCampoDetails), Valor), LongCampoDetails)
            ELSE left(concat(Valor, replicate(RellenoCampoDetails, LongCampoDetails)), LongCampoDetails) END AS Campo
    FROM Valores)
SELECT STRING_AGG(Campo, '') WITHIN GROUP (ORDER BY PosIniCampoDetails) AS Cadena
FROM Campos
GROUP BY JRNL_NO, JRNL_LINE
ORDER BY JRNL_NO, JRNL_LINE;
GO
-- Pie del plano @codigoPlano: sus campos PIE; ValorPago es la suma de los pagos abiertos con el marcador @allocation.
CREATE PROCEDURE sp_CPla_PlanoPie @unidad nvarchar(5), @allocation nvarchar(15), @cantRegistros int, @fechaPagoWeb nvarchar(20), @codigoPlano int, @dimension nvarchar(2)
AS
WITH Mayor AS (
    SELECT * FROM SunSystemsData.dbo.CO1_A_SALFLDG WHERE @unidad = 'CO1'
    UNION ALL SELECT * FROM SunSystemsData.dbo.CO2_A_SALFLDG WHERE @unidad = 'CO2'),
Total AS (
    SELECT CAST(CAST(round(isnull(sum(OTHER_AMT), 0) * 100, 0) AS bigint) AS nvarchar(20)) AS ValorPago
    FROM Mayor l
    WHERE l.D_C = 'C' AND l.ALLOCATION <> 'A' AND @allocation = CASE @dimension WHEN '0' THEN l.ANAL_T0 WHEN '1' THEN l.ANAL_T1 WHEN '2' THEN l.ANAL_T2
        WHEN '3' THEN l.ANAL_T3 WHEN '4' THEN l.ANAL_T4 WHEN '5' THEN l.ANAL_T5 WHEN '6' THEN l.ANAL_T6 WHEN '7' THEN l.ANAL_T7 WHEN '8' THEN l.ANAL_T8
        WHEN '9' THEN l.ANAL_T9 END),
Valores AS (
    SELECT f.PosIniCampoDetails, f.LongCampoDetails, f.JustifCampoDetails, f.RellenoCampoDetails,
        CASE f.TablaValorCampoDetails WHEN 'FIJO' THEN f.ValorCampoDetails
            WHEN 'PARAMETRO' THEN CASE f.ValorCampoDetails WHEN 'cantRegistros' THEN CAST(@cantRegistros AS nvarchar(10)) WHEN 'fechaPagoWeb' THEN @fechaPagoWeb END
            ELSE CASE f.ValorCampoDetails WHEN 'ValorPago' THEN t.ValorPago END END AS Valor
    FROM DetailsPlano f CROSS JOIN Total t
    WHERE f.IdPlano = @codigoPlano AND f.TipoCampoDetails = 'PIE'),
Campos AS (
    SELECT PosIniCampoDetails,
        CASE JustifCampoDetails WHEN 'D' THEN right(concat(replicate(RellenoCampoDetails, LongCampoDetails), Valor), LongCampoDetails)
            ELSE left(concat(Valor, replicate(RellenoCampoDetails, LongCampoDetails)), LongCampoDetails) END AS Campo
    FROM Valores)
SELECT STRING_AGG(Campo, '') WITHIN GROUP (ORDER BY PosIniCampoDetails) AS Cadena
FROM Campos;
GO
-- Planos de la unidad para la cuenta dispersora @codigoBanco (su CodigoDetalleBanco).
CREATE PROCEDURE sp_CPla_PlanoMaestro @unidad nvarchar(5), @codigoBanco nvarchar(10)
AS
SELECT IdPlano, NombrePlano, Unidad, Marcador, CodigoDetalleBanco, SubCodigoBanco
FROM MasterPlano
WHERE Unidad = @unidad AND CodigoDetalleBanco = @codigoBanco
ORDER BY IdPlano;
GO
