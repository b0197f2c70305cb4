#!/usr/bin/env bash
# Starts or stops 003, the data sync service, under mono-service with both stand-ins (DESIGN 2, 3).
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
enc() { printf %s "$1" | openssl enc -aes-256-cbc -a -A -K 6c6f726c6156656c2d4e43522d53746f72652d436f6e6e6563746f722d4b6579 -iv 6c6f726c6156656c2d49562d30303031; }
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_port() { for _ in $(seq 60); do listening "$1" && return 0; sleep 0.5; done; echo "port $1 not listening" >&2; return 1; }

case "${1:-}" in
start)
  if ! listening "$CLOUD_PORT"; then
    nohup dotnet "$REPO/stubs/lorlaVelCloud/bin/Debug/net10.0/lorlaVelCloud.dll" --urls "http://127.0.0.1:$CLOUD_PORT" >"$INSTALL/cloud.out" 2>&1 &
    echo $! >"$INSTALL/cloud.pid"
  fi
  if ! listening "$SQL_PORT"; then
    printf 'INSERT INTO lorlaVelConfiguration (lorlaVelCounterpointGiftCardTenderCode, lorlaVelCounterpointLoyaltyTenderCode, IsbLoyalEnabled) SELECT %s, %s, 1 WHERE NOT EXISTS (SELECT 1 FROM lorlaVelConfiguration);\n' "'GIFT'" "'LOYAL'" >"$INSTALL/seed.sql"
    nohup dotnet "$REPO/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$SQL_PORT" "$INSTALL/counterpoint.db" \
      "$REPO/stubs/SqlServer/counterpoint.sql" "$REPO/005_POSLibrary/sql/lorlaVelTables.sql" "$INSTALL/seed.sql" >"$INSTALL/sql.out" 2>&1 &
    echo $! >"$INSTALL/sql.pid"
  fi
  wait_port "$CLOUD_PORT"; wait_port "$SQL_PORT"
  curl -sf -X POST "http://127.0.0.1:$CLOUD_PORT/stand-in/Grid/AccessKeys/$ACCESS_KEY" >/dev/null
  mkdir -p "$INSTALL/lorlaVelConfig" "$INSTALL/DataSyncService"
  SETTINGS="$INSTALL/lorlaVelConfig/NCRStoreConnectorSettings-V-0001.xml"
  [ -f "$SETTINGS" ] || cat >"$SETTINGS" <<XML
<LorlaVelConfiguration>
  <EnablebLoyal>true</EnablebLoyal>
  <LOGIN_DOMAIN>standin</LOGIN_DOMAIN>
  <ACCESS_KEY>$(enc "$ACCESS_KEY")</ACCESS_KEY>
  <API_KEY>standin-api-key</API_KEY>
  <PROVISION_SESSION_KEY></PROVISION_SESSION_KEY>
  <API_KEY_TYPE>Service</API_KEY_TYPE>
  <DATABASE_CONNECTION_STR>$(enc "Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=CPSQL;User ID=sa;Password=standin;Encrypt=false")</DATABASE_CONNECTION_STR>
  <DATASOURCE>127.0.0.1,$SQL_PORT</DATASOURCE>
  <DATABASENAME>CPSQL</DATABASENAME>
  <USERID>sa</USERID>
  <PASSWORD>$(enc standin)</PASSWORD>
  <DomainUrl>http://127.0.0.1:$CLOUD_PORT</DomainUrl>
  <NCR_API_PW></NCR_API_PW>
  <NCR_API_UserID></NCR_API_UserID>
  <NCR_API_ApiUrl></NCR_API_ApiUrl>
  <IS_LORLAVEL_SETTINGS_TESTPASS>true</IS_LORLAVEL_SETTINGS_TESTPASS>
  <IS_NCR_SETTINGS_TESTPASS>true</IS_NCR_SETTINGS_TESTPASS>
  <IS_NCR_API_TESTPASS>false</IS_NCR_API_TESTPASS>
</LorlaVelConfiguration>
XML
  cp -r "$REPO/003_DataSyncService/bin/Debug/net48/." "$INSTALL/DataSyncService/"
  export LD_LIBRARY_PATH="$REPO/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
  cd "$INSTALL/DataSyncService"
  mono-service -d:"$INSTALL/DataSyncService" -l:"$LOCK" DataSyncService.exe
  echo "DataSyncService started (lock $LOCK, log $INSTALL/lorlaVelConfig/NCRCounterpointLogging.txt)"
  ;;
stop)
  [ -f "$LOCK" ] && kill "$(cat "$LOCK")" 2>/dev/null || true
  for p in cloud sql; do [ -f "$INSTALL/$p.pid" ] && { kill "$(cat "$INSTALL/$p.pid")" 2>/dev/null || true; rm -f "$INSTALL/$p.pid"; }; done
  ;;
*) echo "usage: $0 start|stop [INSTALL]" >&2; exit 2 ;;
esac
