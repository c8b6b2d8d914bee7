#!/usr/bin/env bash
# Starts the local PostgreSQL cluster, sets the password of user postgres and the cluster's day-first
# date style, (re)creates the database and loads schema.sql and mail.sql (the mail server's tables) into it. Safe to run again: the database is dropped first.
# Settings (see README.md): ARM_DB_NAME (arm), ARM_DB_PASSWORD (postgres), port 5432.
set -euo pipefail
cd "$(dirname "$0")"
db=${ARM_DB_NAME:-arm}
pw=${ARM_DB_PASSWORD:-postgres}
ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$ver main " || pg_createcluster "$ver" main
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
export PGOPTIONS="-c client_min_messages=warning"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -E -u postgres "$@"; fi; }
for i in $(seq 30); do as_pg pg_isready -q && break; sleep 1; done
as_pg psql -q -v ON_ERROR_STOP=1 -d postgres <<SQL
ALTER USER postgres PASSWORD '$pw';
-- The programs write dates as dd.MM.yyyy text: day first for every database of the cluster.
ALTER SYSTEM SET datestyle = 'ISO, DMY';
SELECT pg_reload_conf() \gset
DROP DATABASE IF EXISTS "$db" WITH (FORCE);
-- ecrole is made by the programs at the first login of postgres, with its grants in this database.
DO \$\$ BEGIN DROP ROLE IF EXISTS ecrole; EXCEPTION WHEN others THEN RAISE WARNING '%', SQLERRM; END \$\$;
CREATE DATABASE "$db" TEMPLATE template0 ENCODING 'UTF8';
SQL
as_pg psql -q -v ON_ERROR_STOP=1 -d "$db" < schema.sql
as_pg psql -q -v ON_ERROR_STOP=1 -d "$db" < mail.sql
echo "database $db ready on 127.0.0.1:5432 (user postgres)"
