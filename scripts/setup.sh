#!/usr/bin/env bash
# Installs what the build, the tests and the service need under Mono (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete xvfb xauth libgdiplus > /dev/null
# The controllers convert times to the Windows zone "SE Asia Standard Time" (UTC+7).
ln -sf /usr/share/zoneinfo/Asia/Bangkok "/usr/share/zoneinfo/SE Asia Standard Time"
