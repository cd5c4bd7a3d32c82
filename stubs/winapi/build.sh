#!/bin/sh
# Builds the stand-in for kernel32/advapi32/user32 (winapi.c) under the names mono looks up.
set -e
cd "$(dirname "$0")"
for lib in kernel32 advapi32 user32; do
    gcc -shared -fPIC -O2 -o "lib$lib.so" winapi.c
done
