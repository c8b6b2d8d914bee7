#!/usr/bin/env bash
# Builds the whole suite and runs the tests under Mono inside xvfb-run; prints "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build ARM.sln -nologo -v:q || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
# The runner is copied beside the tests: programs under test write their settings beside the exe, and a
# background thread of Mono's file dialog may throw after a test closed the dialog, which must not end the run.
runner=tests/ARM.Tests/bin/runner/xunit.console.exe
mkdir -p "$(dirname "$runner")"
cp -r ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/. "$(dirname "$runner")"
sed -i 's|<runtime>|<runtime><legacyUnhandledExceptionPolicy enabled="1"/>|' "$runner.config"
dll=tests/ARM.Tests/bin/Debug/ARM.Tests.dll
xml=tests/ARM.Tests/bin/results.xml
rm -f "$xml"
timeout 1500 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" "$dll" -xml "$xml" -noshadow -parallel none "$@"
python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    r = ET.parse(sys.argv[1]).getroot()
except Exception as e:
    print("0 passed, 1 failed  (no results: %s)" % e); sys.exit(1)
p = f = 0
for a in r.iter("assembly"):
    p += int(a.get("passed", 0)); f += int(a.get("failed", 0)) + int(a.get("errors", 0) or 0)
print("%d passed, %d failed" % (p, f))
sys.exit(1 if f else 0)
PY
