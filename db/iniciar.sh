#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it on 127.0.0.1:3306
# without systemd, creates the database daldaren and the user app with the password that
# Funciones names, and loads db/daldaren.sql once.
set -e
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql >/dev/null
  (setsid mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >/tmp/mariadb.log 2>&1 &)
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS daldaren CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'app'@'%' IDENTIFIED BY '<password>';
CREATE USER IF NOT EXISTS 'app'@'localhost' IDENTIFIED BY '<password>';
GRANT ALL ON daldaren.* TO 'app'@'%';
GRANT ALL ON daldaren.* TO 'app'@'localhost';
SQL
mariadb daldaren -e "SELECT 1 FROM settingsapp LIMIT 1" >/dev/null 2>&1 || mariadb daldaren < daldaren.sql
