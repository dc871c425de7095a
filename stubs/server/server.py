#!/usr/bin/env python3
"""Stand-in for the token server and the modem API server that ServiceTool (002) calls.

Not the real servers: a small HTTP server on this machine that keeps its users, tokens and
modems in memory and answers from what it was sent. It serves, under any base path:

  POST .../token                      password grant (form: username, password, grant_type,
                                      client_id) -> 200 {"access_token": ...} for a user it was
                                      started with, else 401 (400 for another grant type or no
                                      client_id)
  POST {base}/{serial}                register a modem (JSON body kept as its fields) -> 200
  POST {base}/{defect}/reclassify/{serial}
                                      the modem {serial} takes the place of {defect} -> 200
  PUT  {base}/{serial}/settings       JSON body merged into the modem's settings -> 202
  GET  {base}/{serial}/check          -> 200 {"lastconnection": ..., "shutdown": "true"|"false"}
  POST {base}/{serial}/connect        stand-in only: the modem calls in at the back office; sets
                                      lastconnection, and a requested shutdown ("shutdown": "1")
                                      is carried out ("shutdown": "true")

Every call but the token needs "Authorization: Bearer <token>" with a token it gave out (401
otherwise); a modem it does not know gives 404, a body that is not flat JSON 400. A modem that
never called in has lastconnection "0".

    python3 stubs/server/server.py [--port 8080] --user NAME:PASSWORD [--user ...] [--modem SERIAL ...]

With --port 0 it takes a free port. It prints "listening on http://127.0.0.1:PORT" when ready.
"""
import argparse
import json
import secrets
import threading
from datetime import datetime, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit


class Store:
    def __init__(self, users, modems):
        self.users = users
        self.tokens = set()
        self.modems = {serial: new_modem(serial, {}) for serial in modems}
        self.lock = threading.Lock()


def new_modem(serial, fields):
    return dict(fields, serial=serial, settings={}, lastconnection="0", shutdown="false")


def check(modem):
    return {"lastconnection": modem["lastconnection"], "shutdown": modem["shutdown"]}


class Handler(BaseHTTPRequestHandler):
    store = None

    def reply(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()

    def json_body(self):
        text = self.body().strip()
        try:
            values = json.loads(text) if text else {}
        except ValueError:
            return None
        if not isinstance(values, dict) or any(isinstance(v, (dict, list)) for v in values.values()):
            return None
        return {k: str(v) for k, v in values.items()}

    def parts(self):
        return [unquote(p) for p in urlsplit(self.path).path.split("/") if p]

    def authorised(self):
        auth = self.headers.get("Authorization", "")
        if auth.startswith("Bearer ") and auth[7:] in self.store.tokens:
            return True
        self.reply(401, {"error": "unauthorized"})
        return False

    def modem(self, serial):
        modem = self.store.modems.get(serial)
        if modem is None:
            self.reply(404, {"error": "unknown modem " + serial})
        return modem

    def do_POST(self):
        parts = self.parts()
        if parts and parts[-1] == "token":
            return self.token()
        if not self.authorised() or not parts:
            return
        with self.store.lock:
            if len(parts) >= 3 and parts[-2] == "reclassify":
                defect, serial = parts[-3], parts[-1]
                self.body()
                old = self.modem(defect)
                if old is None:
                    return
                fields = {k: v for k, v in old.items() if k not in ("serial", "replacedby")}
                self.store.modems[serial] = dict(fields, serial=serial, settings=dict(old["settings"]), replaces=defect)
                old["replacedby"] = serial
                return self.reply(200, self.store.modems[serial])
            if len(parts) >= 2 and parts[-1] == "connect":
                self.body()
                modem = self.modem(parts[-2])
                if modem is None:
                    return
                modem["lastconnection"] = datetime.now(timezone.utc).isoformat(timespec="milliseconds")
                if modem["settings"].get("shutdown") == "1":
                    modem["shutdown"] = "true"
                return self.reply(200, check(modem))
            fields = self.json_body()
            if fields is None:
                return self.reply(400, {"error": "body is not flat JSON"})
            serial = parts[-1]
            old = self.store.modems.get(serial)
            self.store.modems[serial] = dict(old, **fields) if old else new_modem(serial, fields)
            self.reply(200, self.store.modems[serial])

    def do_PUT(self):
        parts = self.parts()
        if not self.authorised():
            return
        if len(parts) < 2 or parts[-1] != "settings":
            return self.reply(404, {"error": "no such resource"})
        with self.store.lock:
            values = self.json_body()
            if values is None:
                return self.reply(400, {"error": "body is not flat JSON"})
            modem = self.modem(parts[-2])
            if modem is None:
                return
            modem["settings"].update(values)
            if values.get("shutdown") == "1":
                modem["shutdown"] = "false"
            self.reply(202, modem["settings"])

    def do_GET(self):
        parts = self.parts()
        if not self.authorised():
            return
        if len(parts) < 2 or parts[-1] != "check":
            return self.reply(404, {"error": "no such resource"})
        with self.store.lock:
            modem = self.modem(parts[-2])
            if modem is not None:
                self.reply(200, check(modem))

    def token(self):
        form = {k: v[0] for k, v in parse_qs(self.body(), keep_blank_values=True).items()}
        if form.get("grant_type") != "password":
            return self.reply(400, {"error": "unsupported_grant_type"})
        if not form.get("client_id"):
            return self.reply(400, {"error": "invalid_client"})
        if self.store.users.get(form.get("username")) != form.get("password"):
            return self.reply(401, {"error": "invalid_grant"})
        token = secrets.token_urlsafe(24)
        self.store.tokens.add(token)
        self.reply(200, {"access_token": token, "token_type": "Bearer"})


def main():
    parser = argparse.ArgumentParser(description="Token and modem API server stand-in for ServiceTool.")
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--user", action="append", default=[], metavar="NAME:PASSWORD")
    parser.add_argument("--modem", action="append", default=[], metavar="SERIAL", help="a modem known from the start")
    args = parser.parse_args()
    Handler.store = Store(dict(u.split(":", 1) for u in args.user), args.modem)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
