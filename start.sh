#!/usr/bin/env bash
# Builds the site and serves src/ at http://127.0.0.1:8080/ with fastcgi-mono-server4 behind nginx.
# Run again, it restarts them; it returns once the site answers.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run
dotnet build src -nologo -v q

stop() { [ -f ".run/$1.pid" ] && kill "$(cat ".run/$1.pid")" 2>/dev/null || true; }
stop nginx; stop fastcgi
sleep 1
(cd src && exec fastcgi-mono-server4 --applications=/:. --socket=tcp:127.0.0.1:9000 >../.run/fastcgi.log 2>&1) &
echo $! > .run/fastcgi.pid
nginx -p "$PWD/" -e .run/nginx-error.log -c nginx.conf

for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/Image.aspx && { echo "site: http://127.0.0.1:8080/"; exit 0; }
    sleep 1
done
echo "the site did not answer; see .run/" >&2
exit 1
