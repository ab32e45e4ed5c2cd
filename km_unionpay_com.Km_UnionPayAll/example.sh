#!/usr/bin/env bash
# Runs one card sale of 12.34 through Km_UnionPaysf against the MIS-POS terminal stand-in
# (stubs/Proxydll, built beside the library as Proxydll.dll):
#   bash km_unionpay_com.Km_UnionPayAll/example.sh [BUILD_OUTPUT_DIR]
# The terminal reads the card number from config.ini in AppDir and keeps its journal there.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
cd "${1:-$HERE/bin/Debug/net48}"
printf 'CardNo=6222020200001234567\n' > config.ini
csharp -r:./km_unionpay_com.Km_UnionPayAll.dll -e '
var p = new km_unionpay_com.Km_UnionPayAll.Km_UnionPayParm { AppDir = ".", CashNo = "01", OperNo = "1001", FlowNo = "000123", SaleMoney = 12.34 };
var ret = new km_unionpay_com.Km_UnionPayAll.Km_UnionPaysf().UnionPay_Sale(p);
print("UnionPay_Sale=" + ret + " CardNo=" + p.CardNo.Trim() + " SaleMoney=" + p.SaleMoney + " msg=" + p.msg);'
echo "terminal journal:"; tail -1 pos_journal.txt
