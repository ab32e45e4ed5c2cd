#!/usr/bin/env bash
# Starts the local service (LocalService.Service.exe) under mono-service, in the foreground unless
# DAEMON=1:  bash LocalService.Service/start.sh [BUILD_OUTPUT_DIR]
#   WebSocket ws://127.0.0.1:19237/   Web API https://127.0.0.1:19238/ (self-signed certificate)
# The card reader stand-ins keep the cards in $ICCARD_DIR (default /tmp/iccard); the card on the
# reader is the name written in $ICCARD_DIR/present.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
BIN=$(cd "${1:-$HERE/bin/Debug/net48}" && pwd)
export ICCARD_DIR=${ICCARD_DIR:-/tmp/iccard}
mkdir -p "$ICCARD_DIR"
# The Web API listens on https://localhost:19238: Mono's HttpListener takes the port's certificate
# from ~/.config/.mono/httplistener (httpcfg); a self-signed one is made once.
# Mono hands the key's numbers to its TLS library at full length, and that refuses one that starts
# with a zero byte (a short exponent or coefficient, about one key in a hundred) and resets every
# connection: such a key is made again, and one already there is replaced.
CERTS=$HOME/.config/.mono/httplistener
# The top byte of exponent1, exponent2, coefficient and private exponent in the .pvk (a 2048-bit
# PRIVATEKEYBLOB, little-endian)
short_key() { for o in 683 811 939 1195; do [ "$(od -An -tu1 -j$o -N1 "$1")" -ne 0 ] || return 0; done; return 1; }
if [ ! -f "$CERTS/19238.cer" ] || short_key "$CERTS/19238.pvk"; then
  rm -f "$CERTS"/19238.*
  T=$(mktemp -d)
  until [ -f "$T/k.pvk" ] && ! short_key "$T/k.pvk"; do
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$T/k.pem" -out "$T/c.pem" -days 3650 -subj "/CN=localhost" 2>/dev/null
    openssl rsa -in "$T/k.pem" -outform PVK -pvk-none -out "$T/k.pvk" 2>/dev/null
  done
  openssl x509 -in "$T/c.pem" -outform DER -out "$T/c.cer"
  httpcfg -add -port 19238 -cert "$T/c.cer" -pvk "$T/k.pvk" >/dev/null
  rm -rf "$T"
fi
LOCK=/tmp/LocalService.Service.lock
if [ "${DAEMON:-0}" = 1 ]; then
  mono-service -d:"$BIN" -l:$LOCK "$BIN/LocalService.Service.exe"
  echo "started; stop with: kill \$(cat $LOCK)"
else
  exec mono-service --no-daemon -d:"$BIN" -l:$LOCK "$BIN/LocalService.Service.exe"
fi
