#!/usr/bin/env bash
# Starts the back-office web app (025 PelmeRaWeb) under Mono:
#   bash 025_PelmeRaWeb/site/start.sh [start]   lay the site out, start redis, fastcgi-mono-server4, nginx
#   bash 025_PelmeRaWeb/site/start.sh stop      stop what start started
# The site folder gets bin/ (the build output of 025), Web.config (@SITE@ filled in), Global.asax,
# Config/Settings.xml, Logs/DelLog.bat and the package folders the settings name.
# BIN (build output), SITE, RUN (pid/log/nginx files), PORT and FCGI may be set from outside.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
BIN=${BIN:-$ROOT/025_PelmeRaWeb/bin/${CONF:-Debug}/net48}
SITE=${SITE:-/tmp/pelmera-site}
RUN=${RUN:-/tmp/pelmera-run}
PORT=${PORT:-8080}
FCGI=${FCGI:-127.0.0.1:9000}

stop() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  [ -f "$RUN/redis.pid" ] && kill "$(cat "$RUN/redis.pid")" 2>/dev/null || true
  [ -f "$RUN/licence.pid" ] && kill "$(cat "$RUN/licence.pid")" 2>/dev/null || true
  rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid" "$RUN/redis.pid" "$RUN/licence.pid"
  echo "stopped"
}

start() {
  [ -f "$BIN/PelmeRa.Web.dll" ] || { echo "no $BIN/PelmeRa.Web.dll: build 025 first (bash build.sh build)"; exit 1; }
  stop >/dev/null
  mkdir -p "$SITE/bin" "$SITE/Config" "$SITE/Logs" "$RUN/tmp"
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

  # Mono maps the code's backslash paths (Logs\Error, bin\...) onto the file system.
  MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:$FCGI \
    /logfile="$RUN/fastcgi.log" /loglevels=Standard </dev/null >"$RUN/fastcgi.out" 2>&1 &
  echo $! > "$RUN/fastcgi.pid"

  mkdir -p "$RUN/tmp/body" "$RUN/tmp/fastcgi" "$RUN/tmp/proxy" "$RUN/tmp/uwsgi" "$RUN/tmp/scgi"
  chmod -R 777 "$RUN/tmp"
  cat > "$RUN/nginx.conf" <<NGINX
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300s;
      fastcgi_pass $FCGI;
    }
  }
}
NGINX
  nginx -c "$RUN/nginx.conf"

  for i in $(seq 1 30); do
    (exec 3<>/dev/tcp/127.0.0.1/${FCGI#*:}) 2>/dev/null && break
    sleep 1
  done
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
