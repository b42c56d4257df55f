#!/usr/bin/env python3
"""Stand-in for the Bellabex licence server used by Bellabex.LicenseCheck.LicenseManager, and for
the connectivity probe of Norbezo.Utils.Common.CheckInternetConnection (POST .../test).

It refuses every subscribe, check and unsubscribe with error number 2 (invalid key); it never
grants a licence. Each licence request is printed on stdout as "<path> <form as JSON>".

Usage: python3 licence_server.py PORT   (listens on 127.0.0.1:PORT)
Settings: LicenceServerUrl and InternetCheckUrl = http://127.0.0.1:PORT/api
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

INVALID_KEY = 2


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode("utf-8")).items()}
        path = self.path.split("?")[0].rstrip("/").rsplit("/", 1)[-1]
        if path == "test":
            body = {"value": form.get("value", "")}
        elif path in ("subscribe", "check", "unsubscribe"):
            print(path, json.dumps(form, sort_keys=True), flush=True)
            body = {"success": False, "errorNumber": INVALID_KEY}
        else:
            self.send_error(404)
            return
        data = json.dumps(body, separators=(",", ":")).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening", server.server_port, flush=True)
    server.serve_forever()
