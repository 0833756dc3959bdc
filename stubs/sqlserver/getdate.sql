-- SQL Server's GETDATE(), which ActualizaLinhasContagem calls, for the MariaDB stand-in.
CREATE FUNCTION GETDATE() RETURNS datetime RETURN NOW();
