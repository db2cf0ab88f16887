#!/usr/bin/env bash
# Stand-in serial device for Test com (these machines have no serial port): a pseudo-terminal pair
# made by socat, whose one end DIR/COM3 is the port the program opens as port 3 (Mono opens
# "COM3" as a path in its working folder) and whose other end DIR/device is the device, for a
# user to talk to with cat or socat. COMMAND runs with modemlines.so preloaded; the pair stops after it.
# Usage: stubs/serial-device.sh DIR COMMAND...
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
dir=$1
shift
mkdir -p "$dir"
cc -shared -fPIC -o "$stubs/modemlines.so" "$stubs/modemlines.c" -ldl
socat pty,raw,echo=0,link="$dir/COM3" pty,raw,echo=0,link="$dir/device" &
trap "kill $!" EXIT
while [ ! -e "$dir/COM3" ] || [ ! -e "$dir/device" ]; do sleep 0.1; done
LD_PRELOAD="$stubs/modemlines.so" "$@"
