#!/usr/bin/env bash
# Runs the example: builds it with the stand-ins, serves a client folder over HTTP on 127.0.0.1,
# starts the GameServer stand-in there and runs Example.exe under mono. All it writes goes to
# ${TMPDIR:-/tmp}/launcher-example, which a second run finds current.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example -nologo -v q >/dev/null
work="${TMPDIR:-/tmp}/launcher-example"
mkdir -p "$work/served"
cp stubs/RustClient/bin/Debug/net48/RustClient.exe "$work/served/"
printf 'GameAssembly of devblog 236' > "$work/served/GameAssembly.dll"
printf '236' > "$work/served/client.version"
crc() { python3 -c 'import sys, zlib; print("%08x" % zlib.crc32(open(sys.argv[1], "rb").read()))' "$1"; }
printf '/RustClient.exe:%s\n/GameAssembly.dll:%s\n' "$(crc "$work/served/RustClient.exe")" "$(crc "$work/served/GameAssembly.dll")" > "$work/served/files.md5"
printf '%s;236\n' "$(md5sum < "$work/served/GameAssembly.dll" | cut -d' ' -f1)" > "$work/served/Versions.txt"

port() { python3 -c 'import socket, sys; s = socket.socket(type=int(sys.argv[1])); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])' "$1"; }
http=$(port 1); query=$(port 2)
python3 -m http.server "$http" --bind 127.0.0.1 --directory "$work/served" >/dev/null 2>&1 &
pids=$!
mono stubs/GameServer/bin/Debug/net48/GameServer.exe "$query" 28015 "Example server" "Procedural Map" \
  "mp50,cp7,pls2,born1765000000" 7 50 "url=https://site.example" "world.size=3000" "description=Пример" &
pids="$pids $!"
trap 'kill $pids 2>/dev/null' EXIT
sleep 1

XDG_CONFIG_HOME="$work/config" LAUNCHER_VERSIONS_URL="http://127.0.0.1:$http/Versions.txt" \
  mono example/bin/Debug/net48/Example.exe "http://127.0.0.1:$http" "$work/game" "127.0.0.1:$query"
