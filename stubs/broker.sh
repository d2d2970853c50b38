#!/bin/bash
# Local MQTT broker for tests: Debian's mosquitto with a TLS listener on 127.0.0.1 and a private CA.
# Usage: broker.sh [stop]. State (ca.pem, certs, mosquitto.conf, log, pid) in ${MRC_STATE:-/tmp/mrc-stubs}.
set -e
D=${MRC_STATE:-/tmp/mrc-stubs}
PORT=${MQTT_PORT:-8883}
mkdir -p "$D"
cd "$D"
if [ "$1" = stop ]; then
    [ -f mosquitto.pid ] && kill "$(cat mosquitto.pid)" 2>/dev/null || true
    rm -f mosquitto.pid
    exit 0
fi
if [ ! -f ca.pem ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=mrc-test-ca -keyout ca.key -out ca.pem 2>/dev/null
    rm -f server.pem
fi
if [ ! -f server.pem ]; then
    openssl req -newkey rsa:2048 -nodes -subj /CN=localhost -keyout server.key -out server.csr 2>/dev/null
    printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\n' > server.ext
    openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 3650 -extfile server.ext -out server.pem 2>/dev/null
fi
cat > mosquitto.conf <<CONF
listener $PORT 127.0.0.1
cafile $D/ca.pem
certfile $D/server.pem
keyfile $D/server.key
allow_anonymous true
persistence false
log_dest file $D/mosquitto.log
pid_file $D/mosquitto.pid
user $(id -un)
CONF
if [ -f mosquitto.pid ] && kill -0 "$(cat mosquitto.pid)" 2>/dev/null; then
    exit 0
fi
mosquitto -c "$D/mosquitto.conf" -d
for i in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && exit 0
    sleep 0.1
done
echo "mosquitto did not start, see $D/mosquitto.log" >&2
exit 1
