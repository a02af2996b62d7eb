#!/usr/bin/env bash
# Runs the manager's tests with Mono and the xunit console runner, under xvfb-run when there is no display.
set -euo pipefail
cd "$(dirname "$0")/bin/Debug/net48"
run=(mono xunit.console.exe TrackIS.Manager.Tests.dll -noshadow -parallel none "$@")
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1600x900x24" "${run[@]}"
fi
exec "${run[@]}"
