# Sourced by MireLio.Hosting/site/start.sh and PelmeRa.Web/site/start.sh: serve_site runs the laid-out
# site in $SITE with fastcgi-mono-server4 on $FCGI behind nginx on 127.0.0.1:$PORT (pid, log and
# nginx files in $RUN) and waits for fastcgi to listen; stop_site stops both.
stop_site() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
}

serve_site() {
  # Mono maps the code's backslash paths (Web.Config, Logs\Error, bin\...) onto the file system.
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
}
