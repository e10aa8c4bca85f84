-- Catálogo BusNiif.Data del programa.
IF DB_ID('BusNiif.Data') IS NULL CREATE DATABASE [BusNiif.Data];
GO
USE [BusNiif.Data];
GO
