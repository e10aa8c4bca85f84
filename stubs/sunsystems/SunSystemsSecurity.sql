-- Stand-in: tabla de usuarios del catálogo SunSystemsSecurity del ERP ([MIGRAR] tabla = SSUSERS), con
-- unos usuarios de ejemplo (uno borrado y uno bloqueado). Las contraseñas están en ssc-usuarios.txt.
IF DB_ID('SunSystemsSecurity') IS NULL CREATE DATABASE [SunSystemsSecurity];
GO
USE [SunSystemsSecurity];
GO
CREATE TABLE SSUSERS (
    NAME nvarchar(30) NOT NULL PRIMARY KEY,
    FULL_NAME nvarchar(100) NULL,
    EMAIL nvarchar(100) NULL,
    DELETED int NOT NULL,
    LOCKED int NOT NULL
);
INSERT INTO SSUSERS (NAME, FULL_NAME, EMAIL, DELETED, LOCKED) VALUES
    ('ADMIN', 'Administrador JalnoVo', 'admin@jalnovo.local', 0, 0),
    ('MPEREZ', 'María Pérez', 'mperez@jalnovo.local', 0, 0),
    ('JGOMEZ', 'Jorge Gómez', 'jgomez@jalnovo.local', 0, 0),
    ('BORRADO', 'Usuario Borrado', 'borrado@jalnovo.local', 1, 0),
    ('BLOQUEADO', 'Usuario Bloqueado', 'bloqueado@jalnovo.local', 0, 1);
GO
