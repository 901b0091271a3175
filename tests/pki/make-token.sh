#!/usr/bin/env bash
# Makes a SoftHSM2 token "MisaTo" (user PIN 1234) holding the good signer's key and certificate
# of a test PKI made by make-pki.sh. Run it in the PKI's folder, with SOFTHSM2_CONF set; the
# tokens go beside that file.
set -euo pipefail
MODULE=${MODULE:-/usr/lib/softhsm/libsofthsm2.so}
TOKENS="$(dirname "$SOFTHSM2_CONF")/tokens"
rm -rf "$TOKENS" && mkdir -p "$TOKENS"
echo "directories.tokendir = $TOKENS" > "$SOFTHSM2_CONF"
softhsm2-util --init-token --free --label MisaTo --pin 1234 --so-pin 5678 >/dev/null
softhsm2-util --import good.key --token MisaTo --label good --id 01 --pin 1234 >/dev/null
openssl x509 -in good.crt -outform DER -out good.der
pkcs11-tool --module "$MODULE" --token-label MisaTo --login --pin 1234 --write-object good.der --type cert --id 01 --label good >/dev/null
