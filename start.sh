#!/bin/bash
# Starts ZendeRio as a user would, with the stand-ins from stubs/ (see README):
# the SQL Server stand-in (started here if nothing listens yet), the Windows power calls,
# osk.exe and ALSA's null output. Without a display it runs under xvfb-run.
set -e
root=$(cd "$(dirname "$0")" && pwd)
if [ -z "$DISPLAY" ]; then exec xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"; fi
cfg="$HOME\\configOvSkl.ini"
[ -f "$cfg" ] || cp "$root/src/configOvSkl.ini" "$cfg"
if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
    mkdir -p "$HOME/.zenderio"
    dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --data "$HOME/.zenderio/sql" --scripts "$root/sql" >"$HOME/.zenderio/sql.log" 2>&1 &
    sleep 3
fi
export LD_LIBRARY_PATH="$root/stubs/winapi${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$root/stubs/osk:$PATH"
export ALSA_CONFIG_PATH="$root/stubs/asound.conf"
exec mono "$root/src/bin/Debug/net48/ZendeRio.exe"
