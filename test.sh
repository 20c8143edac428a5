#!/usr/bin/env bash
# Builds every part in the solution and runs all the tests, starting the local MariaDB they use.
set -e
cd "$(dirname "$0")"
if ! mysqladmin ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS garage_test;
  CREATE DATABASE IF NOT EXISTS garage_test2;
  CREATE USER IF NOT EXISTS 'garage'@'%' IDENTIFIED BY 'garage';
  GRANT ALL ON garage_test.* TO 'garage'@'%';
  GRANT ALL ON garage_test2.* TO 'garage'@'%';"
dotnet test GarageSuite.sln
