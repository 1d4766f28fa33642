#!/bin/bash
# Builds the site and the tests, then runs every test under Mono; the tests start the site themselves (start.sh).
set -e
cd "$(dirname "$0")"
dotnet build src/EvreTix.csproj -nologo -v q
dotnet build tests/EvreTix.Tests.csproj -nologo -v q
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/EvreTix.Tests.dll -noshadow -noappdomain -parallel none "$@"
