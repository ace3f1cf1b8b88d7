#!/usr/bin/env python3
# Stand-in for the update server that ApiClient.QueryAsync posts to (not reachable here).
# It answers the form post (serchPackageName, AssemblyVersion) with the JSON array of update
# entries that the data file holds for the posted package name, or [] when it holds none.
# Usage: update_server.py <port> <data file>; the data file is JSON: {"<package>": [{"version": 1.5,
# "Url": "...", "Logs": ["..."]}]}. Point the program at it with
# UPDATE_SERVER_URL=http://127.0.0.1:<port>/VolumeHotKeys/Update/
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        with open(sys.argv[2]) as data:
            entries = json.load(data).get(form.get("serchPackageName", [""])[0], [])
        body = json.dumps(entries).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
