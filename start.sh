#!/usr/bin/env bash
# Builds the site when needed, creates its database from src/App_Data/schema.sql when missing, and serves it
# with fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT (8080 by default) until stopped.
# Settings: PORT, FCGI_PORT (PORT + 1 by default), APPLY_DB (the database file, src/App_Data/apply.db by default).
set -e
cd "$(dirname "$0")"
root=$PWD/src
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
export APPLY_DB=${APPLY_DB:-$root/App_Data/apply.db}
export MONO_IOMAP=all
if [ ! -f "$root/bin/Apply.Web.dll" ] || [ -n "$(find "$root" "$PWD/stubs" -newer "$root/bin/Apply.Web.dll" \( -name '*.cs' -o -name '*.csproj' \) -not -path '*/obj/*')" ]; then
  dotnet build "$root/Apply.Web.csproj" -nologo -v q >&2
fi
[ -f "$APPLY_DB" ] || sqlite3 "$APPLY_DB" < "$root/App_Data/schema.sql"
run=$(mktemp -d)
chmod 755 "$run"
cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' TERM INT
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$FCGI_PORT >"$run/mono.log" 2>&1 &
nginx -c "$run/nginx.conf" &
echo "http://127.0.0.1:$PORT/FrmApply_Apply/Default.aspx?MenuID=1"
wait
