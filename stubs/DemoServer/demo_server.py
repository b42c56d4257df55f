#!/usr/bin/env python3
"""Stand-in for the download server of the launcher's demo content (http://downloads.vendor.example/*.dym,
setting DemoDownloadUrl of Launcher.Core's SplashScreenViewModel).

GET /<name>.dym answers ROOT/<name>.dym when that file exists, else ROOT/<name>/ packed on the fly as
a .dym package the way Norbezo.Archive.GzipManager unpacks it: a zip archive of the folder's
content (the launcher expects a data/ folder and an app/ folder in it). Anything else is 404.
Each request is printed on stdout as "GET <path>".

Usage: python3 demo_server.py PORT ROOT   (listens on 127.0.0.1:PORT)
"""
import io
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, HTTPServer

ROOT = "."


def pack(folder):
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as archive:
        for parent, _, files in os.walk(folder):
            for name in files:
                path = os.path.join(parent, name)
                archive.write(path, os.path.relpath(path, folder).replace(os.sep, "/"))
    return buffer.getvalue()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        print("GET", self.path, flush=True)
        name = os.path.basename(self.path.split("?")[0])
        if not name.endswith(".dym"):
            self.send_error(404)
            return
        file = os.path.join(ROOT, name)
        folder = os.path.join(ROOT, name[:-4])
        if os.path.isfile(file):
            with open(file, "rb") as f:
                data = f.read()
        elif os.path.isdir(folder):
            data = pack(folder)
        else:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    ROOT = sys.argv[2]
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening", server.server_port, flush=True)
    server.serve_forever()
