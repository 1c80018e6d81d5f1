-- Stand-in for SQL Server: a sample database with the version rows and version functions that the form reads.
CREATE SCHEMA dbo;
CREATE TABLE dbo.BP (Vart varchar(50), Kam int, DVersija varchar(50), DVersijaP varchar(50), PakeitVersija varchar(50), PataisymuVersija varchar(50));
INSERT INTO dbo.BP VALUES ('dbo', 1, '4.0.120', '4.0.120.3', '57', '12');
CREATE TABLE dbo.BPPA (Vart varchar(50), DVersija varchar(50), Sodra varchar(50), PataisymuVersija varchar(50));
INSERT INTO dbo.BPPA VALUES ('dbo', '2.4.1', '31', '5');
CREATE FUNCTION dbo.RSExpList(OUT rsExpConsoleVersija varchar) LANGUAGE sql AS $$ SELECT '1.3.0.0'::varchar $$;
CREATE FUNCTION dbo.IMASVersija(OUT T varchar) LANGUAGE sql AS $$ SELECT '2.1.0.0'::varchar $$;
CREATE FUNCTION dbo.PrExtVersija(OUT V varchar, OUT InfoMsg varchar) LANGUAGE sql AS $$ SELECT '3.0.5.0'::varchar, ''::varchar $$;
