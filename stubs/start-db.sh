#!/usr/bin/env bash
# SQL Server stand-in: starts PostgreSQL 15 on this machine (port CRM_PG_PORT, default 5433),
# makes the database crm anew and loads the stand-in's SQL, then the project's schema.
# It can run again on a running server.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${CRM_PG_PORT:-5433}"
upload="${CRM_UPLOAD_PATH:-/tmp/crm-upload/}"
if ! pg_lsclusters -h | awk '{print $1 " " $2}' | grep -qx "15 crm"; then
    pg_createcluster -p "$port" 15 crm >/dev/null
fi
pg_ctlcluster 15 crm status >/dev/null 2>&1 || pg_ctlcluster 15 crm start
mkdir -p "$upload"
chmod 777 "$upload"
pg() { PGOPTIONS=--client-min-messages=warning runuser -u postgres -- psql -p "$port" -v ON_ERROR_STOP=1 -q "$@"; }
pg -d postgres -c "drop database if exists crm with (force)" \
    -c "do \$\$ begin if not exists (select from pg_roles where rolname = 'crm') then create role crm login superuser password 'crm'; end if; end \$\$" \
    -c "create database crm owner crm"
pg -d crm -c "alter database crm set crm.upload_path = '$upload'"
pg -d crm < "$here/sqlserver.sql"
pg -d crm < "$here/../db/schema.sql"
