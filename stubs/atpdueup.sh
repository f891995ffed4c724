#!/bin/sh
# Stand-in for atpdueup, the outside program that flashes the programmer's firmware (it is not
# rebuilt, and flashes nothing). It checks its arguments: a port named with --port=, and the
# firmware file named by -b present in its folder, its working directory. It prints what it
# did and exits 0; else it prints why and exits 1.
port=""
firmware=""
while [ $# -gt 0 ]; do
    case "$1" in
        --port=*) port="${1#--port=}" ;;
        -b) shift; firmware="$1" ;;
    esac
    shift
done
if [ -z "$port" ]; then
    echo "atpdueup: no port named (--port=)"
    exit 1
fi
if [ -z "$firmware" ] || [ ! -f "$firmware" ]; then
    echo "atpdueup: firmware file '$firmware' not found in $(pwd)"
    exit 1
fi
echo "atpdueup (stand-in): port $port, firmware $firmware ($(wc -c < "$firmware") bytes) checked; nothing was flashed"
exit 0
