#!/usr/bin/env bash
# Stand-in for SQL Server: starts Debian's PostgreSQL as the database server the project talks to
# (through stubs/SqlClient), makes the database and loads src/Schema.sql. Safe to run twice.
# Prints the server name a program gives Database.
set -euo pipefail
repo=$(cd "$(dirname "$0")/.." && pwd)
port=${LOG_PG_PORT:-55432}
db=${LOG_DB:-Log}
data=${LOG_PG_DATA:-/var/tmp/log-pg-$port}
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
me=$(id -un)

# initdb refuses root, so the server runs as the postgres user when root starts it.
as_server() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ ! -f "$data/PG_VERSION" ]; then
  mkdir -p "$data"
  [ "$(id -u)" = 0 ] && chown postgres: "$data"
  as_server "$bin/initdb" -D "$data" -A trust -U postgres -E UTF8 >/dev/null
fi
if ! as_server "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
  as_server "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
    -o "-h 127.0.0.1 -p $port -k /tmp" start >/dev/null
fi

sql() { PGOPTIONS='-c client_min_messages=warning' psql -h 127.0.0.1 -p "$port" -U postgres -v ON_ERROR_STOP=1 -qtA "$@"; }
# Integrated Security signs in as the operating-system user who runs the program.
if [ -z "$(sql -d postgres -c "SELECT 1 FROM pg_roles WHERE rolname = '$me'")" ]; then
  sql -d postgres -c "CREATE ROLE \"$me\" LOGIN SUPERUSER"
fi
if [ -z "$(sql -d postgres -c "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
  sql -d postgres -c "CREATE DATABASE \"$db\""
fi
sql -d "$db" -f "$repo/src/Schema.sql"
echo "127.0.0.1,$port"
