#!/usr/bin/env bash
# Builds everything (build.sh) and runs the tests under Mono inside a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh
export LD_LIBRARY_PATH="$PWD/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
RUNNER="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$RUNNER" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow "$@"
