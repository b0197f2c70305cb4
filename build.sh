#!/usr/bin/env bash
# Builds the user32 stand-in (stubs/user32/bin) and the solution.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p stubs/user32/bin
gcc -shared -fPIC -O2 -o stubs/user32/bin/User32.dll stubs/user32/user32.c -lX11 -lXtst
cp stubs/user32/bin/User32.dll stubs/user32/bin/user32.dll
dotnet build CounterpointConnector.sln -nologo -v q -clp:ErrorsOnly "$@"
