#!/usr/bin/env bash
# ./run.sh       starts MariaDB with the example database, builds the site and serves it on http://127.0.0.1:8080
#                (fastcgi-mono-server4 behind nginx) until stopped with Ctrl-C.
# ./run.sh test  the same, then runs the tests against it and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT

mariadb-install-db --no-defaults --datadir="$run/db" >/dev/null
mariadbd --no-defaults --datadir="$run/db" --socket="$run/db.sock" --port=3307 --bind-address=127.0.0.1 --user=root 2>"$run/db.log" &
until mariadb-admin --no-defaults --socket="$run/db.sock" ping >/dev/null 2>&1; do sleep 1; done
mariadb --no-defaults --socket="$run/db.sock" < db/program.sql

dotnet build Program.csproj -nologo -v q
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$root" -c conf/nginx.conf -e stderr -g "pid $run/nginx.pid;" &
until curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx; do sleep 1; done
echo "Serving http://127.0.0.1:8080/ (sign in at Login.aspx)"

if [ "${1:-}" = test ]; then
    status=0
    SITE_ROOT="$root/src" dotnet test tests/Tests.csproj -nologo | tee "$run/test.log" || status=$?
    sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/\2 passed, \1 failed/p' "$run/test.log"
    exit $status
else
    wait
fi
