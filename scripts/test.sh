#!/usr/bin/env bash
# Builds the solution, puts the test certificates into a Mono store of their own (not the user's)
# and runs the xunit tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Security.sln -c Release -nologo -v q
export XDG_CONFIG_HOME="$(mktemp -d)"
for name in signer expired; do
    certmgr -importKey -c -p LorveRo123 My "tests/data/$name.pfx" > /dev/null
    certmgr -add -c -p LorveRo123 My "tests/data/$name.pfx" > /dev/null
done
cert-sync --quiet --user tests/data/issuer.pem
certmgr -add -crl CA tests/data/issuer.crl > /dev/null
# A certificate (no key) that its own test CA lists as revoked.
certmgr -add -c My tests/data/revoked.cer > /dev/null
cert-sync --quiet --user tests/data/revoking-issuer.pem
certmgr -add -crl CA tests/data/revoking-issuer.crl > /dev/null
# Mono keeps new X509Store(StoreLocation.CurrentUser), the store "MY", apart from "My".
ln -s My "$XDG_CONFIG_HOME/.mono/certs/MY"
# The runner goes beside the tests, so that the program's folder (Application.ExecutablePath)
# holds Resources/times.ttf as it does beside LorveRo.Host.exe.
bin=tests/LorveRo.Tests/bin/Release/net48
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* "$bin/"
status=0
MONO_IOMAP=all xvfb-run -a mono "$bin/xunit.console.exe" "$bin/LorveRo.Tests.dll" -noshadow -xml "$XDG_CONFIG_HOME/results.xml" || status=$?
python3 - "$XDG_CONFIG_HOME/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
runs = ET.parse(sys.argv[1]).getroot().findall("assembly")
print("%d passed, %d failed" % (sum(int(a.get("passed")) for a in runs), sum(int(a.get("failed")) + int(a.get("errors", 0)) for a in runs)))
PY
exit $status
