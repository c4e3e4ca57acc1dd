#!/bin/sh
# Stand-in for the PhotoSync desktop app that the registry value names: started with
# "-contextMenu <list file>", it reports the paths that the list file holds.
[ "$1" = -contextMenu ] || exit 1
echo "PhotoSync received:"
cat "$2"
