#!/usr/bin/env bash
# The organizer/sheet database tests' server: Debian's MariaDB on 127.0.0.1:3306, with the
# database "organizer" and the user dorrotra/dorrotra the tests connect as.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
dpkg -s mariadb-server >/dev/null 2>&1 || { apt-get update -qq && apt-get install -y -qq mariadb-server >/dev/null; }
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid /usr/sbin/mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >/tmp/mariadbd.log 2>&1 < /dev/null &
  for _ in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS organizer; CREATE USER IF NOT EXISTS 'dorrotra'@'127.0.0.1' IDENTIFIED BY 'dorrotra'; GRANT ALL ON *.* TO 'dorrotra'@'127.0.0.1'; FLUSH PRIVILEGES;"
