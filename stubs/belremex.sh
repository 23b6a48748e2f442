#!/usr/bin/env bash
# Stand-in for the main application that OverrideUpdate stops: a host program, not part of this project.
# It runs a copy of `sleep` named belremex, the process name that Program.cs looks up, until it is ended.
dir=$(mktemp -d)
cp "$(command -v sleep)" "$dir/belremex"
exec "$dir/belremex" infinity
