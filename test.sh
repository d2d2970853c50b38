#!/bin/bash
# Builds everything and runs all tests under Xvfb, with the MQTT broker, the MRC server stand-in
# and the tailscale stand-in (stubs/) that they need. Prints "N passed, N failed" last.
set -e
top=$(cd "$(dirname "$0")" && pwd)
export MRC_STATE=${MRC_STATE:-/tmp/mrc-tests} MQTT_PORT=${MQTT_PORT:-18883} MONO_IOMAP=all PATH="$top/stubs:$PATH"
export MRC_SERVER=127.0.0.1:${MRC_PORT:-18080}
dotnet build -v q -nologo "$top/VPNClient.slnx"
bash "$top/stubs/broker.sh"
python3 "$top/stubs/mrc_server.py" --data "$top/stubs/mrc_data.json" --port "${MRC_SERVER#*:}" --ca "$MRC_STATE/ca.pem" --mqtt "localhost:$MQTT_PORT" > "$MRC_STATE/mrc_server.log" 2>&1 &
server=$!
trap 'kill $server; bash "$top/stubs/broker.sh" stop' EXIT
cd "$top/tests/VPNClient.Tests/bin/Debug/net48"
rm -rf Logs client.cfg results.xml
set +e
timeout ${TEST_TIMEOUT:-1800} xvfb-run -a ${XVFB_ARGS:-} -s "-screen 0 1024x768x24" mono "$(dotnet nuget locals global-packages -l | sed "s/^[^/]*//")xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" VPNClient.Tests.dll -noshadow -xml results.xml "$@"
rc=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("results.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $rc
