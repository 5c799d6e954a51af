#!/bin/sh
# Starts the servers the program talks to, on 127.0.0.1, leaving running ones alone:
# ngircd as the IRC server (port 6667) and ncat --chat as the telnet talker (port 7000).
here=$(cd "$(dirname "$0")" && pwd)
listening() { ss -ltn | grep -q ":$1 "; }
listening 6667 || ngircd -f "$here/ngircd.conf"
listening 7000 || { ncat --chat -l -k 127.0.0.1 7000 >/dev/null 2>&1 & }
for i in $(seq 50); do listening 6667 && listening 7000 && exit 0; sleep 0.1; done
echo "start-servers: a server did not start" >&2; exit 1
