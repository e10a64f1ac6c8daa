#!/bin/bash
# Stands in for the Active Directory domain controller: starts OpenLDAP's slapd on 127.0.0.1 with the seed.
# Usage: start.sh <datadir> [port]   (stop: kill $(cat <datadir>/slapd.pid))
set -e
here=$(cd "$(dirname "$0")" && pwd)
data=$(mkdir -p "$1" && cd "$1" && pwd)
port=${2:-3890}
rm -rf "$data/db" && mkdir -p "$data/db"
cat > "$data/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $here/ad.schema
pidfile $data/slapd.pid
argsfile $data/slapd.args
loglevel none
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
maxsize 10485760
suffix "dc=demo,dc=local"
directory $data/db
access to * by * read
CONF
slapadd -q -f "$data/slapd.conf" -l "$here/seed.ldif"
slapd -f "$data/slapd.conf" -h "ldap://127.0.0.1:$port/" || { echo "slapd failed to start on 127.0.0.1:$port" >&2; exit 1; }
for i in $(seq 50); do
	ldapsearch -x -H "ldap://127.0.0.1:$port" -b dc=demo,dc=local -s base >/dev/null 2>&1 && { echo "slapd on 127.0.0.1:$port (stop: kill $(cat "$data/slapd.pid"))"; exit 0; }
	sleep 0.2
done
echo "slapd did not answer on 127.0.0.1:$port" >&2
exit 1
