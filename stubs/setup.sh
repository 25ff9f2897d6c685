#!/usr/bin/env bash
# Stand-in setup for the plant back end (run once per machine, as root; safe to run again).
# Installs openssl, ca-certificates, curl and tesseract-ocr if missing, maps api.timestudy.example
# to 127.0.0.1, creates a local CA and a server certificate for that name (kept outside git in
# $STANDIN_DIR), exports the PFX that stubs/ApiServer serves, and trusts the CA system-wide.
set -euo pipefail

HOST_NAME=api.timestudy.example
STANDIN_DIR=${PELVOFEN_STANDIN_DIR:-/var/lib/pelvofen-standin}
PFX_PASSWORD=${PELVOFEN_PFX_PASSWORD:-standin}

if [ "$(id -u)" != "0" ]; then
    echo "setup.sh must run as root" >&2
    exit 1
fi

# Packages, only when missing.
missing=()
command -v openssl >/dev/null 2>&1 || missing+=(openssl)
command -v update-ca-certificates >/dev/null 2>&1 || missing+=(ca-certificates)
command -v curl >/dev/null 2>&1 || missing+=(curl)
command -v tesseract >/dev/null 2>&1 || missing+=(tesseract-ocr tesseract-ocr-eng)
if [ ${#missing[@]} -gt 0 ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q
    apt-get install -y -q --no-install-recommends "${missing[@]}"
fi

# Host name.
if ! grep -qE "^[[:space:]]*127\.0\.0\.1[[:space:]].*\b${HOST_NAME//./\\.}\b" /etc/hosts; then
    echo "127.0.0.1 ${HOST_NAME}" >> /etc/hosts
fi

# Local CA and server certificate (created once).
mkdir -p "$STANDIN_DIR"
chmod 700 "$STANDIN_DIR"
cd "$STANDIN_DIR"
if [ ! -f ca.key ] || [ ! -f ca.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 \
        -keyout ca.key -out ca.crt -subj "/CN=PelvoFen Stand-in Local CA" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign"
    rm -f server.crt server.pfx
fi
if [ ! -f server.crt ] || [ ! -f server.key ]; then
    cat > server.ext <<EXT
basicConstraints=CA:FALSE
keyUsage=critical,digitalSignature,keyEncipherment
extendedKeyUsage=serverAuth
subjectAltName=DNS:${HOST_NAME},DNS:localhost,IP:127.0.0.1
EXT
    openssl req -new -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=${HOST_NAME}"
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -sha256 -days 825 \
        -extfile server.ext -out server.crt
    rm -f server.csr server.pfx
fi
if [ ! -f server.pfx ]; then
    openssl pkcs12 -export -out server.pfx -inkey server.key -in server.crt -certfile ca.crt \
        -passout "pass:${PFX_PASSWORD}"
fi
chmod 644 server.pfx ca.crt

# Trust the CA system-wide (curl, and .NET's HttpClient through the OpenSSL store).
if ! cmp -s ca.crt /usr/local/share/ca-certificates/pelvofen-standin-ca.crt; then
    cp ca.crt /usr/local/share/ca-certificates/pelvofen-standin-ca.crt
    update-ca-certificates >/dev/null
fi

echo "stand-in ready: ${HOST_NAME} -> 127.0.0.1, PFX ${STANDIN_DIR}/server.pfx"
