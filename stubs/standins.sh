# Sourced by start.sh and 003_DataSyncService/service.sh: starts and stops the cloud and SQL Server stand-ins and
# writes the settings file both programs read. Needs REPO, INSTALL, CLOUD_PORT, SQL_PORT and ACCESS_KEY set.
CLOUD="http://127.0.0.1:$CLOUD_PORT" CS="Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=CPSQL;User ID=sa;Password=standin;Encrypt=false"
SETTINGS="$INSTALL/lorlaVelConfig/NCRStoreConnectorSettings-V-0001.xml"
# Encrypts as POSLibrary.Helpers.CryptoGraphyHelper does.
enc() { printf %s "$1" | openssl enc -aes-256-cbc -a -A -K 6c6f726c6156656c2d4e43522d53746f72652d436f6e6e6563746f722d4b6579 -iv 6c6f726c6156656c2d49562d30303031; }
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_port() { for _ in $(seq 60); do listening "$1" && return 0; sleep 0.5; done; echo "port $1 not listening" >&2; return 1; }
# Starts the cloud stand-in unless its port listens; true when this call started it.
start_cloud() {
  listening "$CLOUD_PORT" && return 1
  nohup dotnet "$REPO/stubs/lorlaVelCloud/bin/Debug/net10.0/lorlaVelCloud.dll" --urls "$CLOUD" >"$INSTALL/cloud.out" 2>&1 & echo $! >"$INSTALL/cloud.pid"
  wait_port "$CLOUD_PORT"
}
# Starts the SQL Server stand-in on INSTALL/counterpoint.db with both schemas and the seed script given, unless its port listens.
start_sql() {
  listening "$SQL_PORT" && return 0
  nohup dotnet "$REPO/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$SQL_PORT" "$INSTALL/counterpoint.db" "$REPO/stubs/SqlServer/counterpoint.sql" \
    "$REPO/005_POSLibrary/sql/lorlaVelTables.sql" "$1" >"$INSTALL/sql.out" 2>&1 & echo $! >"$INSTALL/sql.pid"
  wait_port "$SQL_PORT"
}
# The settings file, when missing: connector enabled and tested, secrets encrypted.
write_settings() {
  mkdir -p "$INSTALL/lorlaVelConfig"
  [ -f "$SETTINGS" ] || cat >"$SETTINGS" <<XML
<NCRStoreConnectorSettings>
  <EnablebLoyal>true</EnablebLoyal><LOGIN_DOMAIN>standin</LOGIN_DOMAIN><ACCESS_KEY>$(enc "$ACCESS_KEY")</ACCESS_KEY><API_KEY>standin-api-key</API_KEY>
  <PROVISION_SESSION_KEY></PROVISION_SESSION_KEY><API_KEY_TYPE>Service</API_KEY_TYPE><DATABASE_CONNECTION_STR>$(enc "$CS")</DATABASE_CONNECTION_STR>
  <DATASOURCE>127.0.0.1,$SQL_PORT</DATASOURCE><DATABASENAME>CPSQL</DATABASENAME><USERID>sa</USERID><PASSWORD>$(enc standin)</PASSWORD><DomainUrl>$CLOUD</DomainUrl>
  <NCR_API_PW></NCR_API_PW><NCR_API_UserID></NCR_API_UserID><NCR_API_ApiUrl></NCR_API_ApiUrl>
  <IS_LORLAVEL_SETTINGS_TESTPASS>true</IS_LORLAVEL_SETTINGS_TESTPASS><IS_NCR_SETTINGS_TESTPASS>true</IS_NCR_SETTINGS_TESTPASS><IS_NCR_API_TESTPASS>false</IS_NCR_API_TESTPASS>
</NCRStoreConnectorSettings>
XML
}
# Stops the processes whose pid files (INSTALL/NAME.pid) are named.
stop_pids() { for p in "$@"; do [ -f "$INSTALL/$p.pid" ] && { kill "$(cat "$INSTALL/$p.pid")" 2>/dev/null || true; rm -f "$INSTALL/$p.pid"; }; done; return 0; }
