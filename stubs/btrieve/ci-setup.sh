#!/usr/bin/env bash
# Builds the Btrieve engine stand-in (libwbtrv32.so, see wbtrv32.c) and installs it where Mono's dllmap
# of wbtrv32.dll (Telvorix.Core.Data.BtrieveClient.dll.config) finds it. No server: the library is the engine.
set -euo pipefail
cd "$(dirname "$0")"
command -v gcc >/dev/null || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq gcc libc6-dev >/dev/null; }
target=/usr/local/lib/libwbtrv32.so
if [ ! -e "$target" ] || [ wbtrv32.c -nt "$target" ]; then
  gcc -shared -fPIC -O2 -Wall -o "$target" wbtrv32.c -lpthread
  ldconfig
fi
