#!/usr/bin/env python3
"""Stand-in for the public weather-query service that Bellabex.Modules.Weather.WeatherViewModel
reads (GET ...?q=select * from weather.forecast where woeid in (select woeid from geo.places(1)
where text="LOCATION")&format=xml). That service no longer exists.

It answers in the service's XML shape (yweather:location, wind, atmosphere, and an item with
yweather:condition and one yweather:forecast per day, in Fahrenheit, inches of mercury and mph),
from a JSON data file of conditions per location (the key, compared without case):

  {"lyon": {"city": "Lyon",
            "condition": {"code": "30", "temp": "59"},
            "atmosphere": {"humidity": "62", "pressure": "29.92"},
            "wind": {"chill": "57", "direction": "100", "speed": "10"},
            "forecast": [{"code": "30", "high": "64", "low": "48"}, ...]}}   (today first)

An unknown location gets an empty result, as the service gave. The file is read on each request.

Usage: python3 weather_server.py DATAFILE PORT   (listens on 127.0.0.1:PORT)
Setting: WeatherServiceUrl = http://127.0.0.1:PORT/v1/public/yql
"""
import datetime
import json
import re
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import quoteattr

YWEATHER = "http://xml.weather.yahoo.com/ns/rss/1.0"


def element(name, values):
    return "<yweather:%s %s/>" % (name, " ".join("%s=%s" % (k, quoteattr(str(v))) for k, v in values.items()))


def answer(location):
    with open(sys.argv[1], encoding="utf-8") as f:
        places = {k.lower(): v for k, v in json.load(f).items()}
    place = places.get((location or "").strip().lower())
    if place is None:
        return '<query xmlns:yahoo="http://www.yahooapis.com/v1/base.rng" yahoo:count="0"><results/></query>'
    today = datetime.date.today()
    forecasts = []
    for i, day in enumerate(place["forecast"]):
        date = today + datetime.timedelta(days=i)
        forecasts.append(element("forecast", dict(day, day=date.strftime("%a"), date=date.strftime("%d %b %Y"))))
    return ('<query xmlns:yahoo="http://www.yahooapis.com/v1/base.rng" yahoo:count="1"><results>'
            '<channel xmlns:yweather="%s">%s%s%s<item>%s%s</item></channel></results></query>') % (
        YWEATHER, element("location", {"city": place["city"]}), element("wind", place["wind"]),
        element("atmosphere", place["atmosphere"]), element("condition", place["condition"]), "".join(forecasts))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        query = parse_qs(urlsplit(self.path).query).get("q", [""])[0]
        match = re.search(r'text="([^"]*)"', query)
        data = ('<?xml version="1.0" encoding="UTF-8"?>' + answer(match and match.group(1))).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = HTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
    print("listening", server.server_port, flush=True)
    server.serve_forever()
