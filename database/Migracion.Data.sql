-- Catálogo Migracion.Data del programa.
IF DB_ID('Migracion.Data') IS NULL CREATE DATABASE [Migracion.Data];
GO
USE [Migracion.Data];
GO
