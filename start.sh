#!/usr/bin/env bash
# Builds and starts WelteLio: the SQL Server stand-in on the database (created from db/*.sql
# when it does not exist yet), fastcgi-mono-server4 on src/, and nginx in front of it.
# Prints the address of Logon.aspx; Ctrl-C stops everything it started.
# Settings (environment): WELTE_PORT (web, 8080), WELTE_FASTCGI_PORT (9000),
# WELTE_DB (data/welte.db). The stand-in's port is the one in src/Connection.xml.
set -euo pipefail
top=$(cd "$(dirname "$0")" && pwd)
port=${WELTE_PORT:-8080}
fcgiport=${WELTE_FASTCGI_PORT:-9000}
db=${WELTE_DB:-$top/data/welte.db}
sqlport=$(grep -o 'Data Source=127.0.0.1,[0-9]*' "$top/src/Connection.xml" | grep -o '[0-9]*$')
run=$(mktemp -d /tmp/welte-run.XXXXXX)
chmod 755 "$run"
mkdir -p "$(dirname "$db")"

for p in "$port" "$fcgiport" "$sqlport"; do
	if (exec 3<>"/dev/tcp/127.0.0.1/$p") 2>/dev/null; then echo "port $p is already in use" >&2; exit 1; fi
done

dotnet build "$top/src/WelteLio.csproj" -nologo -v q >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
dotnet build "$top/stubs/SqlServerStandIn/SqlServerStandIn.csproj" -nologo -v q >>"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }

pids=()
stop() { trap - EXIT INT TERM; kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null; rm -rf "$run"; }
trap stop EXIT
trap 'exit 0' INT TERM

waitport() {
	for _ in $(seq 1 300); do
		(exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
		sleep 0.1
	done
	echo "$2 did not start; see $run" >&2; exit 1
}

dotnet "$top/stubs/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll" "$sqlport" "$db" "$top/db/schema.sql" "$top/db/data.sql" >"$run/sql.log" 2>&1 &
pids+=($!)
waitport "$sqlport" "the SQL Server stand-in"

MONO_IOMAP=all fastcgi-mono-server4 "/applications=/:$top/src" "/socket=tcp:127.0.0.1:$fcgiport" >"$run/mono.log" 2>&1 &
pids+=($!)
waitport "$fcgiport" "fastcgi-mono-server4"

# IIS ignores letter case and the code's addresses differ in case from the files (draw/Main.aspx
# is Draw/main.aspx, ../logon.aspx is Logon.aspx): each page and static file gets a
# case-insensitive rewrite to its real name, and Mono is told the rewritten address.
(cd "$top/src" && find . -name '*.aspx' -o -name '*.htm') | sed 's|^\./||' | while read -r f; do
	printf '\t\trewrite "(?i)^/%s$" "/%s" break;\n' "${f//./\\.}" "$f"
done >"$run/rewrites.conf"
grep -v REQUEST_URI /etc/nginx/fastcgi_params >"$run/fastcgi_params"
# Started by root, nginx's workers would read the site as nobody: they read it as this user.
cat >"$run/nginx.conf" <<EOF
user $(id -un) $(id -gn);
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 256; }
http {
	include /etc/nginx/mime.types;
	access_log off;
	client_body_temp_path $run/body;
	fastcgi_temp_path $run/fastcgi;
	proxy_temp_path $run/proxy;
	uwsgi_temp_path $run/uwsgi;
	scgi_temp_path $run/scgi;
	client_max_body_size 20m;
	server {
		listen 127.0.0.1:$port;
		server_name 127.0.0.1;
		root $top/src;
		include $run/rewrites.conf;
		# Mono names no charset, IIS adds the responseEncoding's: Response.Write messages are UTF-8.
		charset utf-8;
		location ~* \.htm\$ {
		}
		location / {
			include $run/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param REQUEST_URI \$uri\$is_args\$args;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$fcgiport;
		}
	}
}
EOF
nginx -c "$run/nginx.conf" -e "$run/nginx-error.log" &
pids+=($!)
waitport "$port" "nginx"

echo "WelteLio is running: http://127.0.0.1:$port/Logon.aspx"
wait
