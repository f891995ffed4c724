#!/bin/bash
# Builds TELDAZO, the programmer stand-in and the tests, then runs the tests under Mono and Xvfb,
# with the pty shim of stubs/ loaded so that serialPort1 opens the stand-in's pty.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/tests/TELDAZO.Tests/TELDAZO.Tests.csproj" -nologo -v q
gcc -shared -fPIC -o "$root/stubs/shim.so" "$root/stubs/shim.c" -ldl
LD_PRELOAD="$root/stubs/shim.so" MONO_IOMAP=all xvfb-run -a mono \
    ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe \
    "$root/tests/TELDAZO.Tests/bin/Debug/net48/TELDAZO.Tests.dll"
