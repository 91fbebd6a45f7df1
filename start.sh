#!/bin/sh
# Starts the app: builds it, starts the backend stand-in on 127.0.0.1:8642, then the program that plays the
# engine's part (example/) with typed commands on standard input; the backend stops when the program ends.
# Arguments go to the program (README, "Start"). The backend's request log goes to standard error.
set -e
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v q -clp:NoSummary >&2
fifo=$(mktemp -u)
mkfifo "$fifo"
python3 stubs/server/server.py --port 8642 >"$fifo" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
trap 'exit 130' INT TERM
read -r ready <"$fifo" || true
rm -f "$fifo"
[ -n "$ready" ] || { echo "The backend stand-in did not start." >&2; exit 1; }
set +e
mono example/bin/Debug/net48/Example.exe "$@"
