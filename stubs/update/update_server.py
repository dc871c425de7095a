#!/usr/bin/env python3
"""Stand-in for the update server of SimplePackingDesktop (005), serving this machine only.

At start, when "Проверять обновления" is on, 005 asks GET <UpdateCheckUri>?from=<x.y.z>&channel=<n>
(n: 0 stable, 1 test). An answer other than an error or 304 means "a new version"; after a Yes, 005
downloads the same address and hands the file to msiexec.

This server answers from a folder of installers named <channel>_<version>.msi (e.g. 0_1.2.0.msi):
the highest version of the asked channel is sent (200) when it is newer than "from", else
304 Not Modified. A request without from or channel gets 400. The path of the address is not looked at.

    python3 stubs/update/update_server.py FOLDER [--port 8080]

With --port 0 a free port is taken; the first line on stdout names the port either way.
"""
import argparse
import os
import re
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit, parse_qs

NAME = re.compile(r"^(\d+)_(\d+(?:\.\d+)*)\.msi$")


def version(text):
    return tuple(int(x) for x in text.split("."))


def latest(folder, channel):
    """(version, path) of the channel's newest installer, or None."""
    found = []
    for name in os.listdir(folder):
        m = NAME.match(name)
        if m and m.group(1) == channel:
            found.append((version(m.group(2)), os.path.join(folder, name)))
    return max(found) if found else None


def handler(folder):
    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            query = parse_qs(urlsplit(self.path).query)
            try:
                current = version(query["from"][0])
                channel = str(int(query["channel"][0]))
            except (KeyError, ValueError):
                self.send_error(400, "from=<x.y.z>&channel=<n> expected")
                return
            newest = latest(folder, channel)
            if newest is None or newest[0] <= current:
                self.send_response(304)
                self.end_headers()
                return
            with open(newest[1], "rb") as f:
                data = f.read()
            self.send_response(200)
            self.send_header("Content-Type", "application/x-msi")
            self.send_header("Content-Disposition", "attachment; filename=" + os.path.basename(newest[1]))
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

    return Handler


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("folder", help="folder of installers named <channel>_<version>.msi")
    parser.add_argument("--port", type=int, default=8080)
    args = parser.parse_args()
    server = HTTPServer(("127.0.0.1", args.port), handler(args.folder))
    print("update server on port %d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
