#!/bin/bash
# ./build.sh test: builds everything into out/ and runs the tests.
# ./build.sh start [MANIFEST.addin ...]: builds, then starts the host stand-in with the add-in (and the
# manifests named), reading its commands from standard input.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ICRevitLink.slnx -nologo -v q -m:1 >&2
gcc -shared -fPIC -o out/libkernel32.so stubs/kernel32/kernel32.c
# Without a display the windows go to a virtual one.
display() { if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a "$@"; fi; }
case "$1" in
test)
	runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
	display timeout 1800 mono "$runner" out/ICRevitLink.Tests.dll -parallel none -noshadow
	;;
start)
	shift
	display mono out/RevitHost.exe out/ICRevitLink.addin "$@"
	;;
*)
	echo "usage: ./build.sh test | start [MANIFEST.addin ...]" >&2
	exit 2
	;;
esac
