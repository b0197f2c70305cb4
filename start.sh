#!/usr/bin/env bash
# Starts one of the programs under Mono with the user32 stand-in on LD_LIBRARY_PATH (run ./build.sh first).
#   ./start.sh closeholdwindow                 006: closes the register's print window (needs DISPLAY)
#   ./start.sh ralraRix ACTION [DEVICE STORE]  002: one register button action (default D1 S1; needs DISPLAY), in
#       INSTALL/ralraRix (INSTALL default /tmp/lorlaVelRun, shared with 003_DataSyncService/service.sh). Starts the cloud
#       (127.0.0.1:$CLOUD_PORT, 5080) and SQL ($SQL_PORT, 14330) stand-ins unless they listen, seeds the gates, writes
#       the settings when missing and starts the register window stand-in (stubs/register) unless it runs.
#   ./start.sh ralraRix-stop                   stops the register window and the stand-ins this script started.
set -euo pipefail
cd "$(dirname "$0")"
export LD_LIBRARY_PATH="$PWD/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
REPO="$PWD" INSTALL="${INSTALL:-/tmp/lorlaVelRun}" CLOUD_PORT="${CLOUD_PORT:-5080}" SQL_PORT="${SQL_PORT:-14330}" ACCESS_KEY="${ACCESS_KEY:-standin-access-key}"
. stubs/standins.sh
wait_for() { for _ in $(seq 60); do eval "$1" && return 0; sleep 0.5; done; echo "timed out: $1" >&2; return 1; }
post() { curl -sf -X POST -H Content-Type:application/json -d "${2:-}" "$CLOUD$1" >/dev/null; }
ralraRix() {
  local action="$1" device="${2:-D1}" store="${3:-S1}"
  [ -n "${DISPLAY:-}" ] || { echo "DISPLAY is not set (e.g. Xvfb :99 & export DISPLAY=:99)" >&2; exit 2; }
  mkdir -p "$INSTALL/ralraRix" "$INSTALL/lorlaVelConfig"
  cp -r 002_ralraRix/bin/Debug/net48/. "$INSTALL/ralraRix/"
  if start_cloud; then
    post /stand-in/LoyaltyEngine/Seed '{"Customers":[{"Code":"C100","FirstName":"Ann","LoyaltyCardNumber":"L100","DiscountPercent":10,"LoyaltyBalance":25}],"Coupons":[{"Code":"SAVE5","Amount":5}]}'
  fi
  # The access key 003 uses too; a key without a device gets sessions for the devices seeded.
  post "/stand-in/Grid/AccessKeys/$ACCESS_KEY"
  curl -sf "$CLOUD/stand-in/LoyaltyEngine/Devices/$store/$device" >/dev/null || post /stand-in/LoyaltyEngine/Seed "{\"Devices\":[{\"StoreCode\":\"$store\",\"DeviceCode\":\"$device\"}]}"
  if ! listening "$SQL_PORT"; then
    # The POS enabled, the discount codes, a manager, the tender codes and the ticket T1001 the register holds.
    cat >"$INSTALL/ralraRix-seed.sql" <<SQL
INSERT INTO lorlaVelConfiguration (lorlaVelCounterpointGiftCardTenderCode, lorlaVelCounterpointLoyaltyTenderCode, IsbLoyalEnabled) SELECT 'GIFT', 'LOY', 1 WHERE NOT EXISTS (SELECT 1 FROM lorlaVelConfiguration);
INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD, DISC_DESCR) SELECT 100000000000001, 'BLITDIS', 'lorlaVel item' WHERE NOT EXISTS (SELECT 1 FROM PS_DISC_COD WHERE DISC_COD='BLITDIS');
INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD, DISC_DESCR) SELECT 100000000000002, 'BLORDIS', 'lorlaVel order' WHERE NOT EXISTS (SELECT 1 FROM PS_DISC_COD WHERE DISC_COD='BLORDIS');
INSERT INTO SY_USR (USR_ID, NAM, IS_MGR) SELECT 'MGR', 'Manager', 'Y' WHERE NOT EXISTS (SELECT 1 FROM SY_USR WHERE USR_ID='MGR');
INSERT INTO PS_PAY_COD (PAY_COD, DESCR) SELECT 'LOY', 'Loyalty' WHERE NOT EXISTS (SELECT 1 FROM PS_PAY_COD WHERE PAY_COD='LOY');
INSERT INTO PS_PAY_COD (PAY_COD, DESCR) SELECT 'GIFT', 'Gift card' WHERE NOT EXISTS (SELECT 1 FROM PS_PAY_COD WHERE PAY_COD='GIFT');
INSERT INTO PS_DOC_HDR (DOC_ID, DOC_TYP, STR_ID, STA_ID, TKT_NO, USR_ID) SELECT 1001, 'T', '$store', '$device', 'T1001', 'MGR' WHERE NOT EXISTS (SELECT 1 FROM PS_DOC_HDR WHERE DOC_ID=1001);
INSERT INTO PS_DOC_HDR_TOT (DOC_ID, SAL_LIN_TOT, SUB_TOT, TAX_AMT, TOT, TOT_TND) SELECT 1001, 40, 40, 0, 40, 0 WHERE NOT EXISTS (SELECT 1 FROM PS_DOC_HDR_TOT WHERE DOC_ID=1001);
INSERT INTO lorlaVelCarts (CartUid, StoreCode, DeviceCode, DocId, TicketNumber, SourceExternalId, CashierCode) SELECT '6f9619ff-8b86-d011-b42d-00c04fc96401', '$store', '$device', 1001, 'T1001', 'T1001', 'MGR' WHERE NOT EXISTS (SELECT 1 FROM lorlaVelCarts WHERE DocId=1001);
INSERT INTO lorlaVelCartLines (CartUid, ExternalId, ProductCode, ProductName, Price, SalePrice, Quantity) SELECT '6f9619ff-8b86-d011-b42d-00c04fc96401', '1', 'SKU1', 'Shirt', 20, 20, 1 WHERE NOT EXISTS (SELECT 1 FROM lorlaVelCartLines WHERE ExternalId='1' AND CartUid='6f9619ff-8b86-d011-b42d-00c04fc96401');
INSERT INTO lorlaVelCartLines (CartUid, ExternalId, ProductCode, ProductName, Price, SalePrice, Quantity) SELECT '6f9619ff-8b86-d011-b42d-00c04fc96401', '2', 'SKU2', 'Socks', 10, 10, 2 WHERE NOT EXISTS (SELECT 1 FROM lorlaVelCartLines WHERE ExternalId='2' AND CartUid='6f9619ff-8b86-d011-b42d-00c04fc96401');
SQL
    start_sql "$INSTALL/ralraRix-seed.sql"
  fi
  write_settings
  # 002's own settings, added to a file 003's service.sh wrote.
  for kv in KEY_STROKE={F9} COMPLETE_BUTTON_KEY_STROKE={F12} LoyaltyTenderCode=LOY GiftCardTenderCode=GIFT CUSTOMER_CATEGORY_CODE=LOYAL GiftCardCodes="<Code>GC50</Code>"; do
    grep -q "<${kv%%=*}>" "$SETTINGS" || sed -i "\$ s|</[A-Za-z]*>\s*\$|<${kv%%=*}>${kv#*=}</${kv%%=*}>&|" "$SETTINGS"
  done
  if ! { [ -f "$INSTALL/register.pid" ] && kill -0 "$(cat "$INSTALL/register.pid")" 2>/dev/null; }; then
    rm -f "$INSTALL/register-keys.log"
    nohup xterm -T "NCR Counterpoint - Station: $device Store: $store" -e mono stubs/register/bin/Debug/net48/Register.exe "$CS" "$store" "$device" "$INSTALL/register-keys.log" >/dev/null 2>&1 &
    echo $! >"$INSTALL/register.pid"
    wait_for "[ -f '$INSTALL/register-keys.log' ]"
  fi
  exec mono "$INSTALL/ralraRix/ralraRix.exe" "$action" "$device" "$store"
}
case "${1:-}" in
  closeholdwindow) exec mono 006_CloseCounterpointHoldWindow/bin/Debug/net48/CloseCounterpointHoldWindow.exe ;;
  ralraRix) [ $# -ge 2 ] || { echo "usage: ./start.sh ralraRix ACTION [DEVICE STORE]" >&2; exit 2; }; shift; ralraRix "$@" ;;
  ralraRix-stop) stop_pids register cloud sql ;;
  *) echo "usage: ./start.sh closeholdwindow | ralraRix ACTION [DEVICE STORE] | ralraRix-stop" >&2; exit 2 ;;
esac
