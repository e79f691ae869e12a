#!/usr/bin/env bash
# Starts the signing service on http://localhost:8765/ (under Xvfb where there is no display).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# Mono keeps new X509Store(StoreLocation.CurrentUser), the store "MY", apart from "My": show it
# the personal certificates too.
certs="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs"
if [ -d "$certs/My" ] && [ ! -e "$certs/MY" ]; then
    ln -s My "$certs/MY"
fi
exe=LorveRo.Host/bin/Release/net48/LorveRo.Host.exe
[ -f "$exe" ] || dotnet build Security.sln -c Release -nologo -v q
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$exe"
fi
exec xvfb-run -a mono "$exe"
