-- Catálogo Elrinix.Data del programa.
IF DB_ID('Elrinix.Data') IS NULL CREATE DATABASE [Elrinix.Data];
GO
USE [Elrinix.Data];
GO
