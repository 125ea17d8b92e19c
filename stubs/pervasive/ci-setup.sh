#!/usr/bin/env bash
# Pervasive PSQL stand-in: PostgreSQL 15 + unixODBC + psqlODBC from Debian. The ODBC driver name the product uses,
# "Pervasive ODBC Client Interface", is mapped to psqlODBC in odbcinst.ini. A cluster "pervasive" listens on
# 127.0.0.1:5439 with the role and database "belvevikecont" (psqlODBC connects to the database named after the user;
# the DSN BELVEVIKECONT is the same name) and schema.sql; front.py on 127.0.0.1:5432 (where the ODBC connection goes)
# rewrites the statements PostgreSQL cannot parse.
set -euo pipefail
cd "$(dirname "$0")"
missing=
for p in postgresql-15 unixodbc odbc-postgresql python3; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

driver=$(dpkg -L odbc-postgresql | grep '/psqlodbcw.so$' | head -1)
grep -q '^\[Pervasive ODBC Client Interface\]' /etc/odbcinst.ini 2>/dev/null ||
  printf '[Pervasive ODBC Client Interface]\nDescription=Pervasive PSQL stand-in (psqlODBC)\nDriver=%s\n' "$driver" >> /etc/odbcinst.ini

# the package's own cluster "main" would take 5432, where the front listens
pg_lsclusters -h | grep -q '^15 *main .*online' && pg_ctlcluster 15 main stop
pg_lsclusters -h | grep -q '^15 *pervasive ' ||
  pg_createcluster 15 pervasive -p 5439 -- --auth-local=peer --auth-host=scram-sha-256 >/dev/null
echo "listen_addresses = '127.0.0.1'" > /etc/postgresql/15/pervasive/conf.d/pervasive.conf
pg_lsclusters -h | grep -q '^15 *pervasive .*online' || pg_ctlcluster 15 pervasive start
psql_() { runuser -u postgres -- psql -p 5439 -v ON_ERROR_STOP=1 -qAt "$@"; }
for i in $(seq 30); do psql_ -c 'select 1' >/dev/null 2>&1 && break; sleep 1; done
# belvevikecont for the programs and the Infra tests; econtadorsender for the Sender tests, which run beside them
for db in belvevikecont econtadorsender; do
[ "$(psql_ -c "select 1 from pg_roles where rolname='$db'")" = 1 ] ||
  psql_ -c "create role $db login password '$db'"
[ "$(psql_ -c "select 1 from pg_database where datname='$db'")" = 1 ] ||
  psql_ -c "create database $db owner $db"
runuser -u postgres -- psql -p 5439 -v ON_ERROR_STOP=1 -q -d $db -c "set role $db" -f schema.sql >/dev/null 2>&1 ||
  PGPASSWORD=$db psql -h 127.0.0.1 -p 5439 -U $db -d $db -v ON_ERROR_STOP=1 -q -f schema.sql
psql_ -c "alter role $db set search_path = belvevikecont, public"
done

if ! (exec 3<>/dev/tcp/127.0.0.1/5432) 2>/dev/null; then
  nohup python3 front.py 5432 >/tmp/pervasive-front.log 2>&1 &
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/5432) 2>/dev/null && break; sleep 0.5; done
fi
