#!/bin/sh
# Installs what ZendeRio needs on Debian (mono, Xvfb, ...) and builds the program and the stand-ins in stubs/.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvkbd >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth libgdiplus xvkbd iputils-ping libasound2 gcc
fi
dotnet build src/ZendeRio.csproj
dotnet build stubs/SqlServer/SqlServer.csproj
stubs/winapi/build.sh
