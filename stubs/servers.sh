#!/bin/bash
# Starts or stops the built-in BIGMAIL server on this machine (the maker's server is not to be had):
# FTP on port 21 (Debian's python3-pyftpdlib) and the HTTP pages' stand-in (stubs/httpserver.py)
# on port 80, both serving BIGMAIL_SERVER_ROOT (default ~/BigMailServer).
# Usage: stubs/servers.sh start|stop
root=${BIGMAIL_SERVER_ROOT:-$HOME/BigMailServer}
pids=$root.pids
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
start)
	mkdir -p "$root/users" "$root/updates"
	/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d "$root" -u bigmail -P bigmail >"$root.ftp.log" 2>&1 &
	echo $! >"$pids"
	/usr/bin/python3 "$here/httpserver.py" --root "$root" --port 80 >"$root.http.log" 2>&1 &
	echo $! >>"$pids"
	for i in $(seq 50); do
		if (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; then exit 0; fi
		sleep 0.2
	done
	echo "servers.sh: the FTP or HTTP server did not start (see $root.*.log)" >&2
	exit 1 ;;
stop)
	[ -f "$pids" ] && kill $(cat "$pids") 2>/dev/null
	rm -f "$pids" ;;
*)
	echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
