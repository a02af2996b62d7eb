#!/usr/bin/env bash
# The MiroNor paint-line database that the KTL connector writes: the real PostgreSQL server from Debian's
# postgresql package, run on 127.0.0.1:<port> with its data in <folder> (made with initdb when new, then
# database "mironor" with products_brezina.sql). As root the server runs as user postgres.
#   mironor.sh start <folder> <port>   prints the Npgsql connection string when the server is up
#   mironor.sh stop <folder>
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=$(realpath -m "$2")
bin=$(dirname "$(realpath "$(command -v pg_ctl || ls -d /usr/lib/postgresql/*/bin/pg_ctl | sort -V | tail -1)")")
as=()
if [ "$(id -u)" = 0 ]; then as=(runuser -u postgres --); fi
if [ "$1" = stop ]; then
  "${as[@]}" "$bin/pg_ctl" -D "$dir/data" -m fast -w stop >/dev/null
  exit
fi
port=$3
mkdir -p "$dir"
if [ "$(id -u)" = 0 ]; then chown postgres "$dir"; fi
if [ ! -f "$dir/data/PG_VERSION" ]; then
  "${as[@]}" "$bin/initdb" -D "$dir/data" -U postgres -A trust --no-sync >"$dir/initdb.log"
  new=1
fi
"${as[@]}" "$bin/pg_ctl" -D "$dir/data" -l "$dir/postgres.log" -w -o "-h 127.0.0.1 -p $port -k $dir" start >/dev/null
if [ -n "${new:-}" ]; then
  "$bin/psql" -q -h 127.0.0.1 -p "$port" -U postgres -c "CREATE DATABASE mironor"
  "$bin/psql" -q -h 127.0.0.1 -p "$port" -U postgres -d mironor -f "$here/products_brezina.sql"
fi
echo "Host=127.0.0.1;Port=$port;Database=mironor;Username=postgres"
