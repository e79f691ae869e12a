#!/usr/bin/env bash
# Starts the signing service on http://localhost:8765/ (under Xvfb where there is no display).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
exe=002_LorveRoHost/bin/Release/net48/LorveRo.Host.exe
[ -f "$exe" ] || dotnet build Security.sln -c Release -nologo -v q
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$exe"
fi
exec xvfb-run -a mono "$exe"
