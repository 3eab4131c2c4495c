#!/usr/bin/env bash
# Builds everything and runs every test: the .NET tests with dotnet test, then LogViewer's net48
# tests under Mono and Xvfb with the xunit console runner.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build lorlaVel.slnx
dotnet test lorlaVel.slnx --no-build
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/LogViewer.Tests/bin/Debug/net48/LogViewer.Tests.dll
