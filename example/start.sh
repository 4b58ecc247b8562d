#!/usr/bin/env bash
# Starts the program: builds if needed, starts the server stand-in on 127.0.0.1 in the background (stopped
# on exit), then runs the example on the command file given, or on standard input.
#   bash example/start.sh [commandfile]
# SERVER_PORT picks the port (8787); a GUILD_SERVER_URL given is kept, and then no stand-in starts; saves
# and options go to PLAYERPREFS_FILE (a fresh file for each run).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${SERVER_PORT:-8787}
run=$(mktemp -d)
trap 'rm -rf "$run"' EXIT
export PLAYERPREFS_FILE=${PLAYERPREFS_FILE:-$run/PlayerPrefs.txt}
for p in example stubs/Server; do dotnet build "$root/$p" -nologo -v q > "$run/build.log" || { cat "$run/build.log" >&2; exit 1; }; done
if [ -z "${GUILD_SERVER_URL:-}" ]; then
	export GUILD_SERVER_URL=http://127.0.0.1:$port
	dotnet "$root/stubs/Server/bin/Debug/net10.0/Server.dll" "$port" > "$run/server.log" 2>&1 &
	server=$!
	trap 'kill $server 2>/dev/null; rm -rf "$run"' EXIT
	for i in $(seq 100); do
		(exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break
		kill -0 $server 2>/dev/null || { cat "$run/server.log" >&2; exit 1; }
		sleep 0.1
	done
fi
dotnet "$root/example/bin/Debug/net10.0/Example.dll" "$@"
