-- Database of the suite on PostgreSQL (DB_TYPE PG): tables, views, sequences and server functions
-- that the programs' SQL reads and calls, in their plainest form, and the rows a first start needs.
-- Loaded into an empty database by setup.sh.

-- What the given SQL presumes of the server: day-first date strings ('13.02.2024 10:00:00', the
-- server's datestyle 'ISO, DMY' that setup.sh sets for the whole cluster), varchar compared with
-- integer, round(double precision, int).
CREATE CAST (varchar AS integer) WITH INOUT AS IMPLICIT;
CREATE FUNCTION round(double precision, integer) RETURNS double precision
  LANGUAGE sql IMMUTABLE AS 'select round($1::numeric, $2)::double precision';

-- System, users and rights
CREATE TABLE t_sysparam (idparam integer NOT NULL PRIMARY KEY, paramtype smallint DEFAULT 0,
  paramname varchar(20), val varchar(2048), paramdescr varchar(2048));
CREATE TABLE sqlqry (sql_id integer, sql_type varchar(10), sql_str text);
CREATE TABLE web_users (id integer PRIMARY KEY, un varchar(100), pwd varchar(255), fio varchar(255),
  info varchar(255), grid integer, startdt timestamp, stopdt timestamp, isblocked integer DEFAULT 0,
  dbun varchar(100), dbpwd varchar(255));
CREATE TABLE web_groups (idgr integer PRIMARY KEY, namegr varchar(255));
CREATE TABLE web_userlink (iduser integer, tp integer, idlink integer);
CREATE TABLE web_grouplink (idgr integer, tp integer, idlink integer);
CREATE TABLE t_functree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  parentref integer DEFAULT 0, class varchar(2048), active integer DEFAULT 1);
CREATE TABLE t_update (path text, sha1 text, update_mode integer DEFAULT 0);
CREATE TABLE t_update_b (u_id integer, u_path text, u_mode integer, u_type integer, u_date timestamp, u_text text);
CREATE TABLE d_log (dt timestamp NOT NULL DEFAULT now(), idsession integer NOT NULL DEFAULT 0,
  idports integer NOT NULL DEFAULT 0, idtypemes integer NOT NULL, mes text, val integer,
  iduser integer DEFAULT 0, idapp smallint, host_ip varchar(20), host_name varchar(150));
CREATE INDEX idx_d_log_dt ON d_log (dt);
CREATE TABLE t_user (iduser integer PRIMARY KEY, fio varchar(255));
CREATE TABLE t_userfilter (idfilter integer PRIMARY KEY, filtername varchar(255), filterdata text,
  typetree integer, iduser integer);
CREATE TABLE t_userfilterparam (userid integer, paramname varchar(50), paramdenom varchar(50));
CREATE TABLE sp_filterparam (paramdenom varchar(50), paramname varchar(255), paramtype char(1),
  paramdescr varchar(255), vocabsql text, sortid integer);
CREATE TABLE sp_typenodeparam (paramdenom varchar(50), paramtype varchar(10), nameparam varchar(255), vocsql text);
CREATE TABLE sp_list (denom varchar(50), val varchar(255), name_param varchar(255));

-- Configuration tree, metering points, meters
CREATE TABLE sp_typenode (typedenom varchar(20) PRIMARY KEY, idtype integer, typename varchar(255),
  parenttype varchar(255), typepic text);
CREATE TABLE t_conftree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  objref integer DEFAULT 0, parentref integer DEFAULT 0, sortnum integer DEFAULT 0, etype integer DEFAULT 0);
CREATE INDEX idx_t_conftree_parent ON t_conftree (parentref);
CREATE TABLE t_nodeparam (idnode integer NOT NULL, paramdenom varchar(50) NOT NULL, paramval varchar(2048),
  dateval timestamp, iduser integer, UNIQUE (idnode, paramdenom, dateval));
CREATE TABLE t_fiders (idfiders integer PRIMARY KEY, namefider varchar(255), etype integer DEFAULT 1,
  idtypefider integer DEFAULT 1, eiccode varchar(50), calcdatadr integer, idformula integer,
  data_set timestamp DEFAULT now());
CREATE TABLE t_fidersparam (idfiders integer, paramname varchar(50), val varchar(2048));
CREATE TABLE t_fiderscontroldate (idfiders integer, dt timestamp);
CREATE TABLE t_fiderlink (idmaster integer, idslave integer);
CREATE TABLE t_formula_member (idformula integer, idfiders integer, idmission integer);
CREATE TABLE t_treemembers (idtree integer, idmember integer);
CREATE TABLE t_switchktp (idktp integer, idfider integer, dt timestamp);
CREATE TABLE sp_transparam (idtrans integer, paramdenom varchar(50), paramval varchar(255));
-- koefi/koefu: current and voltage transformer ratios of the installed meter.
CREATE TABLE t_schet (idschet integer PRIMARY KEY, idfiders integer, serial bigint, idtypeschet integer,
  idsubtypeschet integer, idgrcom integer, dt_start timestamp DEFAULT now(), dt_end timestamp,
  drmeter integer DEFAULT 15, descr varchar(255), isactive integer DEFAULT 1, callnum integer,
  passw varchar(50), koefi double precision DEFAULT 1, koefu double precision DEFAULT 1);
CREATE TABLE t_schetparam (idschet integer, paramname varchar(50), val varchar(255));
CREATE TABLE sp_typeschet (idtypeschet integer PRIMARY KEY, nametypeschet varchar(255), nametype varchar(255),
  schetmode integer DEFAULT 0);
CREATE TABLE sp_usertypeschet (idsubtype integer, nametype varchar(255));
CREATE TABLE sp_grcom (idgrcom integer PRIMARY KEY, value integer);
CREATE TABLE gr_descr (idgr integer PRIMARY KEY, namegr varchar(255), islevel integer DEFAULT 0,
  sortnum integer DEFAULT 0, parentref integer DEFAULT 0);
CREATE TABLE gr_sostav (idgr integer, idfiders integer, dr integer);
CREATE TABLE t_channels (noderef integer, paramref integer, dr integer);
CREATE TABLE ibs_company (idcomp integer PRIMARY KEY, namecomp varchar(255), typecomp integer);
CREATE TABLE sp_seasonw (idstree integer PRIMARY KEY, name varchar(255));
CREATE TABLE t_seasonsmonth (idseason integer, idmonth integer);
-- Tariff zones: one row per zone and season of a zone tree (idstree); startw..endw are the
-- half-hour interval numbers (ind) the zone covers.
CREATE TABLE t_zones (idstree integer, idseason integer, idzone integer, namezone varchar(255),
  color integer, startw integer, endw integer);
