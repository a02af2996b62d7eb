#!/usr/bin/env bash
# Starts TrackIS Manager with Mono: builds it, points it at the service (127.0.0.1:TRACKIS_PORT, default
# 8090) where it has no TrackIS.Manager.Config.xml yet, and runs it under xvfb-run when there is no display.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/011_TrackISManager/TrackIS.Manager.csproj" -nologo -v q
out="$root/011_TrackISManager/bin/Debug/net48"
config="$out/TrackIS.Manager.Config.xml"
if [ ! -f "$config" ]; then
  printf '<?xml version="1.0" encoding="utf-8"?>\n<Settings>\n  <IP>127.0.0.1</IP>\n  <port>%s</port>\n</Settings>\n' "${TRACKIS_PORT:-8090}" > "$config"
fi
cd "$out"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1600x900x24" mono TrackIS.Manager.exe "$@"
fi
exec mono TrackIS.Manager.exe "$@"
