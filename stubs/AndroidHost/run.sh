#!/usr/bin/env bash
# Starts the app on the console screen, with the loopback server stand-in on a free port for the
# Obnolia2 API and the simulated Bluetooth devices. Usage: bash stubs/AndroidHost/run.sh
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build stubs/Servers -v q -nologo >/dev/null
dotnet build stubs/AndroidHost -v q -nologo >/dev/null
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --port "$port" --data stubs/Servers/standin-data.json >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do
    (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
done
VALVOTEC_OBNOLIA2_URL="http://127.0.0.1:$port" dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
