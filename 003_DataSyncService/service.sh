#!/usr/bin/env bash
# Starts or stops 003, the data sync service, under mono-service with both stand-ins.
#   003_DataSyncService/service.sh start [INSTALL]  (default INSTALL = /tmp/lorlaVelRun; build first)
#     - starts stubs/lorlaVelCloud on 127.0.0.1:$CLOUD_PORT (5080) and stubs/SqlServer on $SQL_PORT (14330,
#       database INSTALL/counterpoint.db: the register's tables, the connector's tables, one
#       lorlaVelConfiguration row with the POS enabled) unless they already listen;
#     - makes the access key $ACCESS_KEY (default standin-access-key) known to the grid stand-in;
#     - writes INSTALL/lorlaVelConfig/NCRStoreConnectorSettings-V-0001.xml when missing (secrets
#       encrypted as CryptoGraphyHelper does);
#     - copies the build to INSTALL/DataSyncService and runs mono-service -d: there (lock file
#       INSTALL/DataSyncService.lock); the log is INSTALL/lorlaVelConfig/NCRCounterpointLogging.txt.
#   003_DataSyncService/service.sh stop [INSTALL]   stops the service (pid in its lock file), then the stand-ins it started.
set -euo pipefail
REPO="$(cd "$(dirname "$0")/.." && pwd)"
INSTALL="$(mkdir -p "${2:-/tmp/lorlaVelRun}" && cd "${2:-/tmp/lorlaVelRun}" && pwd)"
CLOUD_PORT="${CLOUD_PORT:-5080}" SQL_PORT="${SQL_PORT:-14330}" ACCESS_KEY="${ACCESS_KEY:-standin-access-key}"
LOCK="$INSTALL/DataSyncService.lock"
. "$REPO/stubs/standins.sh"

case "${1:-}" in
start)
  start_cloud || true
  printf 'INSERT INTO lorlaVelConfiguration (lorlaVelCounterpointGiftCardTenderCode, lorlaVelCounterpointLoyaltyTenderCode, IsbLoyalEnabled) SELECT %s, %s, 1 WHERE NOT EXISTS (SELECT 1 FROM lorlaVelConfiguration);\n' "'GIFT'" "'LOYAL'" >"$INSTALL/seed.sql"
  start_sql "$INSTALL/seed.sql"
  curl -sf -X POST "$CLOUD/stand-in/Grid/AccessKeys/$ACCESS_KEY" >/dev/null
  write_settings
  mkdir -p "$INSTALL/DataSyncService"
  cp -r "$REPO/003_DataSyncService/bin/Debug/net48/." "$INSTALL/DataSyncService/"
  export LD_LIBRARY_PATH="$REPO/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
  cd "$INSTALL/DataSyncService"
  mono-service -d:"$INSTALL/DataSyncService" -l:"$LOCK" DataSyncService.exe
  echo "DataSyncService started (lock $LOCK, log $INSTALL/lorlaVelConfig/NCRCounterpointLogging.txt)"
  ;;
stop)
  [ -f "$LOCK" ] && kill "$(cat "$LOCK")" 2>/dev/null || true
  stop_pids cloud sql
  ;;
*) echo "usage: $0 start|stop [INSTALL]" >&2; exit 2 ;;
esac
