-- Catálogo Welvilix.Data del programa.
IF DB_ID('Welvilix.Data') IS NULL CREATE DATABASE [Welvilix.Data];
GO
USE [Welvilix.Data];
GO
