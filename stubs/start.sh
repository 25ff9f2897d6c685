#!/usr/bin/env bash
# The start command: PelvoFen from its Android head on the stand-ins. Runs the machine setup (as root),
# builds, starts the back-end stand-in, runs the launcher (the device: its console screen reads commands
# from standard input) in the foreground, and stops the back end on exit. Arguments go to the launcher.
set -euo pipefail
cd "$(dirname "$0")/.."

bash stubs/setup.sh >/dev/null
dotnet build PelvoFen.sln -nologo -v q >/dev/null

export AWS_ENDPOINT_URL_S3=http://127.0.0.1:9000
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll > "${TMPDIR:-/tmp}/pelvofen-apiserver.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 1 100); do
    curl -s -o /dev/null https://api.timestudy.example/api/Workcenter && break
    sleep 0.2
done

dotnet stubs/Launcher/bin/Debug/net10.0/Launcher.dll "$@"
