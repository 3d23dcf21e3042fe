#!/usr/bin/env bash
# Builds TallaVel and runs its tests. The tests start private instances (scripts/start.sh) on ports
# 8090-8097 over fresh temporary data folders, and slapd on 8094, and stop them.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/install.sh"
dotnet build "$root/TallaVel.slnx" -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" "$root/tests/bin/TallaVel.Tests.dll" -noshadow "$@"
