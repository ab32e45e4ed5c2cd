#!/usr/bin/env python3
"""Minimal WebSocket client for trying the local service by hand (standard library only):
    python3 wsclient.py [host] [port] '{"type":"Version","Data":null}'
Sends one text message, prints the service's reply and closes."""
import base64, json, os, socket, struct, sys

host, port, message = (sys.argv[1:4] if len(sys.argv) > 3 else ("127.0.0.1", "19237", sys.argv[1]))
s = socket.create_connection((host, int(port)), timeout=10)
key = base64.b64encode(os.urandom(16)).decode()
s.sendall(("GET / HTTP/1.1\r\nHost: %s:%s\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
           "Sec-WebSocket-Key: %s\r\nSec-WebSocket-Version: 13\r\n\r\n" % (host, port, key)).encode())
head = b""
while b"\r\n\r\n" not in head:
    head += s.recv(1)
if b" 101 " not in head.split(b"\r\n")[0]:
    sys.exit("handshake refused: " + head.decode(errors="replace"))

def send(opcode, data):
    mask = os.urandom(4)
    n = len(data)
    hdr = struct.pack("!BB", 0x80 | opcode, 0x80 | n) if n < 126 else struct.pack("!BBH", 0x80 | opcode, 0xFE, n)
    s.sendall(hdr + mask + bytes(b ^ mask[i % 4] for i, b in enumerate(data)))

def recv_exact(n):
    buf = b""
    while len(buf) < n:
        chunk = s.recv(n - len(buf))
        if not chunk:
            raise EOFError
        buf += chunk
    return buf

send(1, message.encode())
b0, b1 = recv_exact(2)
n = b1 & 0x7F
n = struct.unpack("!H", recv_exact(2))[0] if n == 126 else struct.unpack("!Q", recv_exact(8))[0] if n == 127 else n
print(recv_exact(n).decode())
send(8, struct.pack("!H", 1000))
s.close()
