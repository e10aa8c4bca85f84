-- Catálogo de cuentas ([BD] auth): tablas de ASP.NET Core Identity para Usuario, roles, países y la
-- llamada al servicio de seguridad de SunSystems Connect.
IF DB_ID('Auth.Data') IS NULL CREATE DATABASE [Auth.Data];
GO
USE [Auth.Data];
GO
CREATE TABLE AspNetUsers (
    Id nvarchar(450) NOT NULL PRIMARY KEY,
    UserName nvarchar(256) NULL,
    NormalizedUserName nvarchar(256) NULL UNIQUE,
    Email nvarchar(256) NULL,
    NormalizedEmail nvarchar(256) NULL,
    EmailConfirmed bit NOT NULL,
    PasswordHash nvarchar(max) NULL,
    SecurityStamp nvarchar(max) NULL,
    ConcurrencyStamp nvarchar(max) NULL,
    PhoneNumber nvarchar(max) NULL,
    PhoneNumberConfirmed bit NOT NULL,
    TwoFactorEnabled bit NOT NULL,
    LockoutEnd datetimeoffset NULL,
    LockoutEnabled bit NOT NULL,
    AccessFailedCount int NOT NULL,
    NombreUsuario nvarchar(max) NULL,
    PaisUsuario nvarchar(max) NULL,
    EstadoUsuario int NULL,
    BorradoUsuario int NULL
);
CREATE TABLE AspNetRoles (
    Id nvarchar(450) NOT NULL PRIMARY KEY,
    Name nvarchar(256) NULL,
    NormalizedName nvarchar(256) NULL UNIQUE,
    ConcurrencyStamp nvarchar(max) NULL
);
CREATE TABLE AspNetUserRoles (
    UserId nvarchar(450) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    RoleId nvarchar(450) NOT NULL REFERENCES AspNetRoles (Id) ON DELETE CASCADE,
    PRIMARY KEY (UserId, RoleId)
);
CREATE TABLE AspNetUserClaims (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId nvarchar(450) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    ClaimType nvarchar(max) NULL,
    ClaimValue nvarchar(max) NULL
);
CREATE TABLE AspNetUserLogins (
    LoginProvider nvarchar(450) NOT NULL,
    ProviderKey nvarchar(450) NOT NULL,
    ProviderDisplayName nvarchar(max) NULL,
    UserId nvarchar(450) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    PRIMARY KEY (LoginProvider, ProviderKey)
);
CREATE TABLE AspNetUserTokens (
    UserId nvarchar(450) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    LoginProvider nvarchar(450) NOT NULL,
    Name nvarchar(450) NOT NULL,
    Value nvarchar(max) NULL,
    PRIMARY KEY (UserId, LoginProvider, Name)
);
CREATE TABLE AspNetRoleClaims (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    RoleId nvarchar(450) NOT NULL REFERENCES AspNetRoles (Id) ON DELETE CASCADE,
    ClaimType nvarchar(max) NULL,
    ClaimValue nvarchar(max) NULL
);
CREATE TABLE AspNetPaises (
    IdPais int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NombrePais nvarchar(100) NOT NULL,
    CodigoPais nvarchar(10) NOT NULL,
    Unidades nvarchar(200) NOT NULL
);
INSERT INTO AspNetRoles (Id, Name, NormalizedName, ConcurrencyStamp) VALUES
    ('1', 'Administrador', 'ADMINISTRADOR', '1'),
    ('2', 'Tesoreria', 'TESORERIA', '2'),
    ('3', 'Compras', 'COMPRAS', '3'),
    ('4', 'Contabilidad', 'CONTABILIDAD', '4');
-- Unidades: los códigos de las unidades de negocio del país, separados por ", ".
INSERT INTO AspNetPaises (NombrePais, CodigoPais, Unidades) VALUES
    ('Colombia', 'CO', 'FA1, CO1, CO2, CL1, NI1, MG1, MG2'),
    ('Perú', 'PE', 'PE1'),
    ('Ecuador', 'EC', 'EC1');
GO
-- Llamada HTTP al servicio de SunSystems Connect con automatización OLE (sp_OA*): Status 1 cuando el
-- servicio responde bien, con su respuesta (el token); si no, 0 con el texto de la falla.
CREATE PROCEDURE sp_CCue_CuentasWebService @Url nvarchar(500), @HttpMethod nvarchar(10), @SoapAction nvarchar(100), @Payload nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @obj int, @estadoHttp int, @respuesta nvarchar(max), @xml xml;
    DECLARE @texto TABLE (t nvarchar(max));
    EXEC sp_OACreate 'MSXML2.ServerXMLHTTP.6.0', @obj OUT;
    EXEC sp_OAMethod @obj, 'open', NULL, 'POST', @Url, 'false';
    EXEC sp_OAMethod @obj, 'setRequestHeader', NULL, 'Content-Type', 'text/xml; charset=utf-8';
    EXEC sp_OAMethod @obj, 'setRequestHeader', NULL, 'SOAPAction', @SoapAction;
    EXEC sp_OAMethod @obj, 'send', NULL, @Payload;
    EXEC sp_OAGetProperty @obj, 'status', @estadoHttp OUT;
    INSERT INTO @texto EXEC sp_OAGetProperty @obj, 'responseText';
    EXEC sp_OADestroy @obj;
    SELECT @respuesta = t FROM @texto;
    SET @xml = CAST(REPLACE(@respuesta, 'encoding="utf-8"', '') AS xml);
    SELECT CASE WHEN @estadoHttp = 200 THEN 1 ELSE 0 END AS Status,
           CASE WHEN @estadoHttp = 200 THEN @xml.value('(//*[local-name()="response"])[1]', 'nvarchar(max)')
                ELSE @xml.value('(//*[local-name()="faultstring"])[1]', 'nvarchar(max)') END AS Respuesta;
END
GO
