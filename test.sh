#!/bin/sh
# Builds the app, its stand-ins and the tests, then runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Game.Tests.csproj -nologo -v q -clp:NoSummary
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono --debug "$runner" tests/bin/Debug/net48/Game.Tests.dll -noshadow -parallel none "$@"
