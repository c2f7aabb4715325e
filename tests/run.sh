#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono (DISPLAY must name an X server).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Dashboard.Tests -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$runner" tests/Dashboard.Tests/bin/Debug/net48/Dashboard.Tests.dll -parallel none "$@"
