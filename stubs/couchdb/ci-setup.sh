#!/usr/bin/env bash
# Installs and starts the CouchDB 1.x stand-in (pouchdb-server 4.2.0 behind server.js) on 127.0.0.1:5984.
# Idempotent: installs only what is missing and starts the server only if nothing answers on the port.
set -euo pipefail
cd "$(dirname "$0")"
PORT=5984

if ! command -v node >/dev/null || ! command -v npm >/dev/null || ! command -v curl >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nodejs npm curl >/dev/null
fi
[ -d node_modules/pouchdb-server ] || npm ci --no-audit --no-fund --loglevel=error

if ! curl -sf "http://127.0.0.1:$PORT/" >/dev/null; then
  nohup node server.js "$PORT" >/tmp/couchdb-stand-in.log 2>&1 </dev/null &
  echo $! >/tmp/couchdb-stand-in.pid
  for _ in $(seq 1 60); do
    curl -sf "http://127.0.0.1:$PORT/" >/dev/null && break
    sleep 0.5
  done
  curl -sf "http://127.0.0.1:$PORT/" >/dev/null || { cat /tmp/couchdb-stand-in.log; exit 1; }
fi
