#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono (DISPLAY must name an X server).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Dashboard.Tests -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
log=$(mktemp)
trap 'rm -f "$log"' EXIT
mono "$runner" tests/Dashboard.Tests/bin/Debug/net48/Dashboard.Tests.dll -parallel none "$@" | tee "$log"
# The summary once more as a plain line: N passed, N failed.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" |
  awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
