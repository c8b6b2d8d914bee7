-- What the mail server (006) needs beyond 005_ARM/db/schema.sql. Load it after schema.sql:
--   psql -h 127.0.0.1 -U postgres -d arm -f 006_MailServerParser/db/mail.sql
-- Safe to load again.
SET client_min_messages = warning;

-- The makets (ms_maket.idmaket is the number the mail server picks its parser by).
INSERT INTO ms_maket (idmaket, maketname) VALUES (1, '30817'), (2, '30900'), (3, '30700 journal'),
  (4, 'xlsx report'), (5, 'Datahub xls'), (6, 'Moldova RB'), (7, 'Moldova xls'), (9, '30817P')
  ON CONFLICT DO NOTHING;

-- The maket settings of a task; an empty one takes the common maket default of the configuration.
ALTER TABLE ms_tasks ADD COLUMN IF NOT EXISTS objectid varchar(255),
  ADD COLUMN IF NOT EXISTS datemask varchar(50), ADD COLUMN IF NOT EXISTS numbermask varchar(50),
  ADD COLUMN IF NOT EXISTS decseparator char(1), ADD COLUMN IF NOT EXISTS zerovalue varchar(50),
  ADD COLUMN IF NOT EXISTS nullvalue varchar(50), ADD COLUMN IF NOT EXISTS drmask varchar(50),
  ADD COLUMN IF NOT EXISTS filemask varchar(255), ADD COLUMN IF NOT EXISTS finalcr integer,
  ADD COLUMN IF NOT EXISTS finalcolon integer, ADD COLUMN IF NOT EXISTS rawidasgroupid integer,
  ADD COLUMN IF NOT EXISTS isforecast integer, ADD COLUMN IF NOT EXISTS without4950hh integer,
  ADD COLUMN IF NOT EXISTS h25atnaturalposition integer, ADD COLUMN IF NOT EXISTS sendfulldataonly integer,
  ADD COLUMN IF NOT EXISTS isfiderlistfromrp integer, ADD COLUMN IF NOT EXISTS uppdstep integer DEFAULT 0,
  ADD COLUMN IF NOT EXISTS energyunit integer DEFAULT 0;

-- The channel of a task's feeder and its code in the maket.
ALTER TABLE ms_mailfiders ADD COLUMN IF NOT EXISTS dr integer DEFAULT 1,
  ADD COLUMN IF NOT EXISTS codeinmaket varchar(50);

-- Archive of makets: values kept for checking (stage 24) and values sent (stage 25).
CREATE TABLE IF NOT EXISTS ms_arcdata (idfiders integer NOT NULL, dr integer NOT NULL, dt timestamp NOT NULL,
  stage integer NOT NULL, state integer, codeinmaket varchar(50), vals text, dtsave timestamp,
  PRIMARY KEY (idfiders, dr, dt, stage));

-- Reports of the report maket: template file or template kept here, sheet, parameters.
ALTER TABLE rt_report ADD COLUMN IF NOT EXISTS r_name varchar(255), ADD COLUMN IF NOT EXISTS r_file varchar(1024),
  ADD COLUMN IF NOT EXISTS r_xls integer, ADD COLUMN IF NOT EXISTS r_page integer DEFAULT 1,
  ADD COLUMN IF NOT EXISTS choose_fiders integer DEFAULT 0;
CREATE TABLE IF NOT EXISTS rt_reportxls (id integer PRIMARY KEY, data bytea, sha1 varchar(40));
CREATE TABLE IF NOT EXISTS rt_reportparam (r_id integer, name varchar(50), sqltext text, sortnum integer DEFAULT 0);

