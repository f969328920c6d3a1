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

# The 32-bit backend: each job, run by the example in a 32-bit process, prints what it prints here.
dotnet build example -nologo -v q
# mono32.sh installs the 32-bit runtime on its first run; that goes first, so apt says nothing in a job.
../shared/mono32.sh --version >/dev/null 2>&1
# Both runs of a job go at once, so each keeps its standard error in a file of its own. The 32-bit
# runtime has no libmono-native: there log4net adds its settings error and trace, which are left out.
run_job() {
  local out rc=0 err
  err=$(mktemp)
  out=$("$@" 2>"$err") || rc=$?
  printf '%s\n%s\nexit %s\n' "$out" "$(grep -v '^log4net:ERROR\|^System\.NullReferenceException\|^  at ' "$err" | tail -n 1)" "$rc"
  rm -f "$err"
}
cs=${ODBCWRAPPER_TEST_CONNECTION:-'Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=odbcwrapper_test;Uid=odbcwrapper;Pwd=odbcwrapper;'}
example=example/bin/Debug/net48/OdbcWrapperExample.exe
for job in "databases postgres" "owners postgres" "tables odbcwrapper_test public postgres" "types" \
  "columns odbcwrapper_test public orders postgres" "relations odbcwrapper_test public orders postgres" "unlock" "databases db2"; do
  set -- $job
  diff <(run_job mono "$example" "$1" "$cs" "${@:2}") <(run_job ../shared/mono32.sh "$example" "$1" "$cs" "${@:2}") \
    || { echo "32-bit backend differs on: $job"; exit 1; }
done
echo "32-bit backend: 8 passed, 0 failed"
