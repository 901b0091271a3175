#!/usr/bin/env bash
# Makes the test PKI in the folder given (default ./out): a CA, OCSP and TSA signers, and signing
# certificates: good, expired, revoked, one without the signing key usage and one with no
# revocation source. Their AIA and CDP point at 127.0.0.1 (OCSP on $OCSP_PORT, the CRL on
# $CRL_PORT). Each .p12 has the password "test". No key is kept in the repository.
set -euo pipefail
OUT=${1:-out}
OCSP_PORT=${OCSP_PORT:-18081}
CRL_PORT=${CRL_PORT:-18080}
mkdir -p "$OUT"
cd "$OUT"
rm -rf db && mkdir db && : > db/index.txt && echo 1000 > db/serial && echo 1000 > db/crlnumber
cat > ca.cnf <<CNF
[ca]
default_ca = testca
[testca]
dir = .
database = db/index.txt
serial = db/serial
crlnumber = db/crlnumber
new_certs_dir = db
certificate = ca.crt
private_key = ca.key
default_md = sha256
default_days = 3650
default_crl_days = 3650
policy = anything
unique_subject = no
copy_extensions = none
[anything]
commonName = supplied
organizationName = optional
countryName = optional
[req]
distinguished_name = dn
prompt = no
[dn]
CN = MisaTo Test CA
[v3_ca]
basicConstraints = critical, CA:true
keyUsage = critical, keyCertSign, cRLSign
subjectKeyIdentifier = hash
[signer]
basicConstraints = CA:false
keyUsage = critical, digitalSignature, nonRepudiation
authorityInfoAccess = OCSP;URI:http://127.0.0.1:$OCSP_PORT/
crlDistributionPoints = URI:http://127.0.0.1:$CRL_PORT/ca.crl
[nousage]
basicConstraints = CA:false
keyUsage = critical, keyEncipherment
authorityInfoAccess = OCSP;URI:http://127.0.0.1:$OCSP_PORT/
crlDistributionPoints = URI:http://127.0.0.1:$CRL_PORT/ca.crl
[norevocation]
basicConstraints = CA:false
keyUsage = critical, digitalSignature, nonRepudiation
[ocsp]
basicConstraints = CA:false
keyUsage = critical, digitalSignature
extendedKeyUsage = critical, OCSPSigning
[tsa]
basicConstraints = CA:false
keyUsage = critical, digitalSignature
extendedKeyUsage = critical, timeStamping
CNF
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 7300 -config ca.cnf -extensions v3_ca 2>/dev/null
issue() { # name, CN, extensions, extra ca options
  openssl req -new -newkey rsa:2048 -nodes -keyout "$1.key" -out "$1.csr" -subj "/CN=$2/O=MisaTo Tests" 2>/dev/null
  openssl ca -batch -config ca.cnf -extensions "$3" -in "$1.csr" -out "$1.crt" -notext ${4:-} 2>/dev/null
  openssl pkcs12 -export -in "$1.crt" -inkey "$1.key" -certfile ca.crt -out "$1.p12" -passout pass:test -name "$2" -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
}
issue good "Good Signer" signer
issue expired "Expired Signer" signer "-startdate 20200101000000Z -enddate 20210101000000Z"
issue revoked "Revoked Signer" signer
issue nousage "No Usage Signer" nousage
issue norevocation "No Revocation Signer" norevocation
issue ocsp "Test OCSP Responder" ocsp
issue tsa "Test TSA" tsa
openssl ca -config ca.cnf -revoke revoked.crt 2>/dev/null
openssl ca -config ca.cnf -gencrl -out ca.crl.pem 2>/dev/null
openssl crl -in ca.crl.pem -outform DER -out ca.crl
openssl x509 -in ca.crt -outform DER -out ca.der
