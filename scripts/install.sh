#!/usr/bin/env bash
# Installs from Debian what TallaVel's build, start and tests need, when it is missing.
set -e
packages="mono-complete mono-fastcgi-server4 nginx-light sqlite3 gcc slapd ldap-utils"
missing=""
for package in $packages; do
	dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
[ -z "$missing" ] && exit 0
sudo=""
[ "$(id -u)" = 0 ] || sudo="sudo"
export DEBIAN_FRONTEND=noninteractive
$sudo apt-get update -q
$sudo apt-get install -y -q --no-install-recommends $missing
