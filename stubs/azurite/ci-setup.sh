#!/usr/bin/env bash
# Stand-in for Azure Blob storage (the Integra Health log upload writes to a SAS container URL): installs azurite
# (npm, package.json + lock here) and starts its blob service only, on 127.0.0.1:10000, in memory (nothing on disk),
# with the development account (UseDevelopmentStorage=true). Idempotent: installs only what is missing and starts the
# server only if nothing answers on the port.
set -euo pipefail
cd "$(dirname "$0")"
PORT=10000

if ! command -v node >/dev/null || ! command -v npm >/dev/null || ! command -v curl >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nodejs npm curl >/dev/null
fi
[ -x node_modules/.bin/azurite-blob ] || npm ci --no-audit --no-fund --loglevel=error

answers() { curl -s -o /dev/null "http://127.0.0.1:$PORT/devstoreaccount1?comp=list"; }
if ! answers; then
  nohup node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort "$PORT" --inMemoryPersistence \
    --extentMemoryLimit 256 --skipApiVersionCheck --loose --disableTelemetry --silent >/tmp/azurite-stand-in.log 2>&1 </dev/null &
  echo $! >/tmp/azurite-stand-in.pid
  for _ in $(seq 1 60); do
    answers && break
    sleep 0.5
  done
  answers || { cat /tmp/azurite-stand-in.log; exit 1; }
fi
