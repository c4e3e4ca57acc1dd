#!/bin/sh
# Start: builds the example, registers the desktop app's stand-in in a registry folder of the
# project's own (as the app's installer does on Windows), then runs the example on the given paths.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/example" -nologo -v q
export MONO_REGISTRY_PATH="$root/example/bin/registry"
key="$MONO_REGISTRY_PATH/LocalMachine/software/zalvomex gmbh/photosync"
mkdir -p "$key"
echo "<values><value name=\"PhotoSync\" type=\"string\">$root/stubs/photosync-app.sh</value></values>" >"$key/values.xml"
exec xvfb-run -a mono "$root/example/bin/Debug/net48/Example.exe" "$@"
