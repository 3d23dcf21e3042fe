#!/usr/bin/env bash
# Starts TallaVel on http://127.0.0.1:<port>/ (8080 unless given) behind nginx and fastcgi-mono-server4.
# Usage: scripts/start.sh [port] [data folder]
# The data folder holds database/, logs/ and library/ (001_TallaVel unless given; a given one gets the
# web root linked in as src/) and run/ with the server configuration, the event log and the
# Virtual Server stand-in's machines.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
port=${1:-8080}
data=${2:-$root/001_TallaVel}
fastcgi_port=$((port + 1))

"$root/scripts/install.sh"
[ -f "$root/001_TallaVel/src/bin/TallaVel.dll" ] || dotnet build "$root/TallaVel.slnx" -nologo -v q

data=$(mkdir -p "$data" && cd "$data" && pwd)
if [ "$data" = "$root/001_TallaVel" ]; then
	run=$root/.run
else
	run=$data/run
	[ -e "$data/src" ] || ln -s "$root/001_TallaVel/src" "$data/src"
fi
webroot=$data/src
mkdir -p "$data/database" "$data/logs" "$data/library" "$run/lib" "$run/eventlog" "$run/VirtualServer" "$run/nginx"
[ -f "$data/database/TallaVel.mdb" ] || sqlite3 "$data/database/TallaVel.mdb" < "$root/001_TallaVel/database/TallaVel.sql"
gcc -shared -fPIC -O2 -o "$run/lib/libadvapi32.so" "$root/stubs/logon/logon.c"
cp "$run/lib/libadvapi32.so" "$run/lib/libkernel32.so"

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $run/nginx/body;
	fastcgi_temp_path $run/nginx/fastcgi;
	proxy_temp_path $run/nginx/proxy;
	uwsgi_temp_path $run/nginx/uwsgi;
	scgi_temp_path $run/nginx/scgi;
	server {
		listen 127.0.0.1:$port;
		root $webroot;
		index default.aspx;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$fastcgi_port;
		}
	}
}
CONF

export MONO_EVENTLOG_TYPE=local:$run/eventlog
export VIRTUAL_SERVER_PATH=$run/VirtualServer
export LD_LIBRARY_PATH=$run/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}

fastcgi-mono-server4 /applications=/:$webroot/ /socket=tcp:127.0.0.1:$fastcgi_port > "$run/fastcgi.log" 2>&1 &
fastcgi_pid=$!
nginx -c "$run/nginx.conf" -p "$run" -e "$run/nginx-error.log" -g "daemon off;" &
nginx_pid=$!
stop() {
	kill "$nginx_pid" "$fastcgi_pid" 2>/dev/null || true
	wait "$nginx_pid" "$fastcgi_pid" 2>/dev/null || true
}
trap 'stop; exit 0' INT TERM
trap stop EXIT
echo "TallaVel: http://127.0.0.1:$port/Connect.aspx"
wait -n "$nginx_pid" "$fastcgi_pid"
