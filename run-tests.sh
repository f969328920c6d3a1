#!/usr/bin/env bash
# Installs what the tests need (Mono, unixODBC, psqlODBC), starts PostgreSQL, makes the test role
# and database from tests/OdbcWrapper.Tests/testdb.sql, then runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
installed=$(dpkg-query -W -f='${db:Status-Abbrev}\n' mono-complete unixodbc "odbc-postgresql:$(dpkg --print-architecture)" 2>/dev/null || true)
if [ "$(grep -c '^ii' <<< "$installed")" != 3 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete unixodbc odbc-postgresql >/dev/null
fi
[ -n "$(pg_lsclusters -h)" ] || pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main
service postgresql start
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SELECT 'CREATE ROLE odbcwrapper LOGIN PASSWORD ''odbcwrapper''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'odbcwrapper')\gexec
DROP DATABASE IF EXISTS odbcwrapper_test;
CREATE DATABASE odbcwrapper_test OWNER odbcwrapper;
SQL
PGPASSWORD=odbcwrapper psql -q -v ON_ERROR_STOP=1 -h localhost -U odbcwrapper -d odbcwrapper_test -f tests/OdbcWrapper.Tests/testdb.sql
dotnet test tests/OdbcWrapper.Tests
