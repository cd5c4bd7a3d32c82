#!/bin/sh
# Builds ZendeRio, its tests and the stand-ins, and runs the tests under Xvfb with the stand-ins from stubs/.
# HOME is a fresh folder, so the tests' configOvSkl.ini does not touch the user's.
set -e
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
stubs/winapi/build.sh
dotnet build stubs/SqlServer/SqlServer.csproj
dotnet build tests/ZendeRio.Tests/ZendeRio.Tests.csproj
export NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}" DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}"
HOME=$(mktemp -d)
export HOME
export LD_LIBRARY_PATH="$root/stubs/winapi${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$root/stubs/osk:$PATH"
export ALSA_CONFIG_PATH="$root/stubs/asound.conf"
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test tests/ZendeRio.Tests/ZendeRio.Tests.csproj --no-build "$@"