CREATE TABLE t_calc (idfiders integer, dt timestamp);
CREATE TABLE t_channels_tree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_filltree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_scripttree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_lossestree (idnode integer PRIMARY KEY, namenode varchar(255), objref integer,
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_mailertree (idnode integer PRIMARY KEY, namenode varchar(255), objref integer,
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_trend (idtrend integer PRIMARY KEY, trenddenom varchar(20), trendname varchar(255),
  parentref integer DEFAULT 0);
CREATE TABLE t_fill (idfill integer PRIMARY KEY, noderef integer, typefill integer);
CREATE TABLE t_fillfider (idfill integer, idfiders integer, isactive integer DEFAULT 1);

-- Acquisition: ports, concentrators, remote tasks, mass operations
CREATE TABLE t_reqtree (idnode integer PRIMARY KEY, typenode varchar(20), namenode varchar(255),
  objref integer DEFAULT 0, parentref integer DEFAULT 0, sortnum integer DEFAULT 0);
CREATE TABLE t_ports (idports integer PRIMARY KEY, nameports varchar(255), idtypeport integer,
  active integer DEFAULT 1, portmode integer DEFAULT 0, iduspd integer, modify_date timestamp,
  period integer, ipadres varchar(50), ipport integer, readtm integer);
CREATE TABLE t_portdescr (idports integer, idfiders integer);
CREATE TABLE t_systemuspd (iduspd integer PRIMARY KEY, idports integer, nameuspd varchar(255),
  asdu varchar(50), isactive integer DEFAULT 1);
CREATE TABLE sp_typeport (idtypeport integer PRIMARY KEY, nametypeport varchar(255));
CREATE TABLE remotetasks (idtask integer PRIMARY KEY, idport integer, nametask varchar(255),
  devlist varchar(4000), dtstart timestamp, isdone integer DEFAULT 0, result varchar(4000));
CREATE TABLE t_masstasks (idtask integer PRIMARY KEY, name varchar(255), type integer, state integer,
  dtcreate timestamp DEFAULT now(), userid integer, adminid integer, dtconfirm timestamp,
  dtdone timestamp, data text, info varchar(4000), listeic text);
CREATE TABLE t_massdcu (idtask integer, iddcu integer, idondcu integer, procdone numeric,
  state integer, error varchar(4000), data varchar(4000));
CREATE TABLE t_massfiders (idtask integer, iddcu integer, idf integer, idondcu integer, eiccode varchar(50),
  status varchar(50), error varchar(4000), data varchar(4000));

-- Measured data (columns and keys as the archive tool creates them)
CREATE TABLE d_gr (idfiders integer NOT NULL, dt timestamp NOT NULL, ind smallint NOT NULL,
  val double precision, rcode smallint, val_pokaz double precision, dr smallint NOT NULL,
  h25 smallint NOT NULL DEFAULT 0, rounded double precision, PRIMARY KEY (idfiders, dt, ind, dr, h25));
CREATE INDEX idx_d_gr_dt ON d_gr (dt);
CREATE TABLE d_gr30 (val double precision, real_val double precision, real_val2 double precision,
  val_pokaz double precision, rcode smallint, idfiders integer NOT NULL, dt timestamp NOT NULL,
  ind smallint NOT NULL, dr smallint NOT NULL, h25 smallint NOT NULL DEFAULT 0, integrity smallint DEFAULT 0,
  pr_val real, PRIMARY KEY (idfiders, dt, ind, dr, h25));
CREATE INDEX idx_d_gr30_dt ON d_gr30 (dt);
CREATE TABLE d_autoread (idfiders integer NOT NULL, dt timestamp NOT NULL, zn1 double precision,
  zn2 double precision, zn3 double precision, zn4 double precision, dr smallint NOT NULL, rcode smallint,
  zn1_tech double precision, zn2_tech double precision, zn3_tech double precision, zn4_tech double precision,
  rcode_tech smallint, PRIMARY KEY (idfiders, dt, dr));
CREATE TABLE d_quality (idfiders integer NOT NULL, dt timestamp NOT NULL, idparam smallint NOT NULL,
  val double precision, PRIMARY KEY (idfiders, dt, idparam));
CREATE TABLE d_jurnal (idfiders integer NOT NULL, dt timestamp NOT NULL, idsob integer NOT NULL,
  info varchar(300), duration integer, PRIMARY KEY (idfiders, dt, idsob));
CREATE TABLE d_multim (idfiders integer, dt timestamp, ua float8, ub float8, uc float8, ia float8,
  ib float8, ic float8, pfanga float8, pfangb float8, pfangc float8, phangb float8, phangc float8,
  wa float8, wb float8, wc float8, vaa float8, vab float8, vac float8, freq float8);
CREATE TABLE sp_quality (idparam smallint PRIMARY KEY, txt varchar(255), typeparam integer,
  usekoef integer DEFAULT 0, etype integer DEFAULT 1);
CREATE TABLE sp_sob (idsob integer, idtypeschet integer, gostcode integer, descr varchar(255));

-- Mail / report exchange
CREATE TABLE ms_maket (idmaket integer PRIMARY KEY, maketname varchar(255), is_sql integer DEFAULT 0);
CREATE TABLE ms_template (idmaket integer, templatemaket text);
CREATE TABLE ms_tasks (idtask integer PRIMARY KEY, idmaket integer, idtransport integer,
  taskname varchar(255), combine_bitmap integer DEFAULT 0);
CREATE TABLE ms_transport (idtransport integer PRIMARY KEY, transportname varchar(255),
  direction char(1), outbox varchar(255));
CREATE TABLE ms_mailfiders (idtask integer, subelement_id integer);
CREATE TABLE rt_report (r_id integer PRIMARY KEY);

-- SCADA: signals, devices, events, schemes
CREATE TABLE t_device (iddevice integer PRIMARY KEY, asdu integer, devicename varchar(255));
CREATE TABLE t_signal (idsignal integer PRIMARY KEY, channel integer DEFAULT 0, typesignal char(1),
  etype integer DEFAULT 0, namesignal varchar(255), noderef integer DEFAULT 0, sortnum integer DEFAULT 0,
  typesignalref integer DEFAULT 0, typeresref integer DEFAULT 0, koef double precision DEFAULT 1,
  baseval double precision, lowval double precision, highval double precision,
  intervalref integer DEFAULT 0, quantityref integer DEFAULT 0, unitref integer DEFAULT 0, regnum integer,
  datatyperef smallint DEFAULT 0, alarmtimeout integer, status smallint DEFAULT 0, linksignalref integer,
  integrationref smallint DEFAULT 0, useformula smallint DEFAULT 0, formula text,
  usetupassw smallint DEFAULT 0, tupassw text, usearchive smallint DEFAULT 1, stateref integer DEFAULT 0,
  udt timestamp NOT NULL DEFAULT now(), arcdepth integer DEFAULT 0, alarmarchivetsval double precision,
  alarmarchivedepth integer DEFAULT 0, uo_type_ref integer DEFAULT 0, formulaperiod integer DEFAULT 0,
  schemeref integer DEFAULT 0);
CREATE TABLE t_signaltree (idnode integer PRIMARY KEY, typedenom varchar(20), nodename varchar(255),
  parentref integer DEFAULT 0, sortnum integer DEFAULT 0, noderef integer);
CREATE TABLE t_devicesignal (deviceref integer, signalref integer, ioa integer);
-- Signal values (TI, TS and TU) by time; channel 0 is the signal's own value.
CREATE TABLE d_arcvalti (signalref integer NOT NULL, channel integer NOT NULL DEFAULT 0,
  dt timestamp NOT NULL, val double precision, rcode smallint, userid integer,
  PRIMARY KEY (signalref, channel, dt));
CREATE TABLE d_eventlog (idrecord serial PRIMARY KEY, eventtype integer, objref integer,
  eventdt timestamp, recorddt timestamp DEFAULT now(), objval double precision, objstatus integer,
  authorref integer, logstate integer DEFAULT 1, confirmdt timestamp, userref integer, lognote text);
CREATE TABLE d_event_send (recordref integer, deviceref integer);
CREATE TABLE t_alarm (alarmid integer PRIMARY KEY, alarmname varchar(255), alarmmes varchar(1000),
  alarmpriority integer DEFAULT 0, alarmuser_ack boolean DEFAULT false, masterref integer,
  ev_type integer, ev_objref integer, ev_status integer, alarmcolor integer);
CREATE TABLE sp_userobjecttype (id integer PRIMARY KEY, txt varchar(255));
CREATE TABLE sp_interval (idinterval integer PRIMARY KEY, val integer);
CREATE TABLE sp_tu_command (objref integer, val integer, denom varchar(50), txt varchar(255));
CREATE TABLE sp_tu_object (objid integer PRIMARY KEY, txt varchar(255));
CREATE TABLE sc_scheme (idscheme integer PRIMARY KEY, schemedenom varchar(20), schemename varchar(255),
  schemedescr varchar(1000), parentref integer DEFAULT 0, userid integer,
  lastupdatedt timestamp(0) DEFAULT now(), schemefile bytea);
CREATE VIEW t_scheme AS SELECT idscheme, schemename, schemedenom FROM sc_scheme;
CREATE TABLE sc_states (stateid integer PRIMARY KEY, slaveref integer, masterref integer,
  slavestate varchar(50), masterdenom varchar(50), masterstate varchar(50), operation integer DEFAULT 0);
CREATE TABLE sc_valtu (signalref integer, dt timestamp DEFAULT now(), val double precision,
  sendok integer DEFAULT 0, userid integer);
CREATE TABLE sc_elementmenu (idelement integer PRIMARY KEY, elementdenom varchar(50), elementname varchar(255),
  elementdescr varchar(1000), parentref integer DEFAULT 0, elementmode integer DEFAULT 0, imgtype char(1),
  tuobjref integer, visible integer DEFAULT 0);
CREATE TABLE sc_elementimage (idimage bigint PRIMARY KEY, elementref integer, val integer, img bytea);
CREATE TABLE t_script (s_id integer PRIMARY KEY, s_text text);
CREATE TABLE t_transparant (idtr integer PRIMARY KEY, signref integer, objname varchar(255), tp integer,
  schemeref integer, closetime timestamp, lastupdate timestamp, trtype smallint DEFAULT 0);
CREATE TABLE t_transp_history (trref integer, infotype integer, tm timestamp DEFAULT now(), userref integer,
  txt varchar(1000), trtype smallint);
CREATE TABLE t_transp_locate (trref integer, schemeref integer, x integer, y integer);

CREATE SEQUENCE seq_idfider;
CREATE SEQUENCE seq_idschet;
CREATE SEQUENCE seq_idnode;

-- Tree walks. Modes: 0 the node, its subtree and its ancestors; 1 the node and its subtree;
-- 2 the node and its ancestors.
CREATE FUNCTION nodetree2(p_list text, p_mode integer) RETURNS TABLE(id integer) LANGUAGE sql STABLE AS $$
  WITH RECURSIVE s AS (SELECT x::integer AS id FROM unnest(string_to_array(p_list, ',')) x WHERE trim(x) <> ''),
  dn AS (SELECT id FROM s UNION SELECT c.idnode FROM t_conftree c JOIN dn ON c.parentref = dn.id),
  up AS (SELECT id FROM s UNION SELECT c.parentref FROM t_conftree c JOIN up ON c.idnode = up.id WHERE c.parentref <> 0)
  SELECT id FROM dn WHERE p_mode IN (0, 1) UNION SELECT id FROM up WHERE p_mode IN (0, 2) $$;
CREATE FUNCTION nodetree(p_id integer, p_mode integer) RETURNS TABLE(id integer) LANGUAGE sql STABLE AS
  'SELECT id FROM nodetree2($1::text, $2)';
CREATE FUNCTION nodetreebyfiders(p_list text, p_mode integer) RETURNS SETOF integer LANGUAGE sql STABLE AS $$
  SELECT id FROM nodetree2((SELECT string_agg(idnode::text, ',') FROM t_conftree
    WHERE typedenom = 'FIDER' AND objref::text = ANY (string_to_array(p_list, ','))), p_mode) $$;
CREATE FUNCTION fgetnodenodesid(p_id integer, p_type text) RETURNS TABLE(id integer) LANGUAGE sql STABLE AS $$
  SELECT c.idnode FROM t_conftree c WHERE c.idnode IN (SELECT id FROM nodetree(p_id, 1)) AND c.typedenom = p_type $$;
CREATE FUNCTION fgetnodefidersid(p_id integer) RETURNS TABLE(id integer) LANGUAGE sql STABLE AS $$
  SELECT DISTINCT c.objref FROM t_conftree c WHERE c.idnode IN (SELECT id FROM nodetree(p_id, 1)) AND c.typedenom = 'FIDER' $$;
CREATE FUNCTION fgetparentnodeid(p_id integer, p_type text) RETURNS integer LANGUAGE sql STABLE AS $$
  SELECT c.idnode FROM t_conftree c JOIN nodetree(p_id, 2) n ON n.id = c.idnode WHERE c.typedenom = p_type
  ORDER BY (SELECT count(*) FROM nodetree(c.idnode, 2)) DESC LIMIT 1 $$;
CREATE FUNCTION subtreemeterexist(p_id integer, p_etype integer) RETURNS boolean LANGUAGE sql STABLE AS $$
  SELECT EXISTS (SELECT 1 FROM t_conftree c JOIN nodetree(p_id, 1) n ON n.id = c.idnode
    WHERE c.typedenom IN ('METER', 'FIDER') AND c.etype = p_etype) $$;
CREATE FUNCTION node_params(p_id integer) RETURNS TABLE(paramname text, paramval text) LANGUAGE sql STABLE AS $$
  SELECT DISTINCT ON (p.paramdenom) p.paramdenom::text, p.paramval::text FROM t_nodeparam p
  WHERE p.idnode = p_id ORDER BY p.paramdenom, p.dateval DESC NULLS LAST $$;
-- Parameters of an acquisition-tree point: those of its metering point in the configuration tree.
CREATE FUNCTION reqnode_params(p_id integer) RETURNS TABLE(paramname text, paramval text) LANGUAGE sql STABLE AS $$
  SELECT p.* FROM t_reqtree r JOIN t_conftree c ON r.typenode = 'FIDER' AND c.typedenom = 'FIDER' AND c.objref = r.objref,
    node_params(c.idnode) p WHERE r.idnode = p_id $$;
CREATE FUNCTION reqtree2(p_list text, p_mode integer) RETURNS SETOF integer LANGUAGE sql STABLE AS $$
  WITH RECURSIVE s AS (SELECT x::integer AS id FROM unnest(string_to_array(p_list, ',')) x WHERE trim(x) <> ''),
  dn AS (SELECT id FROM s UNION SELECT c.idnode FROM t_reqtree c JOIN dn ON c.parentref = dn.id),
  up AS (SELECT id FROM s UNION SELECT c.parentref FROM t_reqtree c JOIN up ON c.idnode = up.id WHERE c.parentref <> 0)
  SELECT id FROM dn WHERE p_mode IN (0, 1) UNION SELECT id FROM up WHERE p_mode IN (0, 2) $$;
CREATE FUNCTION reqtree(p_id integer, p_mode integer) RETURNS TABLE(id integer) LANGUAGE sql STABLE AS
  'SELECT reqtree2($1::text, $2)';
CREATE FUNCTION fgetfiderpath(p_id integer, p_mode integer) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT string_agg(c.nodename, ' / ' ORDER BY (SELECT count(*) FROM nodetree(c.idnode, 2)))
  FROM t_conftree c JOIN nodetree((SELECT min(idnode) FROM t_conftree WHERE typedenom = 'FIDER' AND objref = p_id), 2) n
  ON n.id = c.idnode $$;
CREATE FUNCTION fgetportpath(p_id integer, p_sep text) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT string_agg(c.namenode, p_sep ORDER BY (SELECT count(*) FROM reqtree2(c.idnode::text, 2)))
  FROM t_reqtree c WHERE c.idnode IN (SELECT reqtree2(p_id::text, 2)) $$;

-- Meters and ratios
CREATE FUNCTION fgetidschet(p_id integer, p_dt timestamp) RETURNS integer LANGUAGE sql STABLE AS $$
  SELECT idschet FROM t_schet WHERE idfiders = p_id AND coalesce(dt_start, '-infinity') <= coalesce(p_dt, now())
    AND (dt_end IS NULL OR dt_end > coalesce(p_dt, now())) ORDER BY dt_start DESC LIMIT 1 $$;
CREATE FUNCTION fgetfiderkoefi(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT coalesce((SELECT koefi FROM t_schet WHERE idschet = fgetidschet($1, $2)), 1)';
CREATE FUNCTION fgetfiderkoefu(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT coalesce((SELECT koefu FROM t_schet WHERE idschet = fgetidschet($1, $2)), 1)';
CREATE FUNCTION fgetfiderkoef(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT fgetfiderkoefi($1, $2) * fgetfiderkoefu($1, $2)';
CREATE FUNCTION fgetfiderkoefau(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT fgetfiderkoef($1, $2)';
CREATE FUNCTION fgetfiderkoefih(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT fgetfiderkoefi($1, $2)';
CREATE FUNCTION fgetfiderkoefuh(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT fgetfiderkoefu($1, $2)';
CREATE FUNCTION fgetfiderkoefil(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS 'SELECT 1::double precision';
CREATE FUNCTION fgetfiderkoeful(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS 'SELECT 1::double precision';
-- Register reading of a zone (1..4) at a time; zone 0 is the sum of the zones.
CREATE FUNCTION fgetpokaz(p_id integer, p_dt timestamp, p_dr integer, p_zone integer) RETURNS double precision
  LANGUAGE sql STABLE AS $$
  SELECT CASE p_zone WHEN 1 THEN zn1 WHEN 2 THEN zn2 WHEN 3 THEN zn3 WHEN 4 THEN zn4
    ELSE coalesce(zn1, 0) + coalesce(zn2, 0) + coalesce(zn3, 0) + coalesce(zn4, 0) END
  FROM d_autoread WHERE idfiders = p_id AND dt = p_dt AND dr = p_dr $$;
CREATE FUNCTION fgetpokaz_tech(p_id integer, p_dt timestamp, p_dr integer, p_zone integer) RETURNS double precision
  LANGUAGE sql STABLE AS $$
  SELECT CASE p_zone WHEN 1 THEN zn1_tech WHEN 2 THEN zn2_tech WHEN 3 THEN zn3_tech WHEN 4 THEN zn4_tech
    ELSE coalesce(zn1_tech, 0) + coalesce(zn2_tech, 0) + coalesce(zn3_tech, 0) + coalesce(zn4_tech, 0) END
  FROM d_autoread WHERE idfiders = p_id AND dt = p_dt AND dr = p_dr $$;
CREATE FUNCTION fgetdirectionname(p_dr integer) RETURNS text LANGUAGE sql IMMUTABLE AS
  $$ SELECT coalesce((ARRAY['A+', 'A-', 'R+', 'R-'])[p_dr], p_dr::text) $$;
CREATE FUNCTION fgetzonename(p_zone integer) RETURNS text LANGUAGE sql IMMUTABLE AS
  $$ SELECT CASE WHEN p_zone = 0 THEN 'Total' ELSE 'T' || p_zone END $$;
-- Start time of the ind-th interval (1-based) of a day for an interval length in minutes.
CREATE FUNCTION fintervaltostr(p_ind integer, p_len integer) RETURNS text LANGUAGE sql IMMUTABLE AS
  $$ SELECT to_char(time '00:00' + (p_ind - 1) * p_len * interval '1 minute', 'HH24:MI') $$;
CREATE FUNCTION fgetsobdescr(p_id integer, p_sob integer, p_dt timestamp) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT p.descr FROM sp_sob p JOIN t_schet s ON s.idtypeschet = p.idtypeschet
    WHERE p.idsob = p_sob AND s.idschet = fgetidschet(p_id, p_dt) LIMIT 1), p_sob::text) $$;
CREATE FUNCTION fgetsobgostcode(p_id integer, p_sob integer, p_dt timestamp) RETURNS integer LANGUAGE sql STABLE AS $$
  SELECT p.gostcode FROM sp_sob p JOIN t_schet s ON s.idtypeschet = p.idtypeschet
  WHERE p.idsob = p_sob AND s.idschet = fgetidschet(p_id, p_dt) LIMIT 1 $$;
-- Load limit of a node: its 'Threshold' parameter.
CREATE FUNCTION fgetlimit(p_node integer, p_stree integer, p_kind integer, p_dt timestamp) RETURNS double precision
  LANGUAGE sql STABLE AS $$
  SELECT paramval::double precision FROM t_nodeparam WHERE idnode = p_node AND paramdenom = 'Threshold'
    AND coalesce(dateval, '-infinity') <= p_dt ORDER BY dateval DESC NULLS LAST LIMIT 1 $$;
-- Channels (directions) of the current meter, from its drmeter bit mask.
CREATE FUNCTION channels_get(p_id integer) RETURNS TABLE(dr integer, paramref integer, cname text,
  integration integer, unit integer, usekoef integer) LANGUAGE sql STABLE AS $$
  SELECT d, d, fgetdirectionname(d), 1, 0, 1 FROM t_schet s, generate_series(1, 4) d
  WHERE s.idschet = fgetidschet(p_id, NULL) AND s.drmeter & (1 << (d - 1)) <> 0 $$;
CREATE FUNCTION channels_get_all() RETURNS TABLE(idfiders integer, dr integer, paramref integer, cname text,
  integration integer, unit integer, usekoef integer) LANGUAGE sql STABLE AS $$
  SELECT f.idfiders, c.* FROM t_fiders f, channels_get(f.idfiders) c $$;

-- Writing measured data. addtodata: data type 8 = register reading (p_zone 0..3 -> zn1..zn4), 30 = the
-- reading of a profile interval (d_gr.val_pokaz), any other = load profile row in d_gr (p_zone = h25).
-- Returns 'OK'.
CREATE FUNCTION addtodata(p_id bigint, p_dt timestamp, p_val double precision, p_a integer, p_b integer,
  p_dr integer, p_type integer, p_zone integer, p_c integer, p_rcode integer, p_ind integer) RETURNS text
LANGUAGE plpgsql AS $$
BEGIN
  -- Update, else insert: the archive tool turns these tables into partitioned ones without keys.
  IF p_type = 8 THEN
    IF p_zone NOT BETWEEN 0 AND 3 THEN RETURN 'zone ' || p_zone; END IF;
    IF NOT EXISTS (SELECT 1 FROM d_autoread WHERE idfiders = p_id AND dt = p_dt AND dr = p_dr) THEN
      INSERT INTO d_autoread (idfiders, dt, dr, rcode) VALUES (p_id, p_dt, p_dr, p_rcode);
    END IF;
    EXECUTE format('UPDATE d_autoread SET zn%s = $1, rcode = $2 WHERE idfiders = $3 AND dt = $4 AND dr = $5', p_zone + 1)
      USING p_val, p_rcode, p_id, p_dt, p_dr;
  ELSE
    UPDATE d_gr SET val = CASE WHEN p_type = 30 THEN val ELSE p_val END,
        val_pokaz = CASE WHEN p_type = 30 THEN p_val ELSE val_pokaz END, rcode = p_rcode
      WHERE idfiders = p_id AND dt = p_dt AND ind = p_ind AND dr = p_dr AND h25 = p_zone;
    IF NOT FOUND THEN
      INSERT INTO d_gr (idfiders, dt, ind, val, val_pokaz, rcode, dr, h25) VALUES (p_id, p_dt, p_ind,
        CASE WHEN p_type = 30 THEN NULL ELSE p_val END, CASE WHEN p_type = 30 THEN p_val END, p_rcode, p_dr, p_zone);
    END IF;
  END IF;
  RETURN 'OK';
END $$;
CREATE FUNCTION addtoquality(p_id bigint, p_dt timestamp, p_param integer, p_val double precision) RETURNS text
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE d_quality SET val = p_val WHERE idfiders = p_id AND dt = p_dt AND idparam = p_param;
  IF NOT FOUND THEN INSERT INTO d_quality (idfiders, dt, idparam, val) VALUES (p_id, p_dt, p_param, p_val); END IF;
  RETURN 'OK';
END $$;
-- Half-hour profile from d_gr: sums per half hour, real_val scaled by the point's ratio.
CREATE FUNCTION fupdate_gr30(p_id integer, p_start timestamp, p_end timestamp) RETURNS text LANGUAGE sql AS $$
  WITH g AS (SELECT h, (extract(epoch FROM h - h::date) / 1800)::int + 1 AS ind, dr, h25, sum(val) AS val,
      sum(val) * fgetfiderkoef(p_id, h) AS real_val, max(rcode) AS rcode
    FROM (SELECT date_trunc('hour', dt) + floor(extract(minute FROM dt) / 30) * interval '30 minute' AS h, dr, h25, val, rcode
          FROM d_gr WHERE idfiders = p_id AND dt >= p_start AND dt <= p_end) x
    GROUP BY h, dr, h25),
  u AS (UPDATE d_gr30 d SET val = g.val, real_val = g.real_val, rcode = g.rcode FROM g
        WHERE d.idfiders = p_id AND d.dt = g.h AND d.ind = g.ind AND d.dr = g.dr AND d.h25 = g.h25
        RETURNING d.dt, d.ind, d.dr, d.h25)
  INSERT INTO d_gr30 (idfiders, dt, ind, dr, h25, val, real_val, rcode)
  SELECT p_id, h, ind, dr, h25, val, real_val, rcode FROM g
  WHERE NOT EXISTS (SELECT 1 FROM u WHERE u.dt = g.h AND u.ind = g.ind AND u.dr = g.dr AND u.h25 = g.h25);
  SELECT 'OK' $$;
-- Consumption from register readings: (reading at the end - reading at the start) * ratio; the
-- end is p_to or, when null, one day/month/year ('d', 'm', 'y') after p_from.
CREATE FUNCTION consumptionbyautoreadwithcalc(p_id integer, p_dr integer, p_from timestamp, p_to timestamp,
  p_period text) RETURNS double precision LANGUAGE sql STABLE AS $$
  SELECT (fgetpokaz(p_id, coalesce(p_to, p_from + CASE p_period WHEN 'm' THEN interval '1 month'
    WHEN 'y' THEN interval '1 year' ELSE interval '1 day' END), p_dr, 0) - fgetpokaz(p_id, p_from, p_dr, 0))
    * fgetfiderkoefau(p_id, p_from) $$;
CREATE FUNCTION consumptionbyautoreadwithcalct(p_id integer, p_dr integer, p_from timestamp, p_to timestamp,
  p_period text) RETURNS double precision LANGUAGE sql STABLE AS $$
  SELECT (fgetpokaz_tech(p_id, coalesce(p_to, p_from + CASE p_period WHEN 'm' THEN interval '1 month'
    WHEN 'y' THEN interval '1 year' ELSE interval '1 day' END), p_dr, 0) - fgetpokaz_tech(p_id, p_from, p_dr, 0))
    * fgetfiderkoefau(p_id, p_from) $$;
CREATE FUNCTION rcode_gr_stat(p_id integer, p_kind text, p_start timestamp, p_end timestamp) RETURNS text
  LANGUAGE sql STABLE AS $$
  SELECT string_agg(rcode || ':' || n, ',' ORDER BY rcode) FROM (SELECT rcode, count(*) n FROM d_gr30
    WHERE idfiders = p_id AND dt >= p_start AND dt < p_end GROUP BY rcode) x $$;
CREATE FUNCTION rcode_au_stat(p_id integer, p_kind text, p_start timestamp, p_end timestamp) RETURNS text
  LANGUAGE sql STABLE AS $$
  SELECT string_agg(rcode || ':' || n, ',' ORDER BY rcode) FROM (SELECT rcode, count(*) n FROM d_autoread
    WHERE idfiders = p_id AND dt >= p_start AND dt < p_end GROUP BY rcode) x $$;

-- SCADA signal values
-- The last value of a signal; a time given (TU reads pass now less the timeout) keeps only values since then.
CREATE FUNCTION getlast_tx(p_id integer, p_dt timestamp, p_x integer, p_ch integer)
  RETURNS TABLE(val double precision, dt timestamp, rcode smallint) LANGUAGE sql STABLE AS $$
  SELECT a.val, a.dt, a.rcode FROM d_arcvalti a WHERE a.signalref = p_id AND a.channel = coalesce(p_ch, 0)
    AND a.dt >= coalesce(p_dt, '-infinity') ORDER BY a.dt DESC LIMIT 1 $$;
CREATE FUNCTION getlast_tu(p_id integer) RETURNS TABLE(val double precision, dt timestamp, sendok integer)
  LANGUAGE sql STABLE AS $$
  SELECT v.val, v.dt, v.sendok FROM sc_valtu v WHERE v.signalref = p_id ORDER BY v.dt DESC LIMIT 1 $$;
CREATE FUNCTION getval(p_id integer, p_dt timestamp) RETURNS double precision LANGUAGE sql STABLE AS
  'SELECT val FROM getlast_tx($1, $2, 0, 0)';
CREATE FUNCTION getdt(p_id integer, p_dt timestamp) RETURNS timestamp LANGUAGE sql STABLE AS
  'SELECT dt FROM getlast_tx($1, $2, 0, 0)';
CREATE FUNCTION getval_ti(p_id integer) RETURNS double precision LANGUAGE sql STABLE AS 'SELECT getval($1, NULL)';
CREATE FUNCTION getval_ts(p_id integer) RETURNS double precision LANGUAGE sql STABLE AS 'SELECT getval($1, NULL)';
-- Last command value sent within p_timeout seconds.
CREATE FUNCTION getval_tu(p_id integer, p_timeout integer) RETURNS double precision LANGUAGE sql STABLE AS
  $$ SELECT val FROM getlast_tu(p_id) WHERE dt >= now() - p_timeout * interval '1 second' $$;
CREATE FUNCTION set_ts(p_id integer, p_val double precision, p_dt timestamp, p_rcode integer, p_user integer,
  p_scheme integer) RETURNS text LANGUAGE sql AS $$
  INSERT INTO d_arcvalti (signalref, channel, dt, val, rcode, userid) VALUES (p_id, 0, coalesce(p_dt, now()), p_val, p_rcode, p_user)
    ON CONFLICT (signalref, channel, dt) DO UPDATE SET val = excluded.val, rcode = excluded.rcode, userid = excluded.userid;
  SELECT 'OK' $$;
CREATE FUNCTION set_tu(p_id integer, p_val double precision, p_dt timestamp, p_rcode integer, p_user integer,
  p_scheme integer) RETURNS text LANGUAGE sql AS $$
  INSERT INTO sc_valtu (signalref, dt, val, sendok, userid) VALUES (p_id, coalesce(p_dt, now()), p_val, 0, p_user);
  SELECT set_ts(p_id, p_val, p_dt, p_rcode, p_user, p_scheme) $$;
-- Value from a device (asdu) and its information object address (ioa).
CREATE FUNCTION addtodata(p_asdu integer, p_ioa integer, p_dt timestamp, p_val double precision) RETURNS text
LANGUAGE sql AS $$
  INSERT INTO d_arcvalti (signalref, channel, dt, val, rcode)
  SELECT ds.signalref, 0, p_dt, p_val, 100 FROM t_devicesignal ds JOIN t_device d ON d.iddevice = ds.deviceref
  WHERE d.asdu = p_asdu AND ds.ioa = p_ioa
  ON CONFLICT (signalref, channel, dt) DO UPDATE SET val = excluded.val;
  SELECT 'OK' $$;
CREATE FUNCTION formatvalue(p_id integer, p_val double precision) RETURNS text LANGUAGE sql STABLE AS
  'SELECT p_val::text';
CREATE FUNCTION formatstatevalue(p_id integer, p_val text) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT c.txt FROM sp_tu_command c JOIN t_signal s ON s.stateref = c.objref
    WHERE s.idsignal = p_id AND c.denom = p_val LIMIT 1), p_val) $$;
CREATE FUNCTION signalfullpath(p_id integer) RETURNS text LANGUAGE sql STABLE AS $$
  WITH RECURSIVE up AS (SELECT t.idnode, t.nodename, t.parentref, 0 AS lvl FROM t_signaltree t
      JOIN t_signal s ON s.noderef = t.idnode WHERE s.idsignal = p_id
    UNION ALL SELECT t.idnode, t.nodename, t.parentref, up.lvl + 1 FROM t_signaltree t JOIN up ON t.idnode = up.parentref)
  SELECT concat_ws(' / ', (SELECT string_agg(nodename, ' / ' ORDER BY lvl DESC) FROM up),
    (SELECT namesignal FROM t_signal WHERE idsignal = p_id)) $$;

-- SCADA events and alarms
CREATE FUNCTION event_object_name(p_type integer, p_obj integer) RETURNS text LANGUAGE sql STABLE AS
  'SELECT namesignal::text FROM t_signal WHERE idsignal = $2';
CREATE FUNCTION event_object_path(p_type integer, p_obj integer) RETURNS text LANGUAGE sql STABLE AS
  'SELECT signalfullpath($2)';
CREATE FUNCTION alarms_for_event(p_type integer, p_obj integer, p_status integer) RETURNS SETOF integer
  LANGUAGE sql STABLE AS $$
  SELECT alarmid FROM t_alarm WHERE ev_type = p_type AND (ev_objref IS NULL OR ev_objref = p_obj)
    AND (ev_status IS NULL OR ev_status = p_status) $$;
CREATE FUNCTION replace_alarm_mes(p_alarm integer, p_obj integer, p_val double precision, p_dt timestamp,
  p_master integer) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT replace(replace(replace(coalesce(alarmmes, alarmname), '%OBJ%', coalesce(event_object_name(0, p_obj), '')),
    '%VAL%', coalesce(p_val::text, '')), '%DT%', coalesce(p_dt::text, '')) FROM t_alarm WHERE alarmid = p_alarm $$;
CREATE FUNCTION get_color(p_alarm integer, p_user integer, p_kind text, p_val varchar) RETURNS text
  LANGUAGE sql STABLE AS 'SELECT coalesce(alarmcolor, 0)::text FROM t_alarm WHERE alarmid = $1';

-- Views
CREATE VIEW v_conf_tree AS
  SELECT t.idnode, t.typedenom, t.nodename, t.objref, t.parentref, t.sortnum, t.etype, tn.idtype, tn.typename,
    tn.parenttype, tn.typepic, ts.nametypeschet, coalesce(ts.schetmode::integer, 0) AS schetmode,
    CASE WHEN sch.dt_end IS NULL THEN 0 ELSE 1 END AS del,
    ser.serial
  FROM t_conftree t JOIN sp_typenode tn ON t.typedenom = tn.typedenom
  LEFT JOIN t_schet sch ON t.objref = sch.idschet AND t.typedenom = 'METER'
  LEFT JOIN t_schet ser ON t.typedenom IN ('FIDER', 'LINK') AND ser.idschet = fgetidschet(t.objref, NULL) AND ser.idfiders = t.objref
  LEFT JOIN sp_typeschet ts ON sch.idtypeschet = ts.idtypeschet;
CREATE VIEW v_view_tree AS
  SELECT t.*, mt.nametypeschet, m.serial, m.isactive, f.eiccode
  FROM t_conftree t
  LEFT JOIN t_schet m ON t.typedenom IN ('FIDER', 'LINK') AND m.idschet = fgetidschet(t.objref, NULL) AND m.idfiders = t.objref
  LEFT JOIN sp_typeschet mt ON m.idtypeschet = mt.idtypeschet
  LEFT JOIN t_fiders f ON f.idfiders = t.objref AND t.typedenom IN ('FIDER', 'CALCDATA')
  WHERE t.typedenom <> 'METER';
CREATE VIEW v_reqtree AS
  SELECT t.*, coalesce(port.active, uspd.isactive, m.isactive, 1) AS active,
    coalesce(port.portmode, ts.schetmode::integer, 0) AS mode, m.serial,
    coalesce(uspd.asdu, cast(m.callnum AS varchar)) AS callnum, ts.nametypeschet, m.idschet
  FROM t_reqtree t
  LEFT JOIN t_ports port ON port.idports = t.objref AND t.typenode = 'PORT'
  LEFT JOIN t_systemuspd uspd ON uspd.iduspd = t.objref AND t.typenode = 'USPD'
  LEFT JOIN t_schet m ON t.typenode = 'FIDER' AND m.idfiders = t.objref AND m.idschet = fgetidschet(t.objref, NULL)
  LEFT JOIN sp_typeschet ts ON ts.idtypeschet = m.idtypeschet;
CREATE VIEW v_req_tree AS
  SELECT t.idnode, t.typenode AS typedenom, t.namenode AS nodename, v.active AS status,
    t.typenode AS typedevicedenom, t.parentref, t.sortnum
  FROM t_reqtree t JOIN v_reqtree v ON v.idnode = t.idnode;
CREATE VIEW v_signal AS
  SELECT s.idsignal, s.channel, CASE WHEN s.channel = 0 THEN s.idsignal::text ELSE s.idsignal || '.' || s.channel END AS sid,
    s.typesignal, s.namesignal, s.etype, s.noderef, s.sortnum, s.typesignalref, s.typeresref, s.koef, s.baseval,
    s.lowval, s.highval, s.intervalref, s.quantityref, s.unitref, s.regnum, s.datatyperef,
    coalesce(ds.ioa, 0) AS ioa, ds.deviceref, s.alarmtimeout, s.status, s.linksignalref, s.integrationref,
    s.useformula, s.formula, s.usetupassw, s.tupassw, s.usearchive, s.stateref, s.udt, s.arcdepth,
    s.alarmarchivetsval, s.alarmarchivedepth, s.uo_type_ref, s.formulaperiod, s.schemeref
  FROM t_signal s LEFT JOIN t_devicesignal ds ON ds.signalref = s.idsignal;
CREATE VIEW v_crash_tree AS
  SELECT idnode, typedenom, nodename, parentref FROM t_conftree WHERE typedenom <> 'METER';
CREATE VIEW v_tech_gr AS
  SELECT g.idfiders, f.namefider, g.dt::date AS dts, g.dt, g.ind, g.dr, fgetfiderkoef(g.idfiders, g.dt) AS koef,
    g.val, g.rcode, coalesce(c.value, 30) AS grinterval, g.val_pokaz, g.h25
  FROM d_gr g JOIN t_fiders f ON f.idfiders = g.idfiders
  LEFT JOIN t_schet s ON s.idschet = fgetidschet(g.idfiders, g.dt) LEFT JOIN sp_grcom c ON c.idgrcom = s.idgrcom;
CREATE VIEW v_zones AS SELECT idstree, idseason, idzone, namezone, color, startw, endw FROM t_zones;
CREATE VIEW v_multim_real AS
  SELECT m.idfiders, m.dt, m.ua * ku AS ua, m.ub * ku AS ub, m.uc * ku AS uc, m.ia * ki AS ia, m.ib * ki AS ib,
    m.ic * ki AS ic, m.pfanga, m.pfangb, m.pfangc, m.phangb, m.phangc, m.wa * ku * ki AS wa, m.wb * ku * ki AS wb,
    m.wc * ku * ki AS wc, m.vaa * ku * ki AS vaa, m.vab * ku * ki AS vab, m.vac * ku * ki AS vac, m.freq
  FROM d_multim m, LATERAL (SELECT fgetfiderkoefu(m.idfiders, m.dt) AS ku, fgetfiderkoefi(m.idfiders, m.dt) AS ki) k;
CREATE VIEW v_transparant AS SELECT idtr, trtype FROM t_transparant;

-- Rows a first start needs
INSERT INTO t_sysparam (idparam, paramname, val, paramdescr) VALUES
  (1, 'DB_VERSION', '5.0.1', 'Database version'),
  (2, 'MIN_VERS_SCADA', '4.7.0', 'Lowest database version for the SCADA workstation'),
  (3, 'DB_LANG', 'uk', 'Language'),
  (4, 'USE_LDAP', '0', '0 database accounts, 1 LDAP, 2 Windows account'),
  (5, 'DNT_SAVE_PASSW', '0', '1 forbids storing passwords'),
  (6, 'RANDOM_STR', '', 'Database password for application users'),
  (7, 'UPDATE_ENABLE', '0', '1 enables the self-update'),
  (8, 'BACKUP_SHOW_ALERT', '0', '1 reminds of backups'),
  (10, 'TARIF_NAME', '1', 'T1'), (11, 'TARIF_NAME', '2', 'T2'), (12, 'TARIF_NAME', '3', 'T3'), (13, 'TARIF_NAME', '4', 'T4'),
  (20, 'ETYPE', '1', 'Electricity');
INSERT INTO sp_typenode (typedenom, idtype, typename, parenttype) VALUES
  ('OBJECT', 1, 'Object', ' 0 1 '),
  ('CDDIRGROUP', 2, 'Calculated data group', ' 0 1 2 '),
  ('CDDIR', 3, 'Calculated data folder', ' 1 2 3 '),
  ('FIDER', 4, 'Metering point', ' 1 '),
  ('LINK', 5, 'Link', ' 1 '),
  ('CALCDATA', 6, 'Calculated data', ' 3 '),
  ('METER', 7, 'Meter', ' 4 '),
  ('TARIFF', 8, 'Tariff', ' 1 '),
  ('MANUNBAL', 9, 'Unbalance', ' 1 ');
INSERT INTO sp_typeschet (idtypeschet, nametypeschet, nametype, schetmode) VALUES (1, 'Meter', 'Meter', 0);
-- Power quality parameters (d_quality.idparam, columns of d_multim); usekoef 1 voltage, 2 current, 3 both.
INSERT INTO sp_quality (idparam, txt, usekoef) VALUES
  (1, 'WA', 3), (2, 'WB', 3), (3, 'WC', 3), (4, 'VAA', 3), (5, 'VAB', 3), (6, 'VAC', 3), (7, 'FREQ', 0),
  (8, 'IA', 2), (9, 'IB', 2), (10, 'IC', 2), (11, 'UA', 1), (12, 'UB', 1), (13, 'UC', 1), (14, 'PFANGA', 0),
  (15, 'PFANGB', 0), (16, 'PFANGC', 0), (17, 'PHANGB', 0), (18, 'PHANGC', 0), (19, 'QA', 3), (20, 'QB', 3), (21, 'QC', 3),
  (22, 'P', 3), (23, 'Q', 3), (24, 'S', 3), (25, 'FI', 0);
INSERT INTO sp_grcom (idgrcom, value) VALUES (1, 30), (2, 60), (3, 15);
-- The administrators' group with full access to every application (tp 100 = AppList.ALL).
INSERT INTO web_groups (idgr, namegr) VALUES (1, 'Administrators');
INSERT INTO web_grouplink (idgr, tp, idlink) VALUES (1, 100, 65535), (1, 0, 0), (1, 1, 0), (1, 3, 0);
-- Archive tool (002): the BEFORE UPDATE trigger of the d_*_oper / d_*_arc partitions lets the update through;
-- LAST_ARCBASE_DATE holds the split date of the last archive run (empty: no archive yet).
CREATE FUNCTION tr_fix_update() RETURNS trigger LANGUAGE plpgsql AS $$ BEGIN RETURN NEW; END $$;
INSERT INTO t_sysparam (idparam, paramname, val, paramdescr) VALUES (9, 'LAST_ARCBASE_DATE', '', 'Split date of the archive database');
-- Tree filter parameters (ParamFilter): the columns its SQL knows for nodes, meters and points.
INSERT INTO sp_filterparam (paramdenom, paramname, paramtype, paramdescr, vocabsql, sortid) VALUES
  ('NODE', 'NAME', 'S', 'Node name', NULL, 1),
  ('NODE', 'TYPE', 'S', 'Node type', 'select typedenom, typename from sp_typenode order by idtype', 2),
  ('METER', 'SERIAL', 'S', 'Meter serial number', NULL, 10),
  ('FIDER', 'NAMEFIDER', 'S', 'Metering point name', NULL, 20),
  ('FIDER', 'EICCODE', 'S', 'EIC code', NULL, 21);
-- Its fast mode addresses the keys and indexes of the archived tables by the names it gives them.
ALTER TABLE d_gr RENAME CONSTRAINT d_gr_pkey TO pk_d_gr;
ALTER TABLE d_gr30 RENAME CONSTRAINT d_gr30_pkey TO pk_d_gr30;
ALTER TABLE d_autoread RENAME CONSTRAINT d_autoread_pkey TO pk_d_autoread;
ALTER TABLE d_quality RENAME CONSTRAINT d_quality_pkey TO pk_d_quality;
ALTER TABLE d_jurnal RENAME CONSTRAINT d_jurnal_pkey TO pk_d_jurnal;
CREATE INDEX idx_d_autoread ON d_autoread (dt);
CREATE INDEX idx_d_quality ON d_quality (dt);
CREATE INDEX idx_d_jurnal ON d_jurnal (dt);
CREATE INDEX idx_d_log_idsession ON d_log (idsession);
-- Element library (scheme editor): group 1 holds the drawing primitives (SchemeControl's denoms; ids below 130
-- also form the user-object editor's palette), group 2 the telemetry elements; elementmode 1 keeps them out of
-- the library export. visible 0 puts an element on the editor's palette. TU object 0 is 'none', the library
-- editor's default, with the one state value 0 of an element's picture.
INSERT INTO sc_elementmenu (idelement, elementdenom, elementname, parentref, elementmode, visible) VALUES
  (1, 'GROUP', 'Примітиви', 0, 1, 1), (2, 'GROUP', 'Телемеханіка', 0, 1, 1),
  (101, 'RECT', 'Прямокутник', 1, 1, 0), (102, 'RRECT', 'Заокруглений прямокутник', 1, 1, 0), (103, 'CIRC', 'Коло', 1, 1, 0),
  (104, 'ELLIPS', 'Еліпс', 1, 1, 0), (105, 'ARC', 'Дуга', 1, 1, 0), (106, 'LINE', 'Лінія', 1, 1, 0),
  (107, 'HLINE', 'Горизонтальна лінія', 1, 1, 0), (108, 'VLINE', 'Вертикальна лінія', 1, 1, 0), (109, 'TEXT', 'Текст', 1, 1, 0),
  (110, 'RTEXT', 'Форматований текст', 1, 1, 0), (111, 'IMG', 'Зображення', 1, 1, 0), (112, 'TRNGL', 'Трикутник', 1, 1, 0),
  (113, 'POLY', 'Багатокутник', 1, 1, 0), (114, 'CON_POINT', 'Точка з''єднання', 1, 1, 0),
  (130, 'CONTAINER', 'Контейнер схеми', 1, 1, 0), (131, 'LINK', 'Зв''язок', 1, 1, 0),
  (140, 'IZM', 'Вимірювання (ТВ)', 2, 1, 0), (141, 'SIG', 'Сигнал (ТС)', 2, 1, 0), (142, 'UPR', 'Керування (ТК)', 2, 1, 0);
INSERT INTO sp_tu_object (objid, txt) VALUES (0, 'Без керування');
INSERT INTO sp_tu_command (objref, val, denom, txt) VALUES (0, 0, 'NONE', 'Без стану');
