#!/usr/bin/env bash
# Builds the stand-in of the maker's Analir conf jar (AnalirConf.java) and installs it where the Importacao plug-in's
# .dll.config (PathAnalirJar) points. No server: the plug-in runs the jar itself.
set -euo pipefail
cd "$(dirname "$0")"
command -v javac >/dev/null && command -v jar >/dev/null || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openjdk-17-jdk-headless >/dev/null; }
target=/usr/local/lib/analir-conf/Analirv10.jar
if [ ! -e "$target" ] || [ AnalirConf.java -nt "$target" ]; then
  build=$(mktemp -d)
  javac -d "$build" AnalirConf.java
  mkdir -p "$(dirname "$target")"
  jar --create --file "$target" --main-class AnalirConf -C "$build" .
  rm -rf "$build"
fi
