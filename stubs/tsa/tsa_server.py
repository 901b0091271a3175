#!/usr/bin/env python3
"""Stand-in for a TSA (RFC 3161 over HTTP) for tests and tries: every POSTed request is really
signed by `openssl ts -reply` with the certificate and key given.

    tsa_server.py PORT TSA_CERT TSA_KEY CA_CERT [USER:PASSWORD]

Listens on 127.0.0.1. With USER:PASSWORD, a request without that basic authentication gets 401.
"""
import base64
import http.server
import os
import subprocess
import sys
import tempfile

PORT, CERT, KEY, CA = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
AUTH = sys.argv[5] if len(sys.argv) > 5 else None
WORK = tempfile.mkdtemp(prefix="tsa-")
CONFIG = os.path.join(WORK, "tsa.cnf")
with open(CONFIG, "w") as f:
    f.write(f"""[tsa]
default_tsa = tsa_config
[tsa_config]
dir = {WORK}
serial = {WORK}/serial
signer_cert = {CERT}
signer_key = {KEY}
certs = {CA}
signer_digest = sha256
default_policy = 1.2.3.4.1
other_policies = 1.2.3.4.5
digests = sha1, sha256, sha384, sha512
accuracy = secs:1
ordering = no
tsa_name = no
ess_cert_id_chain = no
ess_cert_id_alg = sha256
""")
with open(os.path.join(WORK, "serial"), "w") as f:
    f.write("01\n")


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        if AUTH and self.headers.get("Authorization") != "Basic " + base64.b64encode(AUTH.encode()).decode():
            self.send_response(401)
            self.end_headers()
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        fd, query = tempfile.mkstemp(dir=WORK)
        os.write(fd, body)
        os.close(fd)
        reply = query + ".tsr"
        result = subprocess.run(["openssl", "ts", "-reply", "-config", CONFIG, "-queryfile", query,
                                 "-out", reply], capture_output=True)
        if result.returncode != 0:
            self.send_response(500)
            self.end_headers()
            return
        with open(reply, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/timestamp-reply")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


http.server.ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
