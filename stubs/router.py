#!/usr/bin/env python3
"""STAND-IN for a DSL router, a device that is not rebuilt here, so that the example can be run.

Serves the files of FOLDER over HTTP on 127.0.0.1:PORT (the request path with its query, such as
cgi/getcl.exe?InetStat&WANIP, names the file) and answers SSDP M-SEARCH on 127.0.0.1:1900 with a
LOCATION that points at DESCRIPTION in that folder.

usage: python3 stubs/router.py FOLDER PORT DESCRIPTION
"""
import http.server
import os
import socket
import sys
import threading


def main():
    if len(sys.argv) != 4:
        sys.exit(__doc__)
    folder, port, description = sys.argv[1], int(sys.argv[2]), sys.argv[3]
    location = "http://127.0.0.1:%d/%s" % (port, description)

    class Pages(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            path = os.path.join(folder, self.path.lstrip("/"))
            if not os.path.isfile(path):
                self.send_error(404)
                return
            with open(path, "rb") as page:
                body = page.read()
            self.send_response(200)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    def answer_searches():
        udp = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        udp.bind(("127.0.0.1", 1900))
        while True:
            search, sender = udp.recvfrom(2048)
            if search.startswith(b"M-SEARCH"):
                udp.sendto(("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: %s\r\n"
                            "SERVER: stand-in UPnP/1.0\r\nST: urn:dslforum-org:device:InternetGatewayDevice:1\r\n"
                            "USN: uuid:stand-in-router\r\n\r\n" % location).encode(), sender)

    threading.Thread(target=answer_searches, daemon=True).start()
    print("stand-in router: pages of %s on 127.0.0.1:%d, SSDP on 127.0.0.1:1900" % (folder, port), flush=True)
    http.server.ThreadingHTTPServer(("127.0.0.1", port), Pages).serve_forever()


if __name__ == "__main__":
    main()
