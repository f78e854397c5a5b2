#!/bin/sh
# Builds the program and runs its tests on Debian, as root: installs Mono and CUPS when missing,
# starts cupsd and adds the test printer IMPRESSORA_TESTE (device /dev/null) as the default.
set -e
cd "$(dirname "$0")"

installed=$(dpkg-query -W -f '${db:Status-Abbrev}\n' mono-complete cups cups-client 2>/dev/null | grep -c '^ii' || true)
[ "$installed" = 3 ] || {
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete cups cups-client
}

if ! grep -q '^FileDevice Yes' /etc/cups/cups-files.conf; then
  echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
  pkill -x cupsd && sleep 1 || true
fi
pgrep -x cupsd >/dev/null || cupsd
for i in 1 2 3 4 5 6 7 8 9 10; do lpstat -r 2>/dev/null | grep -q 'scheduler is running' && break; sleep 1; done
lpadmin -p IMPRESSORA_TESTE -E -v file:///dev/null
lpadmin -d IMPRESSORA_TESTE

dotnet test MelveRex.Tests.csproj
