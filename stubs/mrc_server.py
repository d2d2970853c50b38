#!/usr/bin/env python3
# Stand-in for the MRC server: the client's HTTP+JSON API (sign-in, device group, gateway tunnels, OpenVPN config).
import argparse, json, secrets, threading
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

GW_KEYS = ["uuid", "name", "type", "network", "status", "enable", "valid", "autoMapping", "vpnIp", "localip",
           "localmask", "broadcast", "multicast", "tunnelControl"]
DEV_KEYS = ["uuid", "name", "deviceip", "vpnIp", "deviceMac", "status", "type", "network", "list", "connected", "healthCheck"]
FMT = "%Y-%m-%d %H:%M:%S"

ap = argparse.ArgumentParser()
ap.add_argument("--data", required=True)
ap.add_argument("--port", type=int, default=8080)
ap.add_argument("--ca", required=True)
ap.add_argument("--mqtt", default="localhost:8883")
args = ap.parse_args()
with open(args.data) as f:
    DATA = json.load(f)
with open(args.ca) as f:
    CA = f.read()
lock = threading.Lock()
opened = {}   # client uuid -> list of open gateway uuids
codes = {}    # client uuid -> (code, expiry)


def log(*a):
    print(datetime.now().strftime(FMT), *a, flush=True)


def err(msg, code=0):
    return {"error": True, "errorCode": code, "message": msg}


def find_client(uuid):
    for g in DATA["groups"]:
        for a in g["accounts"]:
            if a["uuid"] == uuid:
                return g, a
    return None, None


def gateway(g, uuid):
    return next((w for w in g["gateways"] if w["uuid"] == uuid), None)


def signin(q):
    g = next((g for g in DATA["groups"] if g["name"] == q.get("group")), None)
    a = g and next((a for a in g["accounts"] if a["uid"] == q.get("uid")), None)
    if not a:
        return err("Client not found.", 1104)
    if a["pwd"] != q.get("pwd"):
        return err("Incorrect user name or password.")
    if not a.get("enable", True):
        return err("Client disabled.", 1109)
    now = datetime.now()
    to = datetime.strptime(a["to"], FMT)
    if datetime.strptime(a["from"], FMT) > now:
        return err("Client service period not yet started.", 1107)
    if to < now:
        return err("Client service period expired.", 1103)
    if a.get("two_factor"):
        code = q.get("code") or ""
        if not code:
            c, exp = "%06d" % secrets.randbelow(1000000), now + timedelta(minutes=5)
            codes[a["uuid"]] = (c, exp)
            log("e-mail to %s: verification code %s" % (a["email"], c))
            return {"error": False, "two_factor_auth": True, "email": a["email"],
                    "expire_access_code": exp.strftime("%Y:%m:%d %H:%M:%S")}
        c = codes.get(a["uuid"])
        if not c or c[0] != code or c[1] < now:
            return err("Incorrect verification code.", 1110)
        del codes[a["uuid"]]
    n = g["network"]
    return {"error": False, "two_factor_auth": False, "uuid": a["uuid"], "name": a["name"], "id": a["id"],
            "groupUuid": g["uuid"], "ip": a["ip"], "network": "%d.%d.0.0/16" % (n >> 8, n % 256),
            "clientExpireFrom": a["from"], "clientExpireTo": a["to"],
            "diffTime": str(int((to - now).total_seconds() * 1000)), "hsPreAuthKey": secrets.token_hex(24),
            "vpnServer": "http://127.0.0.1:%d/headscale" % args.port, "mqttServer": args.mqtt,
            "mqtt_password": secrets.token_urlsafe(16), "ssl_cacrt": CA}


def client_call(path, q):
    if path not in ("signout", "clear", "disconnect", "group", "connect", "ovpn"):
        return None
    cid = q.get("clientUuid")
    g, a = find_client(cid)
    if not a:
        return err("Client not found.", 1104)
    op = opened.setdefault(cid, [])
    if path in ("signout", "clear"):
        op.clear()
        return {"error": False}
    if path == "disconnect":
        opened[cid] = [u for u in op if u not in (q.get("gatewayUuids") or [])]
        return {"error": False}
    if path == "group":
        gws = [dict({k: w[k] for k in GW_KEYS if k in w},
                    Devices=[{k: d[k] for k in DEV_KEYS if k in d} for d in w["Devices"]] if "Devices" in w else None)
               for w in g["gateways"]]
        return {"error": False, "name": g["name"], "network": g["network"], "show_localip": g["show_localip"],
                "max_connection": g["max_connection"], "licenseNode": g["licenseNode"],
                "currentConnected": len(op), "Clients": gws}
    if path == "connect":
        r, false_tunnel = {"error": False, "errorCode": 0, "message": ""}, []
        for u in q.get("gatewayUuids") or []:
            w = gateway(g, u)
            if u in op or not w:
                continue
            if w.get("tunnelControl", 0) > 0 and not w.get("tunnelOpen", False):
                false_tunnel.append(u)
                r = err("Tunnel Control is off on the gateway.")
            elif len(op) >= g["licenseNode"] + g["max_connection"]:
                r = err("Concurrent connected node limit reached.", 1106)
                break
            else:
                op.append(u)
        r["falseTunnelUuids"] = false_tunnel or None
        return r
    if path == "ovpn":
        u = q.get("gatewayUuid")
        w = gateway(g, u)
        if u not in op or not w or w.get("broadcast", 0) + w.get("multicast", 0) <= 0:
            return err("Gateway is not connected or has no broadcast/multicast.")
        ovpn = ("# MRC gateway: %s\n# p2p link to a local UDP port; no device, routes or addresses are touched\n"
                "dev null\nproto udp\nremote 127.0.0.1 11940\nnobind\nverb 3\n" % w["name"])
        return {"error": False, "ovpn": ovpn}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            q = json.loads(body or b"{}")
        except ValueError:
            q = {}
        path = self.path.split("?")[0]
        with lock:
            if path == "/api/client/signin":
                r = signin(q)
            elif path.startswith("/api/client/"):
                r = client_call(path[len("/api/client/"):], q)
            else:
                r = None
        if r is None:
            self.send_error(404)
            return
        log("POST", path, json.dumps({k: v for k, v in q.items() if k != "pwd"}), "->",
            json.dumps({k: v for k, v in r.items() if k in ("error", "errorCode", "message", "falseTunnelUuids")}))
        out = json.dumps(r).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(out)))
        self.end_headers()
        self.wfile.write(out)

    def log_request(self, *a):
        pass

    def log_message(self, fmt, *a):
        log(fmt % a)


log("MRC server stand-in on http://127.0.0.1:%d" % args.port)
ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
