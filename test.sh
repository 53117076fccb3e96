#!/usr/bin/env bash
# Builds the solution and runs every test. Unless TDM_DB_HOST is given, it starts a private
# MariaDB (own data folder and socket, 127.0.0.1, lower_case_table_names=1), loads
# TDataMngr/schema.sql into a fresh test database, runs the tests and stops the server.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ -z "${TDM_DB_HOST:-}" ]; then
  DBDIR=$(mktemp -d /tmp/tdm-db.XXXXXX)
  PORT=${TDM_DB_PORT:-33306}
  mariadb-install-db --no-defaults --datadir="$DBDIR/data" --user=root --auth-root-authentication-method=normal >"$DBDIR/install.log" 2>&1
  mariadbd --no-defaults --datadir="$DBDIR/data" --socket="$DBDIR/sock" --port="$PORT" --bind-address=127.0.0.1 \
    --user=root --lower-case-table-names=1 --skip-log-bin --pid-file="$DBDIR/pid" >"$DBDIR/server.log" 2>&1 &
  DBPID=$!
  trap 'kill $DBPID 2>/dev/null; wait $DBPID 2>/dev/null; rm -rf "$DBDIR"' EXIT
  for i in $(seq 1 60); do mariadb --no-defaults -S "$DBDIR/sock" -uroot -e 'select 1' >/dev/null 2>&1 && break; sleep 0.5; done
  mariadb --no-defaults -S "$DBDIR/sock" -uroot -e "DROP USER IF EXISTS ''@'localhost'; CREATE USER 'tdm'@'%' IDENTIFIED BY 'tdm'; GRANT ALL ON *.* TO 'tdm'@'%' WITH GRANT OPTION; CREATE USER 'tdm'@'localhost' IDENTIFIED BY 'tdm'; GRANT ALL ON *.* TO 'tdm'@'localhost' WITH GRANT OPTION;"
  export TDM_DB_HOST=127.0.0.1 TDM_DB_PORT=$PORT TDM_DB_USER=tdm TDM_DB_PASSWORD=tdm
fi
export TDM_DB_NAME=${TDM_DB_NAME:-tdm_test}
# One database for each test assembly that uses one (tests/Shared/TestDb.cs names them).
for part in kerneldb datamngr service; do
  DB=${TDM_DB_NAME}_$part
  mariadb --no-defaults -h "$TDM_DB_HOST" -P "$TDM_DB_PORT" -u "$TDM_DB_USER" -p"$TDM_DB_PASSWORD" \
    -e "DROP DATABASE IF EXISTS $DB; CREATE DATABASE $DB CHARACTER SET utf8mb4;"
  mariadb --no-defaults -h "$TDM_DB_HOST" -P "$TDM_DB_PORT" -u "$TDM_DB_USER" -p"$TDM_DB_PASSWORD" "$DB" < TDataMngr/schema.sql
done
dotnet build TDataMngr.sln -nologo -v q
OUT=$(mktemp)
set +e
dotnet test TDataMngr.sln --no-build -nologo "$@" 2>&1 | tee "$OUT"
RC=${PIPESTATUS[0]}
set -e
# One closing line over all test assemblies.
grep -E '^(Passed|Failed)!' "$OUT" | sed -E 's/.*Failed: *([0-9]+), Passed: *([0-9]+), Skipped: *([0-9]+).*/\1 \2 \3/' |
  awk '{f+=$1; p+=$2; s+=$3} END {printf "%d passed, %d failed, %d skipped\n", p, f, s}'
rm -f "$OUT"
exit $RC
