-- Catálogo Migracion.Data del programa: la lista de las tablas que migra /Migracion (TablasMigracion: el
-- nombre sin el prefijo de la unidad, su categoría "Maestros" o "Movimientos" y el orden) y el historial de
-- las copias de movimientos (HistorialMigracion, que muestra /HistorialMigracion).
IF DB_ID('Migracion.Data') IS NULL CREATE DATABASE [Migracion.Data];
GO
USE [Migracion.Data];
GO
CREATE TABLE TablasMigracion (
    tabla nvarchar(50) NOT NULL PRIMARY KEY,
    categoria nvarchar(20) NOT NULL,
    orden int NOT NULL
);
INSERT INTO TablasMigracion (tabla, categoria, orden) VALUES
    ('ACNT', 'Maestros', 1),
    ('ANL_CODE', 'Maestros', 2),
    ('A_SALFLDG', 'Movimientos', 3);
CREATE TABLE HistorialMigracion (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Fecha datetime NOT NULL,
    Valida nvarchar(10) NULL,
    Tabla nvarchar(128) NULL,
    CantidadOrigen nvarchar(20) NULL,
    CantidadDestino nvarchar(20) NULL,
    CantidadMigrada nvarchar(20) NULL,
    Tiempo nvarchar(50) NULL,
    Mensaje nvarchar(max) NULL,
    UltimoDiario int NOT NULL
);
GO
