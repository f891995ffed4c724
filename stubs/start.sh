#!/bin/bash
# Starts TELDAZO in its run folder (src/bin/Debug/net48) together with the stand-ins of stubs/:
# the programmer with its ECU (Programmer/), on a pty pair whose end COM31 the program opens, and
# the firmware updater atpdueup (atpdueup.sh) at atpdueup/atpdueup with a blank dueupdate.dll.
# Usage: bash stubs/start.sh [flash image for the stand-in's ECU]
# The stand-in's flash is written to flash_out.bin in the run folder when the program closes.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
image=()
if [ $# -gt 0 ]; then image=(--in "$(realpath "$1")"); fi
dotnet build "$root/src/TELDAZO.csproj" -nologo -v q
dotnet build "$root/stubs/Programmer/Programmer.csproj" -nologo -v q
gcc -shared -fPIC -o "$root/stubs/shim.so" "$root/stubs/shim.c" -ldl
cd "$root/src/bin/Debug/net48"
mkdir -p atpdueup
cp "$root/stubs/atpdueup.sh" atpdueup/atpdueup
chmod +x atpdueup/atpdueup
touch atpdueup/dueupdate.dll
rm -f COM31 COM31.dev
socat pty,raw,echo=0,link=COM31 pty,raw,echo=0,link=COM31.dev &
socat=$!
while [ ! -e COM31.dev ]; do sleep 0.1; done
mono "$root/stubs/Programmer/bin/Debug/net48/Programmer.exe" COM31.dev "${image[@]}" --out flash_out.bin &
xvfb=()
if [ -z "${DISPLAY:-}" ]; then xvfb=(xvfb-run -a); fi
LD_PRELOAD="$root/stubs/shim.so" MONO_IOMAP=all "${xvfb[@]}" mono TELDAZO.exe || true
kill $socat
wait
