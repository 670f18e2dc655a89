#!/usr/bin/env python3
"""Stand-in for the shop's order service, which can't be had here.

It serves the two requests that Bell Notifier sends (order.php and the pjActionNewOrders backlog)
from orders kept in memory, and two requests that act as the shop: POST /shop/place with form
field location_id places an order and answers its id; POST /shop/confirm with form field order_id
confirms that order.

Usage: python3 stubs/order_service.py PORT   (listens on 127.0.0.1:PORT)
"""
import json
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape, quoteattr

lock = threading.Lock()
orders = {}  # id -> (location_id, created)
# Each channel holds (timestamp, text) messages. A timestamp is never 0, because Notifier takes
# an order timestamp of 0 for "no poll has succeeded yet".
channels = {"order": [], "confirmed": []}
last_timestamp = 1


def add_message(channel, order_id, location_id):
    global last_timestamp
    last_timestamp += 1
    text = json.dumps({"order_id": order_id, "location_id": location_id})
    channels[channel].append((last_timestamp, text))


def channel_timestamp(name):
    messages = channels[name]
    return messages[-1][0] if messages else 1


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlsplit(self.path)
        length = int(self.headers.get("Content-Length") or 0)
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode()).items()}
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        try:
            with lock:
                if url.path == "/order.php":
                    self.reply(200, self.poll(form), "text/xml")
                elif url.path == "/index.php" and query.get("action") == "pjActionNewOrders":
                    self.reply(200, self.backlog(int(form["order"])), "text/xml")
                elif url.path == "/shop/place":
                    self.reply(200, str(self.place(int(form["location_id"]))))
                elif url.path == "/shop/confirm":
                    order_id = int(form["order_id"])
                    if order_id not in orders:
                        self.reply(404, "no such order")
                        return
                    add_message("confirmed", order_id, orders[order_id][0])
                    self.reply(200, str(order_id))
                else:
                    self.reply(404, "not found")
        except (KeyError, ValueError):
            self.reply(400, "bad request")

    def poll(self, form):
        parts = ["<channels>"]
        for name in ("order", "confirmed"):
            since = int(form.get("channel[%s]" % name, "0"))
            parts.append("<channel name=%s timestamp=\"%d\">" % (quoteattr(name), channel_timestamp(name)))
            parts += ["<message>%s</message>" % escape(text) for ts, text in channels[name] if ts > since]
            parts.append("</channel>")
        parts.append("</channels>")
        return "".join(parts)

    def backlog(self, last_id):
        parts = ["<orders>"]
        for order_id in sorted(i for i in orders if i > last_id):
            location_id, created = orders[order_id]
            parts.append("<order id=\"%d\" location_id=\"%d\" created=\"%s\"/>" % (order_id, location_id, created))
        parts.append("</orders>")
        return "".join(parts)

    def place(self, location_id):
        order_id = max(orders, default=0) + 1
        orders[order_id] = (location_id, time.strftime("%Y-%m-%d %H:%M:%S"))
        add_message("order", order_id, location_id)
        return order_id

    def reply(self, status, body, content_type="text/plain"):
        data = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on http://127.0.0.1:%d/" % server.server_port, flush=True)
    server.serve_forever()
