#!/usr/bin/env python3
"""Stand-in for the Selrolio back office (https://service.example/api/), which serves the
catalogue and ads updates read by Bellabex.Modules.GenericAdmin.GenericAdminWrapper and
Bellabex.Modules.Ads.AdsWrapper, and the media files they download.

Usage: python3 back_office.py DATAFILE PORT   (listens on 127.0.0.1:PORT)
Setting: BackOfficeUrl = http://127.0.0.1:PORT/api/

DATAFILE (JSON, read again on every request) holds the whole catalogue in the shapes the program
reads, plus:
  "apiKey": the API key the back office accepts; "timestamp": the back office's current time;
  "medias": [{"id", "file"}]: files beside DATAFILE, served as {"id", "url", "size"};
  "ads": [{"id", "title", "url", "file", "deleted"}].
Every term, option, option value, item, media, ad and the dataset may carry "updated" (default 1);
a request with ?timestamp=T gets only what was updated after T (T = 0, a first install, gets all).
Deleted entries stay in the file with "deleted": true.

  GET /api/updates/check?timestamp=T&apiKey=K  -> {"hasUpdates": bool}
  GET /api/updates?timestamp=T&apiKey=K        -> {"success", "code", "timestamp", "updates"}
  GET /api/ads/check?timestamp=T&licenceKey=L  -> {"hasUpdates": bool}
  GET /api/ads?timestamp=T&licenceKey=L        -> {"success", "code", "timestamp", "updates": {"ads"}}
  GET /media/FILE                              -> the file
A wrong API key or an empty licence key gets success false with code 2 (EErrorCodes.InvalidKey).
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

INVALID_KEY = 2
DATA_FILE = os.path.abspath(sys.argv[1])
PORT = int(sys.argv[2])


def load():
    with open(DATA_FILE, encoding="utf-8") as f:
        return json.load(f)


def after(entries, since):
    """The entries updated after since, without their "updated" mark."""
    return [{k: v for k, v in e.items() if k != "updated"} for e in entries or []
            if e.get("updated", 1) > since]


def media(file):
    size = os.path.getsize(os.path.join(os.path.dirname(DATA_FILE), file))
    return {"url": "http://127.0.0.1:%d/media/%s" % (PORT, file), "size": size}


def catalogue(data, since):
    medias = [dict(media(m["file"]), id=m["id"]) for m in after(data.get("medias"), since)]
    dataset = after([data["dataset"]], since) if data.get("dataset") else []
    return {
        "fileUpdates": medias,
        "medias": medias,
        "taxonomies": [{"name": t["name"], "terms": after(t["terms"], since)} for t in data.get("taxonomies", [])],
        "options": after(data.get("options"), since),
        "optionValues": after(data.get("optionValues"), since),
        "items": after(data.get("items"), since),
        "dataset": dataset[0] if dataset else None,
    }


def has_updates(updates):
    return any(any(t["terms"] for t in v) if k == "taxonomies" else v for k, v in updates.items())


def ads(data, since):
    served = []
    for ad in after(data.get("ads"), since):
        file = ad.pop("file", None)
        if file:
            ad["media"] = dict(media(file), id=ad["id"])
        served.append(ad)
    return served


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path.startswith("/media/"):
            path = os.path.join(os.path.dirname(DATA_FILE), os.path.basename(url.path))
            if not os.path.isfile(path):
                self.send_error(404)
                return
            with open(path, "rb") as f:
                self.send(f.read(), "application/octet-stream")
            return
        data = load()
        since = int(query.get("timestamp", "0"))
        resource = url.path[len("/api/"):].strip("/") if url.path.startswith("/api/") else ""
        if resource in ("updates", "updates/check"):
            allowed = query.get("apiKey") == data["apiKey"]
            updates = catalogue(data, since) if allowed else None
        elif resource in ("ads", "ads/check"):
            allowed = bool(query.get("licenceKey"))
            updates = {"ads": ads(data, since)} if allowed else None
        else:
            self.send_error(404)
            return
        if resource.endswith("check"):
            body = {"hasUpdates": allowed and has_updates(updates)}
        elif allowed:
            body = {"success": True, "code": 0, "timestamp": data["timestamp"], "updates": updates}
        else:
            body = {"success": False, "code": INVALID_KEY, "timestamp": 0, "updates": None}
        self.send(json.dumps(body).encode("utf-8"), "application/json")

    def send(self, data, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    print("listening on 127.0.0.1:%d" % PORT, flush=True)
    server.serve_forever()
