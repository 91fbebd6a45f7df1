#!/usr/bin/env python3
"""Stand-in for the app's backend: serves, from a folder of its own, what the app asks of it (configuration,
localization, card stream and cards, targets, datasets, content files) and keeps what the app sends (analytics
batches, screenshots, posted targets), answering as the app's code expects. Listens on 127.0.0.1 only.

    python3 stubs/server/server.py [--port 8642] [--data stubs/server/data] [--keep DIR]

GET/HEAD /<path> answers the file data/<path> (or data/<path>.json), with Last-Modified, Content-Length and
ETag. POST /target answers the posted id's target (data/target/vws_target/<id>/<platform>); POST
/screenshots.json keeps the uploaded image and answers its share and image URLs; POST /analytics keeps the
batch. What it keeps goes under --keep (received/ beside the data folder by default) and is served back
under /received/.
"""
import argparse, email.parser, email.policy, email.utils, hashlib, io, itertools, json, os, sys, threading, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

counter = itertools.count(1)
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("server: " + (fmt % args) + "\n")

    def find(self, path):
        parts = [p for p in urllib.parse.unquote(path).split("/") if p and p not in (".", "..")]
        if parts and parts[0] == "received":
            base, parts = self.server.keep, parts[1:]
        else:
            base = self.server.data
        candidate = os.path.join(base, *parts) if parts else base
        for name in (candidate, candidate + ".json"):
            if os.path.isfile(name):
                return name
        return None

    def send_body(self, status, body, content_type="application/json", headers=None):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for key, value in (headers or {}).items():
            self.send_header(key, value)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def send_json(self, status, value):
        self.send_body(status, json.dumps(value).encode())

    def serve_file(self):
        name = self.find(urllib.parse.urlsplit(self.path).path)
        if name is None:
            return self.send_json(404, {"error": "not found"})
        with open(name, "rb") as f:
            body = f.read()
        stat = os.stat(name)
        headers = {"Last-Modified": email.utils.formatdate(stat.st_mtime, usegmt=True),
                   "ETag": '"%s"' % hashlib.md5(("%s-%s" % (stat.st_mtime_ns, stat.st_size)).encode()).hexdigest()}
        kind = "application/json" if name.endswith(".json") else "application/octet-stream"
        self.send_body(200, body, kind, headers)

    do_GET = serve_file
    do_HEAD = serve_file

    def keep(self, folder, name, data):
        target = os.path.join(self.server.keep, folder)
        os.makedirs(target, exist_ok=True)
        with open(os.path.join(target, name), "wb") as f:
            f.write(data)
        return "http://%s:%d/received/%s/%s" % (self.server.server_address[0], self.server.server_address[1], folder, name)

    def do_POST(self):
        path = urllib.parse.urlsplit(self.path).path.rstrip("/")
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length)
        with lock:
            number = next(counter)
        if path.endswith("/screenshots.json"):
            message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
                b"Content-Type: " + self.headers.get("Content-Type", "").encode() + b"\r\n\r\n" + body)
            parts = {p.get_param("name", header="content-disposition"): p.get_payload(decode=True) for p in message.iter_parts()}
            if "screenshot[file]" not in parts:
                return self.send_json(400, {"error": "no screenshot[file]"})
            image = self.keep("screenshots", "%d.png" % number, parts.pop("screenshot[file]"))
            fields = {k: v.decode("utf-8", "replace") for k, v in parts.items()}
            self.keep("screenshots", "%d.json" % number, json.dumps(fields).encode())
            base = "http://%s:%d" % self.server.server_address
            return self.send_json(201, {"share_url": "%s/received/screenshots/%d.json" % (base, number), "image_url": image})
        if path.endswith("/target"):
            self.keep("targets", "%d.txt" % number, body)
            form = urllib.parse.parse_qs(body.decode("ascii", "replace"))
            target = self.find("/target/vws_target/%s/%s" % (form.get("id", [""])[0], form.get("platform", ["android"])[0]))
            if target is None:
                return self.send_json(404, {"error": "no such target"})
            with open(target, "rb") as f:
                return self.send_body(200, f.read())
        if path.endswith("/analytics"):
            self.keep("analytics", "%d.json" % number, body)
            return self.send_json(200, {"status": "ok"})
        return self.send_json(404, {"error": "not found"})


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8642)
    parser.add_argument("--data", default=os.path.join(here, "data"))
    parser.add_argument("--keep", default=None)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.data = os.path.abspath(args.data)
    server.keep = os.path.abspath(args.keep or os.path.join(os.path.dirname(server.data), "received"))
    print("server: serving %s on 127.0.0.1:%d" % (server.data, args.port), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
