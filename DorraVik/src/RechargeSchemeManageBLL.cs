/*
 * Builds the recharge schemes offered to a member class at a branch and turns scheme entry rows
 * into typed objects. GetList starts from the table RechargeSchemeManageDao returns. When online
 * deposits are enabled and the caller reports network access, it appends one row per online
 * deposit plan fetched through WXPayBLL, mapping that plan's amounts and gift types onto the same
 * columns. GetRechargeSchemeEntity converts an entry table row by row, and the remaining methods
 * forward to a new RechargeSchemeManageDao on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalnoVo;
using System.Data;
using MiraRen;
using Quanerel.Core;

namespace DorraVik
{
    public class RechargeSchemeManageBLL : SQLiteHelper
    {
        

        public DataTable GetList(string vipClsId, string VipClsCardFlag, string branchId,bool Vip_OnlineDepositEnable,bool isInternet)
        {
            RechargeSchemeManageDao dao = new RechargeSchemeManageDao();
            DataTable tb = dao.GetList(vipClsId, VipClsCardFlag, branchId);
            // All three conditions must hold. If the local query returned null, null is returned
            // and no online plans are fetched.
            if (Vip_OnlineDepositEnable && tb != null && isInternet)
            {
                WXOnLineDeposit wxDeposits = WXPayBLL.GetOnLineDeposit(branchId, vipClsId);
                if (wxDeposits != null && wxDeposits.data != null && wxDeposits.data.Count > 0)
                {
                    foreach (WXOnLineDepositDetail obj in wxDeposits.data)
                    {
                        // Every column assigned below must exist in tb, or the DataRow indexer
                        // throws. Columns not assigned for a plan, such as CashFlag when no cash
                        // gift applies, keep the column's default value.
                        DataRow dr = tb.NewRow();
                        dr["Id"] = BaseUtil.VarToStr(obj.ID);
                        dr["Name"] = BaseUtil.VarToStr(obj.Name);
                        dr["VipCls"] = "";
                        dr["VipClsCardFlag"] = VipClsCardFlag;
                        dr["DepositTypeName"] = "储值";
                        dr["IsOnline"] ="1";
                        dr["IsStaging"] = "0";
                        dr["Staging"] = 1;
                        dr["Islimit"] = "0";
                        dr["IntegralType"] = "0";
                        dr["IntegralRate"] = 1d;
                        dr["IntegralTypeName"] = "按积分";
                        dr["LimitTimes"] = 0;
                        // A missing, empty or "0" gift type becomes "2", so such plans still get
                        // CashFlag set below.
                        string GiftType = BaseUtil.VarToStr(obj.GiftType,"2");
                        if (string.IsNullOrEmpty(GiftType) || GiftType == "0")
                        {
                            GiftType = "2";
                        }
                        dr["OnlineRechargeAmt"] = obj.RechargeAmount;
                        // Example: RechargeAmount 100, Discount -10 or 10 (the sign is dropped by
                        // Math.Abs), and GiftAmount 5 give OnlineRechargeAmt 100, RechargeAmt 90
                        // and PresentAmt 15. The discount moves from the paid part to the present
                        // part, so RechargeAmt plus PresentAmt is 105.
                        dr["RechargeAmt"] = obj.RechargeAmount- Math.Abs(obj.Discount);
                        dr["PresentAmt"] = Math.Abs(obj.GiftAmount)+Math.Abs(obj.Discount);
                        // The tests use Contains, so a gift type holding several codes, such as
                        // "24", sets both the cash flag and the integral fields on one row.
                        if (GiftType.Contains("2")  || GiftType.Contains("1"))
                        {
                            dr["CashFlag"] = "1";

                        }
                        if (GiftType.Contains("4"))
                        {
                            dr["PresentIntegral"] = Math.Abs(obj.GiftIntegral);
                            dr["IntegralFlag"] = "1";
                        }                        
                        if (GiftType.Contains("3"))
                        {
                            // GiftTicketFlag is set only when at least one ticket entry exists. A
                            // type "3" plan with an empty list leaves the ticket columns
                            // unassigned.
                            if (obj.GiftNoList != null && obj.GiftNoList.Count > 0)
                            {
                                dr["GiftTicketFlag"] = "1";
                                string GiftlistStr =string.Empty;
                                foreach (WxOnlineGiftInfo GiftNoList in obj.GiftNoList)
                                {
                                    // Each pair is followed by a comma. For example, tickets A
                                    // with qty 2 and B with qty 1 give "Ax2,Bx1,", and the
                                    // trailing comma is kept.
                                    GiftlistStr = GiftlistStr + GiftNoList.TicketClsName + "x" + GiftNoList.Qty + ",";
                                }
                                dr["GiftTicketClsList"] = GiftlistStr;
                            }
                        }
                        dr["PlanId"] = "";
                        // Online rows are appended after the DAO's rows, so they come last in the
                        // returned table.
                        tb.Rows.Add(dr);
                    }
                }
            }
            return tb;
        }

        public List<RechargeSchemeEntry> GetRechargeSchemeEntity(DataTable dt)
        {
            List<RechargeSchemeEntry> rechargeschemeentrylist = new List<RechargeSchemeEntry>();
            // dt must be non-null and contain every column read below. The list keeps the table's
            // row order.
            foreach (DataRow dr in dt.Rows)
            {
                // Only Validate and LimitQuantity pass an explicit fallback of 0. The other fields
                // use the one-argument conversions.
                rechargeschemeentrylist.Add(new RechargeSchemeEntry
                {
                    FlowId = BaseUtil.VarToFloat(dr["FlowId"]),
                    ItemId = BaseUtil.VarToStr(dr["ItemId"]),
                    ItemName = BaseUtil.VarToStr(dr["ItemName"]),
                    Sequence = BaseUtil.VarToInt(dr["Sequence"]),
                    SheetId = BaseUtil.VarToStr(dr["SheetId"]),
                    UseCounter = BaseUtil.VarToInt(dr["UseCounter"]),
                    Barcode = BaseUtil.VarToStr(dr["Barcode"]),
                    RechargeType = BaseUtil.VarToStr(dr["RechargeType"]),
                    Validate = BaseUtil.VarToInt(dr["Validate"], 0),//提供默认值用来解决老本地数据库问题。
                    LimitQuantity = BaseUtil.VarToInt(dr["LimitQuantity"], 0)//默认值
                });
            }
            return rechargeschemeentrylist;
        }

        public List<RechargeSchemeManage> GetRechargeSchemeGiftEntry(string Id, string branchId)
        {
            RechargeSchemeManageDao dao = new RechargeSchemeManageDao();
            return dao.GetRechargeSchemeGiftEntry(Id, branchId);
        }


        public DataTable GetRechargeSchemeEntryTable(string sheetId)
        {
            RechargeSchemeManageDao dao = new RechargeSchemeManageDao();
            return dao.GetRechargeSchemeEntryTable(sheetId);
        }


        public int GetRechargeSchemeLimitTimes(string sheetId)
        { 
            RechargeSchemeManageDao dao = new RechargeSchemeManageDao();
            // The DAO's int is returned as it is, with no default applied in this layer.
            return dao.GetRechargeSchemeLimitTimes(sheetId);  
        }
    }
}
