-- Catálogo ActivosFijos.Data del programa.
IF DB_ID('ActivosFijos.Data') IS NULL CREATE DATABASE [ActivosFijos.Data];
GO
USE [ActivosFijos.Data];
GO
