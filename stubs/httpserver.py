# A stand-in for the BIGMAIL server's HTTP pages (download.aspx, upload.aspx, licence.aspx),
# which can't be had: enough of them to exercise the add-in's HTTP transfers. Standard library only.
#
#   /usr/bin/python3 stubs/httpserver.py --root DIR [--port 80]
#
#   GET/HEAD /download.aspx?file=REL          the file ROOT/REL (206 with Range: bytes=N-), 404 if absent
#   HEAD     /upload.aspx?file=REL            Content-Length of ROOT/REL, 404 if absent
#   POST     /upload.aspx?file=REL[&offset=N] stores the body as ROOT/REL (with offset: truncates at N, appends)
#   POST     /upload.aspx?delete=REL          deletes ROOT/REL, 404 if absent
#   GET      /licence.aspx?email=..&code=..   always "Refused"
import argparse
import os
import re
import shutil
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

ROOT = ""


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, format, *args):
        pass

    def parse(self):
        parts = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(parts.query).items()}
        return parts.path.lower(), query

    def local(self, rel):
        """The path of REL under ROOT, or None when it escapes ROOT."""
        path = os.path.realpath(os.path.join(ROOT, rel))
        if os.path.commonpath([ROOT, path]) != ROOT or path == ROOT:
            return None
        return path

    def answer(self, code, body=b"", head=False, headers=None):
        self.send_response(code)
        for name, value in (headers or {}).items():
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if not head:
            self.wfile.write(body)

    def do_GET(self):
        self.get(False)

    def do_HEAD(self):
        self.get(True)

    def get(self, head):
        page, query = self.parse()
        if page == "/licence.aspx" and not head:
            self.answer(200, b"Refused")
            return
        if page not in ("/download.aspx", "/upload.aspx") or "file" not in query:
            self.answer(404, b"Not found", head)
            return
        path = self.local(query["file"])
        if path is None:
            self.answer(403, b"Forbidden", head)
            return
        if not os.path.isfile(path):
            self.answer(404, b"Not found", head)
            return
        size = os.path.getsize(path)
        if page == "/upload.aspx":
            if not head:
                self.answer(404, b"Not found")
                return
            self.send_response(200)
            self.send_header("Content-Length", str(size))
            self.end_headers()
            return
        start = 0
        match = re.fullmatch(r"bytes=(\d+)-", self.headers.get("Range", "").strip())
        if match:
            start = int(match.group(1))
            if start >= size:
                self.answer(416, b"", head, {"Content-Range": "bytes */%d" % size})
                return
            self.send_response(206)
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, size - 1, size))
        else:
            self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(size - start))
        self.end_headers()
        if not head:
            with open(path, "rb") as f:
                f.seek(start)
                shutil.copyfileobj(f, self.wfile)

    def do_POST(self):
        page, query = self.parse()
        remaining = int(self.headers.get("Content-Length", "0"))
        if page != "/upload.aspx" or not ("file" in query or "delete" in query):
            self.rfile.read(remaining)
            self.answer(404, b"Not found")
            return
        path = self.local(query.get("file", query.get("delete")))
        if path is None:
            self.rfile.read(remaining)
            self.answer(403, b"Forbidden")
            return
        if "delete" in query:
            self.rfile.read(remaining)
            if not os.path.isfile(path):
                self.answer(404, b"Not found")
                return
            os.remove(path)
            self.answer(200, b"OK")
            return
        os.makedirs(os.path.dirname(path), exist_ok=True)
        if "offset" in query and os.path.isfile(path):
            f = open(path, "r+b")
            f.truncate(int(query["offset"]))
            f.seek(int(query["offset"]))
        else:
            f = open(path, "wb")
        with f:
            while remaining > 0:
                try:
                    chunk = self.rfile.read(min(65536, remaining))
                except OSError:
                    chunk = b""
                if not chunk:
                    # The client stopped halfway: keep what came, for a resume.
                    self.close_connection = True
                    return
                f.write(chunk)
                remaining -= len(chunk)
        self.answer(200, b"OK")


def main():
    global ROOT
    parser = argparse.ArgumentParser(description="Stand-in for the BIGMAIL server's HTTP pages.")
    parser.add_argument("--root", required=True, help="directory the pages serve and store files in")
    parser.add_argument("--port", type=int, default=80)
    args = parser.parse_args()
    ROOT = os.path.realpath(args.root)
    ThreadingHTTPServer(("", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
