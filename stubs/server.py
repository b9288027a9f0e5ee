#!/usr/bin/env python3
"""Stand-in for the outside servers that Phosphor.Global4 calls; it is not the real services.

It listens on 127.0.0.1 only and plays:
  - an HTTP proxy (port 8880) that answers itself for the SMS gateways (http.c123.com/tx/,
    mb345.com:999/ws/batchSend.aspx, inolink.com/ws/BatchSend.aspx, /WS/SelSum.aspx, /ws/Get.aspx)
    and the IP-location service (www.youdao.com/smartresult-xml/search.s?type=ip&q=...);
  - an SMTP server (port 25) that keeps each message as a file;
  - a POP3 greeting (port 110).
The code under test reaches the HTTP part through the proxy setting (http_proxy=http://127.0.0.1:8880).
What it received is kept in the record folder (first argument, default /tmp/phosphor-stubs):
sms.log (gateway, account, mobile, content per line), mail/*.eml, pop3.log.
"""
import ipaddress
import os
import socketserver
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

RECORD = sys.argv[1] if len(sys.argv) > 1 else "/tmp/phosphor-stubs"
# Accounts known to the gateways: password, and balance in messages.
ACCOUNTS = {"demo": ["demo-pwd", 100]}
INBOX = {}  # account -> messages waiting for Get.aspx
lock = threading.Lock()

# Result codes of this stand-in.
OK, BAD_ACCOUNT, BAD_MOBILE, NO_CONTENT, NO_BALANCE = "1", "-1", "-2", "-3", "-4"


def send(gateway, account, pwd, mobiles, content):
    with lock:
        if ACCOUNTS.get(account, [None])[0] != pwd:
            return BAD_ACCOUNT
        numbers = [m for m in mobiles.split(",") if m]
        if not numbers or not all(m.isdigit() and len(m) == 11 for m in numbers):
            return BAD_MOBILE
        if not content:
            return NO_CONTENT
        if ACCOUNTS[account][1] < len(numbers):
            return NO_BALANCE
        ACCOUNTS[account][1] -= len(numbers)
        with open(os.path.join(RECORD, "sms.log"), "a", encoding="utf-8") as log:
            for m in numbers:
                log.write("%s\t%s\t%s\t%s\n" % (gateway, account, m, content.replace("\n", " ")))
                INBOX.setdefault(account, []).append("%s,%s" % (m, content))
        return OK


def location(ip):
    try:
        addr = ipaddress.ip_address(ip)
    except ValueError:
        return "unknown address"
    if addr.is_loopback:
        return "loopback (this machine)"
    if addr.is_private:
        return "private network " + str(ipaddress.ip_network(str(addr) + "/16", strict=False))
    return "public network " + str(ipaddress.ip_network(str(addr) + "/8", strict=False))


class Http(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host, path = url.netloc.lower(), url.path.lower()
        encoding = "gb2312" if host == "inolink.com" else "utf-8"
        q = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True, encoding=encoding).items()}
        if host == "http.c123.com" and path == "/tx/":
            body = send("c123", q.get("uid", ""), q.get("pwd", ""), q.get("mobile", ""), q.get("content", ""))
        elif host in ("mb345.com:999", "inolink.com") and path == "/ws/batchsend.aspx":
            body = send(host.split(":")[0], q.get("CorpID", ""), q.get("Pwd", ""), q.get("Mobile", ""), q.get("Content", ""))
        elif host == "inolink.com" and path in ("/ws/selsum.aspx", "/ws/get.aspx"):
            with lock:
                account = ACCOUNTS.get(q.get("CorpID", ""))
                if account is None or account[0] != q.get("Pwd", ""):
                    body = BAD_ACCOUNT
                elif path == "/ws/selsum.aspx":
                    body = str(account[1])
                else:
                    body = "|".join(INBOX.pop(q["CorpID"], []))
        elif host == "www.youdao.com" and path == "/smartresult-xml/search.s" and q.get("type") == "ip":
            ip = q.get("q", "")
            body = ('<?xml version="1.0" encoding="utf-8"?><smartresult><product type="ip"><ip>%s</ip>'
                    "<location>%s</location></product></smartresult>" % (ip, location(ip)))
        else:
            self.send_error(404)
            return
        data = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


class Smtp(socketserver.StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + "\r\n").encode())

    def handle(self):
        self.reply("220 stand-in SMTP ready")
        while True:
            line = self.rfile.readline().decode("utf-8", "replace").strip()
            verb = line[:4].upper()
            if not line or verb == "QUIT":
                self.reply("221 bye")
                return
            if verb in ("EHLO", "HELO", "MAIL", "RCPT", "RSET", "NOOP"):
                self.reply("250 ok")
            elif verb == "DATA":
                self.reply("354 end with .")
                lines = []
                while True:
                    data = self.rfile.readline().decode("utf-8", "replace")
                    if data.rstrip("\r\n") == "." or not data:
                        break
                    lines.append(data[1:] if data.startswith("..") else data)
                with lock:
                    folder = os.path.join(RECORD, "mail")
                    name = os.path.join(folder, "%06d.eml" % len(os.listdir(folder)))
                    with open(name, "w", encoding="utf-8") as mail:
                        mail.writelines(lines)
                self.reply("250 kept")
            else:
                self.reply("502 not supported")


class Pop3(socketserver.StreamRequestHandler):
    def handle(self):
        with lock, open(os.path.join(RECORD, "pop3.log"), "a") as log:
            log.write("connection from %s\n" % self.client_address[0])
        self.wfile.write(b"+OK stand-in POP3 ready\r\n")
        while True:
            try:
                line = self.rfile.readline().strip().upper()
            except ConnectionResetError:
                return
            if not line or line == b"QUIT":
                self.wfile.write(b"+OK bye\r\n")
                return
            self.wfile.write(b"-ERR not supported\r\n")


class Tcp(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    os.makedirs(os.path.join(RECORD, "mail"), exist_ok=True)
    servers = [ThreadingHTTPServer(("127.0.0.1", 8880), Http), Tcp(("127.0.0.1", 25), Smtp), Tcp(("127.0.0.1", 110), Pop3)]
    for server in servers[1:]:
        threading.Thread(target=server.serve_forever, daemon=True).start()
    print("stand-ins listening on 127.0.0.1:8880 (http proxy), :25 (smtp), :110 (pop3); record in " + RECORD, flush=True)
    servers[0].serve_forever()
