#!/bin/bash
# Installs what is missing, starts MariaDB, the mail server and the site on http://127.0.0.1:8080
# and stays in the foreground; `./run.sh test` runs the tests against them instead.
set -e
cd "$(dirname "$0")"
R=$PWD
PKGS="mono-complete mono-fastcgi-server4 nginx mariadb-server python3-aiosmtpd"
dpkg -s $PKGS >/dev/null 2>&1 || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y $PKGS; }
mkdir -p run mail/{cur,new,tmp}
trap 'nginx -p "$R" -c nginx.conf -s stop; mysqladmin shutdown; kill $(jobs -p)' EXIT

mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
mysqld_safe >run/mariadb.log 2>&1 &
until mysqladmin ping >/dev/null 2>&1; do sleep 1; done
mysql <db/WEBADMIN.sql

/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$R/mail" >run/mail.log 2>&1 &
dotnet build src
fastcgi-mono-server4 /applications=/:"$R/src" /socket=tcp:127.0.0.1:9000 >run/fastcgi.log 2>&1 &
nginx -p "$R" -c nginx.conf
URL=http://127.0.0.1:8080/EndUser/frmForgotPWD.aspx
for i in $(seq 60); do curl -sf -o /dev/null $URL && break; sleep 2; done

if [ "$1" = test ]; then
	mysql <tests/users.sql
	MAILDIR="$R/mail" dotnet test tests
else
	echo "Serving $URL (Ctrl-C stops)"
	wait
fi
