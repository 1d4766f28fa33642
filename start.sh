#!/bin/bash
# Starts the site: fastcgi-mono-server4 runs src/ as the application, nginx serves it on 127.0.0.1.
# Usage: ./start.sh [port]   (default 8080; build first with: dotnet build src/EvreTix.csproj)
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-8080}
RUN=/tmp/evretix-$PORT
mkdir -p "$RUN/tmp"
rm -f "$RUN/fastcgi.sock"
sed -e "s|@PORT@|$PORT|g" -e "s|@RUN@|$RUN|g" -e "s|@ROOT@|$ROOT/src|g" "$ROOT/host/nginx.conf" > "$RUN/nginx.conf"
fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=unix:"$RUN/fastcgi.sock" > "$RUN/fastcgi.log" 2>&1 &
FASTCGI=$!
nginx -c "$RUN/nginx.conf" &
NGINX=$!
trap 'kill $FASTCGI $NGINX 2>/dev/null' EXIT
trap 'exit 0' TERM INT
echo "EvreTix: http://127.0.0.1:$PORT/"
wait -n
