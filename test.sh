#!/usr/bin/env bash
# Builds everything and runs all tests. Starts PostgreSQL 15 (installing it only when missing),
# makes the database "loyalty" anew and loads 001's schema into it.
set -e
cd "$(dirname "$0")"
if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update && apt-get install -y postgresql
fi
# A server killed without a stop leaves its pid file, whose pid another process may now hold: ask the
# server itself, start it where none answers (start drops a stale pid file), and wait while it restarts.
for try in $(seq 30); do
    pg_isready -q && break
    pg_ctlcluster 15 main start || sleep 1
done
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
DROP DATABASE IF EXISTS loyalty WITH (FORCE);
DROP ROLE IF EXISTS loyalty;
CREATE ROLE loyalty LOGIN PASSWORD 'loyalty';
CREATE DATABASE loyalty OWNER loyalty;
SQL
PGPASSWORD=loyalty psql -q -v ON_ERROR_STOP=1 -h localhost -U loyalty -d loyalty \
    -f 001_TalnerenLoyaltyBpmCrmImport/src/Schema.sql
dotnet test TalnerenLoyalty.slnx
