#!/usr/bin/env bash
# Stand-in for the salon's web service (which can't be had here): makes its localhost certificate
# trusted by this machine (needs root), builds the service if needed and starts it in the background.
#   start.sh [start]   start (or find running) and print the service URL
#   start.sh stop      stop the service started from this folder
# Port: SALON_SERVICE_PORT (default 7443). State, certificate and log: obj/run/ beside this script.
set -euo pipefail

DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PORT="${SALON_SERVICE_PORT:-7443}"
URL="https://localhost:$PORT/smms4"
RUN="$DIR/obj/run"
PIDFILE="$RUN/service.pid"
LOG="$RUN/service.log"
CERT="$RUN/localhost.crt"
KEY="$RUN/localhost.key"
TRUST_DIR=/usr/local/share/ca-certificates
DLL="$DIR/bin/Debug/net10.0/SalonService.dll"

running_pid() {
    local pid
    pid="$(cat "$PIDFILE" 2>/dev/null)" || return 1
    # The pid must still be this service, not a process that got the number later.
    grep -qs "SalonService.dll" "/proc/$pid/cmdline" && echo "$pid"
}

answers() {
    # Any HTTP status (401 without credentials) means it is up; curl checks the certificate against
    # the system store, so this also proves the trust.
    [ "$(curl -s -o /dev/null -w '%{http_code}' --max-time 2 "$URL/demo/1/App/Version" || true)" != "000" ]
}

stop() {
    local pid
    if pid="$(running_pid)"; then
        kill "$pid"
        for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        echo "Salon service stopped."
    fi
    rm -f "$PIDFILE"
}

trust() {
    mkdir -p "$RUN"
    if [ ! -s "$CERT" ] || [ ! -s "$KEY" ] || ! openssl x509 -checkend 86400 -noout -in "$CERT" >/dev/null; then
        openssl req -x509 -newkey rsa:2048 -nodes -keyout "$KEY" -out "$CERT" -days 3650 -subj "/O=SpaManager salon service stand-in/CN=localhost" \
            -addext "subjectAltName=DNS:localhost,IP:127.0.0.1,IP:::1" \
            -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
            -addext "extendedKeyUsage=serverAuth" >/dev/null 2>&1
    fi
    # The file name holds the certificate's fingerprint, so a new certificate is a new file: the
    # update then drops the links of the old one and makes the hashed links anew.
    local trusted="$TRUST_DIR/spamanager-salonservice-localhost-$(openssl x509 -in "$CERT" -noout -fingerprint -sha256 | cut -d= -f2 | tr -d : | cut -c1-16).crt"
    if ! cmp -s "$CERT" "$trusted"; then
        rm -f "$TRUST_DIR"/spamanager-salonservice-localhost*.crt
        cp "$CERT" "$trusted"
        update-ca-certificates >"$RUN/trust.log" 2>&1 || { cat "$RUN/trust.log" >&2; exit 1; }
    fi
}

build() {
    local shared="$DIR/../../SpaManagerMobile.Shared"
    if [ ! -f "$DLL" ] || [ -n "$(find "$DIR" "$shared" \( -path '*/obj' -o -path '*/bin' \) -prune -o \
            \( -name '*.cs' -o -name '*.csproj' -o -name seed.json \) -newer "$DLL" -print -quit)" ]; then
        dotnet build "$DIR/SalonService.csproj" -nologo -v q >"$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
    fi
}

start() {
    trust
    if running_pid >/dev/null && answers; then
        echo "$URL"
        return
    fi
    stop >/dev/null
    build
    nohup dotnet "$DLL" --urls "https://localhost:$PORT" \
        --Kestrel:Certificates:Default:Path="$CERT" --Kestrel:Certificates:Default:KeyPath="$KEY" \
        </dev/null >"$LOG" 2>&1 &
    echo $! >"$PIDFILE"
    for _ in $(seq 150); do
        running_pid >/dev/null || break
        if answers; then
            echo "$URL"
            return
        fi
        sleep 0.2
    done
    echo "Salon service did not answer on $URL; log $LOG:" >&2
    tail -n 30 "$LOG" >&2
    stop >/dev/null
    exit 1
}

case "${1:-start}" in
    start) start ;;
    stop) stop ;;
    *) echo "Usage: $0 [start|stop]" >&2; exit 2 ;;
esac
