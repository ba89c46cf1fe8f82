#!/usr/bin/env bash
# Starts PostgreSQL when it is not running, creates role ua and the archive database afresh and
# loads db/schema.sql. The database is named by DRALALIO_DB (default ua).
set -euo pipefail
cd "$(dirname "$0")"
db="${DRALALIO_DB:-ua}"
read -r version cluster _ status _ < <(pg_lsclusters -h | head -n 1)
if [ "$status" != online ]; then
    pg_ctlcluster "$version" "$cluster" start
fi
as_postgres() { if [ "$(id -un)" = postgres ]; then "$@"; else runuser -u postgres -- "$@"; fi; }
as_postgres psql -q -v ON_ERROR_STOP=1 -d postgres <<SQL
DROP DATABASE IF EXISTS $db;
DO \$\$ BEGIN
    IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'ua') THEN CREATE ROLE ua LOGIN PASSWORD 'ua'; END IF;
END \$\$;
ALTER ROLE ua LOGIN PASSWORD 'ua';
CREATE DATABASE $db OWNER ua;
SQL
PGPASSWORD=ua psql -q -v ON_ERROR_STOP=1 -h localhost -U ua -d "$db" -f schema.sql
