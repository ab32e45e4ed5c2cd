#!/usr/bin/env bash
# Starts the WCF site (013 MireLio hosting the services of 014 MireLio.Realize) under Mono:
#   bash MireLio.Hosting/site/start.sh [start]   lay the site out, start fastcgi-mono-server4 and nginx
#   bash MireLio.Hosting/site/start.sh stop      stop what start started
# The site folder gets bin/ (the build outputs of 013 and 014), Web.config (@SITE@ filled in),
# Global.asax, the .svc files under wcf/ and the upgrade package folders the settings name.
# HOSTING_BIN, REALIZE_BIN (build outputs), SITE, RUN (pid/log/nginx files), PORT and FCGI may be set.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
. "$ROOT/site-serve.sh"
HOSTING_BIN=${HOSTING_BIN:-$ROOT/MireLio.Hosting/bin/${CONF:-Debug}/net48}
REALIZE_BIN=${REALIZE_BIN:-$ROOT/MireLio.Realize/bin/${CONF:-Debug}/net48}
SITE=${SITE:-/tmp/mirelio-site}
RUN=${RUN:-/tmp/mirelio-run}
PORT=${PORT:-8090}
FCGI=${FCGI:-127.0.0.1:9001}

stop() {
  stop_site
  echo "stopped"
}

start() {
  [ -f "$HOSTING_BIN/MireLio.Hosting.dll" ] || { echo "no $HOSTING_BIN/MireLio.Hosting.dll: build 013 first (bash build.sh build)"; exit 1; }
  [ -f "$REALIZE_BIN/MireLio.Realize.dll" ] || { echo "no $REALIZE_BIN/MireLio.Realize.dll: build 014 first (bash build.sh build)"; exit 1; }
  stop >/dev/null
  mkdir -p "$SITE/bin" "$RUN/tmp"
  cp -r "$REALIZE_BIN/." "$SITE/bin/"
  cp -r "$HOSTING_BIN/." "$SITE/bin/"
  sed "s#@SITE@#$SITE#g" "$HERE/Web.config" > "$SITE/Web.config"
  cp "$HERE/Global.asax" "$SITE/"
  (cd "$HERE" && find . -name '*.svc' -exec cp --parents {} "$SITE/" \;)
  for d in UpgradePack UpThegradePack AndroidUpgradePack; do mkdir -p "$SITE/Pos/$d"; done

  serve_site
  echo "site $SITE: http://127.0.0.1:$PORT/ (logs in $RUN; stop: bash $0 stop)"
}

case "${1:-start}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: bash $0 [start|stop]"; exit 2 ;;
esac
