#!/usr/bin/env bash
# Starts the stand-in game server and the game with GAME_SERVER_URL pointing at it.
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-8080}"
dotnet build Game.sln -v q -nologo
dotnet run --no-build --project stubs/GameServer -- "$PORT" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
for i in $(seq 1 50); do
	curl -s -o /dev/null "http://127.0.0.1:$PORT/bin/static.json" && break
	sleep 0.2
done
GAME_SERVER_URL="http://127.0.0.1:$PORT/" dotnet run --no-build --project host
