#!/usr/bin/env bash
# Starts the shop server stand-in on 127.0.0.1 and the app in the Android stand-in, pointed at it;
# the server stops when the app ends. Port: CYRETO_PORT (5080); data folder: CYRETO_DATA_DIR (.data).
set -euo pipefail
cd "$(dirname "$0")"
PORT="${CYRETO_PORT:-5080}"
export CYRETO_DATA_DIR="${CYRETO_DATA_DIR:-$PWD/.data}"
mkdir -p "$CYRETO_DATA_DIR"
dotnet build stubs/ShopServer -nologo -v q -clp:NoSummary >&2
dotnet build stubs/AndroidLauncher -nologo -v q -clp:NoSummary >&2
setsid dotnet run --no-build --project stubs/ShopServer -- --urls "http://127.0.0.1:$PORT" > "$CYRETO_DATA_DIR/shopserver.log" 2>&1 &
SERVER=$!
trap 'kill -- -$SERVER 2>/dev/null || true' EXIT
for _ in $(seq 1 150); do
    (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break
    kill -0 "$SERVER" 2>/dev/null || { cat "$CYRETO_DATA_DIR/shopserver.log" >&2; exit 1; }
    sleep 0.2
done
export CYRETO_SHOP_URL="http://127.0.0.1:$PORT/"
export CYRETO_PAYMENT_URL="$CYRETO_SHOP_URL" CYRETO_COUNTRY_URL="$CYRETO_SHOP_URL"
dotnet run --no-build --project stubs/AndroidLauncher
