#!/usr/bin/env bash
# Builds the site and serves src/ at http://127.0.0.1:8080/: MariaDB with db/Vote.sql in the database vote,
# the SQL Server stand-in of stubs/SqlServer on the port that src/Web.config names, and fastcgi-mono-server4
# behind nginx. Run again, it restarts them; it returns once the site answers. Run it as root.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run
dotnet build src -nologo -v q
dotnet build stubs/SqlServer -nologo -v q
port=$(sed -n 's/.*Data Source=127\.0\.0\.1,\([0-9]*\).*/\1/p' src/Web.config)

service mariadb start >/dev/null
mariadb -e "CREATE DATABASE IF NOT EXISTS vote; CREATE USER IF NOT EXISTS vote@localhost IDENTIFIED BY 'vote';
    GRANT ALL ON vote.* TO vote@localhost"
mariadb vote < db/Vote.sql

stop() { [ -f ".run/$1.pid" ] && kill "$(cat ".run/$1.pid")" 2>/dev/null || true; }
stop nginx; stop fastcgi; stop sqlserver
sleep 1
dotnet stubs/SqlServer/bin/SqlServer.dll "$port" "Server=127.0.0.1;Database=vote;User ID=vote;Password=vote" \
    >.run/sqlserver.log 2>&1 &
echo $! > .run/sqlserver.pid
(cd src && exec fastcgi-mono-server4 --applications=/:. --socket=tcp:127.0.0.1:9000 >../.run/fastcgi.log 2>&1) &
echo $! > .run/fastcgi.pid
nginx -p "$PWD/" -e .run/nginx-error.log -c nginx.conf

for i in $(seq 120); do
    if (: </dev/tcp/127.0.0.1/"$port") 2>/dev/null && curl -sf -o /dev/null http://127.0.0.1:8080/Image.aspx; then
        echo "site: http://127.0.0.1:8080/"
        exit 0
    fi
    sleep 1
done
echo "the site did not answer; see .run/" >&2
exit 1
