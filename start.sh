#!/usr/bin/env bash
# Starts one of the programs under Mono with the user32 stand-in on LD_LIBRARY_PATH (run ./build.sh first).
#   ./start.sh closeholdwindow        006: closes the register's print window (needs DISPLAY)
set -euo pipefail
cd "$(dirname "$0")"
export LD_LIBRARY_PATH="$PWD/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
case "${1:-}" in
  closeholdwindow) exec mono 006_CloseCounterpointHoldWindow/bin/Debug/net48/CloseCounterpointHoldWindow.exe ;;
  *) echo "usage: ./start.sh closeholdwindow" >&2; exit 2 ;;
esac
