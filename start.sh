#!/bin/bash
# Starts the client with what it needs from stubs/: the MQTT broker, the MRC server stand-in and the
# tailscale stand-in. Under Xvfb when there is no display. The client runs in $MRC_STATE/client,
# where its client.cfg is (made on the first start, pointing at the stand-in on this machine).
set -e
top=$(cd "$(dirname "$0")" && pwd)
export MRC_STATE=${MRC_STATE:-/tmp/mrc-stubs} MQTT_PORT=${MQTT_PORT:-8883} MONO_IOMAP=all PATH="$top/stubs:$PATH"
port=${MRC_PORT:-8080}
dotnet build -v q -nologo "$top/VPNClient/VPNClient.csproj"
bash "$top/stubs/broker.sh"
python3 "$top/stubs/mrc_server.py" --data "$top/stubs/mrc_data.json" --port "$port" --ca "$MRC_STATE/ca.pem" --mqtt "localhost:$MQTT_PORT" > "$MRC_STATE/mrc_server.log" 2>&1 &
server=$!
trap 'kill $server; bash "$top/stubs/broker.sh" stop' EXIT
mkdir -p "$MRC_STATE/client"
cd "$MRC_STATE/client"
[ -f client.cfg ] || echo "{\"server\":\"127.0.0.1:$port\",\"group\":\"demo\",\"uid\":\"alice\",\"pwd\":\"alice123\",\"save_pwd\":true}" > client.cfg
client="$top/VPNClient/bin/Debug/net48/VPNClient.exe"
if [ -n "$DISPLAY" ]; then mono "$client"; else xvfb-run -a -s "-screen 0 1024x768x24" mono "$client"; fi
