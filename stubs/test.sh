#!/usr/bin/env bash
# The test command: machine setup (as root), then builds and runs every test. The tests start the
# back-end stand-in and the app through the launcher themselves.
set -euo pipefail
cd "$(dirname "$0")/.."

bash stubs/setup.sh >/dev/null
dotnet build PelvoFen.sln -nologo -v q
dotnet test tests/PelvoFen.Tests/PelvoFen.Tests.csproj --no-build -nologo
