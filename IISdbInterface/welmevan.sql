-- 主机大师面板数据库（DBOperation读写的welmevan_*表）
CREATE TABLE welmevan_host (id INTEGER PRIMARY KEY, iisid TEXT, comm TEXT);
CREATE TABLE welmevan_system (id INTEGER PRIMARY KEY, wwwroot TEXT, root TEXT, defaultdoc TEXT, sqlinstance TEXT, sqlpath TEXT);
INSERT INTO welmevan_system (id) VALUES (1);
CREATE TABLE welmevan_pool (poolName TEXT, pool32 TEXT, aspnet TEXT);
CREATE TABLE welmevan_php (phpVer TEXT, phpPath TEXT);
CREATE TABLE welmevan_mysql ("database" TEXT);
CREATE TABLE welmevan_sqlserver ("database" TEXT);
