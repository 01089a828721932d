-- Stand-in for the parts of Oracle's data dictionary and built-ins the project's SQL reads, loaded
-- by oracle.sh into each schema of the stand-in server (MariaDB, sql_mode=ORACLE) before the
-- other *.sql files here. Objects are named in upper case, as Oracle lists them.
DELIMITER $$

-- TRUNC(date): the date at midnight ("trunc(DATA) = trunc(SYSDATE)").
CREATE OR REPLACE FUNCTION TRUNC(d DATE) RETURN DATE AS
BEGIN
  RETURN DATE(d);
END;
$$

-- SYS_CONTEXT('USERENV', 'SID'): the session's number, as v$session lists it.
CREATE OR REPLACE FUNCTION SYS_CONTEXT(espaco VARCHAR2, parametro VARCHAR2) RETURN VARCHAR2 AS
BEGIN
  IF UPPER(espaco) = 'USERENV' AND UPPER(parametro) = 'SID' THEN
    RETURN CONNECTION_ID();
  END IF;
  RETURN NULL;
END;
$$

DELIMITER ;

-- The database links of the schema: none exist here.
CREATE TABLE IF NOT EXISTS USER_DB_LINKS (
  DB_LINK VARCHAR2(128),
  USERNAME VARCHAR2(128),
  HOST VARCHAR2(2000),
  CREATED DATE
);

-- The schema's tables, views, sequences, procedures, functions, packages and package bodies.
-- MariaDB keeps no compile state: every object is VALID.
CREATE OR REPLACE VIEW USER_OBJECTS AS
SELECT UPPER(TABLE_NAME) OBJECT_NAME,
       CASE TABLE_TYPE WHEN 'VIEW' THEN 'VIEW' WHEN 'SEQUENCE' THEN 'SEQUENCE' ELSE 'TABLE' END OBJECT_TYPE,
       'VALID' STATUS,
       CREATE_TIME CREATED,
       NVL(UPDATE_TIME, CREATE_TIME) LAST_DDL_TIME
  FROM information_schema.TABLES
 WHERE TABLE_SCHEMA = DATABASE()
   AND UPPER(TABLE_NAME) NOT IN ('USER_DB_LINKS', 'USER_OBJECTS', 'V$SESSION')
UNION ALL
SELECT UPPER(ROUTINE_NAME), ROUTINE_TYPE, 'VALID', CREATED, LAST_ALTERED
  FROM information_schema.ROUTINES
 WHERE ROUTINE_SCHEMA = DATABASE()
   AND UPPER(ROUTINE_NAME) NOT IN ('TRUNC', 'SYS_CONTEXT');

-- The server's sessions (read with the caller's rights, so USER and HOST are the sessions' own).
-- MariaDB does not know the client program's name: PROGRAM stays null.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW V$SESSION AS
SELECT ID SID,
       UPPER(USER) USERNAME,
       UPPER(DB) SCHEMANAME,
       CASE COMMAND WHEN 'Sleep' THEN 'INACTIVE' ELSE 'ACTIVE' END STATUS,
       HOST MACHINE,
       CAST(NULL AS VARCHAR2(64)) PROGRAM
  FROM information_schema.PROCESSLIST;
