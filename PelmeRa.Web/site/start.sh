#!/usr/bin/env bash
# Starts the back-office web app (025 PelmeRaWeb) under Mono:
#   bash PelmeRa.Web/site/start.sh [start]   lay the site out, start redis, fastcgi-mono-server4, nginx
#   bash PelmeRa.Web/site/start.sh stop      stop what start started
# The site folder gets bin/ (the build output of 025), Web.config (@SITE@ filled in), Global.asax,
# Config/Settings.xml, Logs/DelLog.bat, Log/ (the POS API writes uploaded files there) and the
# package folders the settings name.
# BIN (build output), SITE, RUN (pid/log/nginx files), PORT and FCGI may be set from outside.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
. "$ROOT/site-serve.sh"
BIN=${BIN:-$ROOT/PelmeRa.Web/bin/${CONF:-Debug}/net48}
SITE=${SITE:-/tmp/pelmera-site}
RUN=${RUN:-/tmp/pelmera-run}
PORT=${PORT:-8080}
FCGI=${FCGI:-127.0.0.1:9000}

stop() {
  stop_site
  [ -f "$RUN/redis.pid" ] && kill "$(cat "$RUN/redis.pid")" 2>/dev/null || true
  [ -f "$RUN/licence.pid" ] && kill "$(cat "$RUN/licence.pid")" 2>/dev/null || true
  rm -f "$RUN/redis.pid" "$RUN/licence.pid"
  echo "stopped"
}

start() {
  [ -f "$BIN/PelmeRa.Web.dll" ] || { echo "no $BIN/PelmeRa.Web.dll: build 025 first (bash build.sh build)"; exit 1; }
  stop >/dev/null
  mkdir -p "$SITE/bin" "$SITE/Config" "$SITE/Logs" "$SITE/Log" "$RUN/tmp"
  cp -r "$BIN/." "$SITE/bin/"
  sed "s#@SITE@#$SITE#g" "$HERE/Web.config" > "$SITE/Web.config"
  cp "$HERE/Global.asax" "$SITE/"
  cp "$HERE/Config/Settings.xml" "$SITE/Config/"
  cp "$HERE/Logs/DelLog.bat" "$SITE/Logs/" && chmod +x "$SITE/Logs/DelLog.bat"
  for d in UpgradePack UpThegradePack InstallPack AndroidUpgradePack AndroidInstallPack; do mkdir -p "$SITE/Pos/$d"; done

  if ! redis-cli -h 127.0.0.1 -p 6379 ping >/dev/null 2>&1; then
    redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --dir "$RUN" \
      --pidfile "$RUN/redis.pid" --logfile "$RUN/redis.log"
  fi

  # The licence server stand-in (AuthAddr in Web.config, 127.0.0.1:8091): it refuses every request.
  LIC="$ROOT/stubs/LicenceServer/bin/${CONF:-Debug}/net48/LicenceServer.exe"
  if [ -f "$LIC" ]; then
    setsid mono "$LIC" 8091 </dev/null >"$RUN/licence.log" 2>&1 &
    echo $! > "$RUN/licence.pid"
  fi

  serve_site
  # The first request runs Application_Start (Global.asax keeps IIS's once); say how it ended.
  for i in $(seq 1 60); do
    code=$(curl -s -m 120 -o "$RUN/start.html" -w '%{http_code}' "http://127.0.0.1:$PORT/api/ServerStatus/index") || true
    [ "$code" != 502 ] && [ "$code" != 000 ] && break
    sleep 1
  done
  echo "Application_Start: HTTP $code $(sed -n 's/.*\(System\.[A-Za-z.]*Exception\).*/\1/p' "$RUN/start.html" | head -1)"
  echo "site $SITE: http://127.0.0.1:$PORT/ (logs in $RUN and $SITE/Logs; stop: bash $0 stop)"
}

case "${1:-start}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: bash $0 [start|stop]"; exit 2 ;;
esac
