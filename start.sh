#!/usr/bin/env bash
# Builds and deploys the panel into .run/, fills its web.config and Users.config through the
# installer, and serves it on http://127.0.0.1:$PORT/ (default 8080) until stopped.
# ./start.sh /AUTHUSER=admin /AUTHPASS=secret /ADMINUSER=Administrator /ADMINPASS=secret [/FILTERING=1]
set -eu
here=$(cd "$(dirname "$0")" && pwd)
run=$here/.run
site=$run/site
PORT=${PORT:-8080}
FCGI_PORT=$((PORT + 1))

log=$(mktemp)
dotnet build "$here/pdnet.sln" -nologo >"$log" 2>&1 || { cat "$log"; exit 1; }
rm -rf "$run"
mkdir -p "$run/nginx"
cp -r "$here/pdnet/src" "$site"
cp -r "$here/stubs/TSWeb" "$site/TSWeb"
cp "$here/InstallerLibrary/bin/Debug/net48/"*.dll "$site/"
if [ -z "${SERVICES_XML:-}" ]; then
	cp "$here/stubs/services.xml" "$run/services.xml"
	SERVICES_XML=$run/services.xml
fi
export SERVICES_XML

MONO_IOMAP=all mono "$here/stubs/InstallUtil/bin/Debug/net48/InstallUtil.exe" "$@" "$site/InstallerLibrary.dll"

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx/error.log;
events {}
http {
	access_log off;
	client_body_temp_path $run/nginx;
	fastcgi_temp_path $run/nginx;
	server {
		listen 127.0.0.1:$PORT;
		root $site;
		location / {
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
		}
	}
}
CONF

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$FCGI_PORT >"$run/fastcgi.log" 2>&1 &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fcgi 2>/dev/null; wait' EXIT INT TERM
until (exec 3<>/dev/tcp/127.0.0.1/$FCGI_PORT) 2>/dev/null; do
	kill -0 $fcgi
	sleep 1
done
echo "The panel is at http://127.0.0.1:$PORT/"
wait
