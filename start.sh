#!/usr/bin/env bash
# Builds and starts the site on 127.0.0.1:$PORT (8080): fastcgi-mono-server4 serving src/ behind nginx,
# over the database Billing.db, made from src/App_Data/Billing.sql when it is missing.
# FCGI_PORT (9000) is the FastCGI port; WELRIRIX_DATA a database folder other than src/App_Data;
# SKIP_BUILD=1 leaves out the build.
set -e
cd "$(dirname "$0")"
[ -n "$SKIP_BUILD" ] || dotnet build src/ApplyDeposits.csproj
data=${WELRIRIX_DATA:-src/App_Data}
[ -f "$data/Billing.db" ] || sqlite3 "$data/Billing.db" < src/App_Data/Billing.sql
tmp=$(mktemp -d)
sed -e "s|@PORT@|${PORT:-8080}|; s|@FCGI@|${FCGI_PORT:-9000}|; s|@ROOT@|$PWD/src|; s|@TMP@|$tmp|" nginx.conf > "$tmp/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$tmp"' EXIT
trap 'exit 0' TERM INT
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:${FCGI_PORT:-9000} &
nginx -c "$tmp/nginx.conf" &
echo "Serving http://127.0.0.1:${PORT:-8080}/"
wait
