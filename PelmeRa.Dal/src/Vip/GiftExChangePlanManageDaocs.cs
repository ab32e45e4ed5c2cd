/*
 * Maintains gift exchange plan rows keyed by sheet, branch, item and member class. It can delete
 * single rows, or remove a row by FlowId and switch off the parent plan once its sheet has no rows
 * left. It also lists plan rows that have not yet ended, with optional filters, and looks up the
 * points an item and barcode cost and how many a member has already exchanged. Statements run
 * through the inherited Context, and returned readers are left for the caller to read and close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// 赠品兑换计划管理
    /// </summary>
    public class GiftExChangePlanManageDaocs : BaseDao
    {
        /// <summary>
        /// 删除赠品兑换计划
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="BranchId"></param>
        /// <param name="ItemId"></param>
        /// <param name="VipClsId"></param>
        public void DeleteGiftExChangePlanManageItem(string SheetId, string BranchId, string ItemId, string VipClsId)
        {
            // All four keys must match exactly, so a row stored with branch '*' is deleted only
            // when BranchId is '*' too.
            Context.Execute("delete GiftExChangePlanManage where SheetId=" + SqlUtil.GetSQLValue(SheetId) + " and BranchId=" + SqlUtil.GetSQLValue(BranchId) + " and ItemId=" + SqlUtil.GetSQLValue(ItemId) + " and VipClsId=" + SqlUtil.GetSQLValue(VipClsId));
        }
        /// <summary>
        /// 关闭赠品兑换计划
        /// </summary>
        /// <param name="keyAsStr"></param>
        public bool StopGiftExChangePlanManage(string keyAsStr)
        {
            // The SheetId is read before the delete, because once the row is gone nothing links
            // FlowId to its parent plan.
            string sql = "select SheetId from GiftExChangePlanManage where FlowId=" + SqlUtil.GetSQLValue(keyAsStr);
            string sheetId = BaseUtil.VarToStr(Context.GetScalar(sql));
            string SqlDel = "delete  from GiftExChangePlanManage where FlowId=" + SqlUtil.GetSQLValue(keyAsStr);
            // When no row had this FlowId, the method returns false and leaves the parent plan
            // untouched.
            if (Context.Execute(SqlDel) > 0)
            {
                if (!string.IsNullOrEmpty(sheetId))
                {
                    string sql1 = "select COUNT(*) from GiftExChangePlanManage where SheetId=" + SqlUtil.GetSQLValue(sheetId);
                    // The parent GiftExChangePlan is marked not effective only when the deleted
                    // row was the sheet's last one. For example, with two rows under a sheet, the
                    // first stop leaves EffectFlag alone and the second sets it to '0'.
                    if (BaseUtil.VarToInt(Context.GetScalar(sql1)) == 0)
                    {
                        string sql2 = "Update GiftExChangePlan set EffectFlag='0' where Id=" + SqlUtil.GetSQLValue(sheetId);
                        Context.Execute(sql2);
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取正在生效赠品兑换计划集合
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="Ids"></param>
        /// <param name="VipClsId"></param>
        /// <param name="PlanFlag"></param>
        /// <returns></returns>
        public IDataReader GetGiftExChangePlanManageItem(string BranchId, string Ids, string VipClsId,string PlanFlag)
        {
            // Rows match the given branch or the wildcard branch '*'. EndDate is compared with
            // today's date in yyyy-mm-dd form (style 23), so a plan ending today is still listed.
            string sql = @"SELECT a.ItemId, a.VipClsId, a.BeginDate, a.EndDate,a.Integral, b.Name, c.OptionName FROM 
GiftExChangePlanManage a ,GiftTicketCls b, DictTable c where a.ItemId = b.Id and b.GiftTicketType = c.OptionId and c.DictType='GiftTicketType' and (a.BranchId=@BranchId or a.BranchId='*')   and a.EndDate >=  CONVERT(VARCHAR(100),GETDATE(),23)  ";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@BranchId", BranchId ?? ""));
            // An empty string skips this filter. Ids is appended as written, so it must already be
            // a parenthesised list such as ('A','B').
            if (Ids != "")
            {
                sql += " and a.ItemId in " + Ids;
            }
            if (VipClsId != "")
            {
                // a.VipClsId holds a comma-terminated list, and an empty list applies to every
                // class. Otherwise class '02' matches '01,02,' because '02,' occurs in it.
                sql += " and (ISNULL(a.VipClsId,'')='' OR CHARINDEX(@VipClsId + ',',a.VipClsId)>0)";
                parameters.Add(new SqlParameter("@VipClsId", VipClsId ?? ""));
            }
            if(PlanFlag !="")
            {
                sql += " and a.PlanFlag=@PlanFlag";
                parameters.Add(new SqlParameter("@PlanFlag", PlanFlag ?? ""));
            }
            return Context.GetRecordReader(sql, parameters.ToArray());
        }
        /// <summary>
        ///  判断是否存在赠品兑换计划
        /// </summary>
        /// <param name="itemid"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public string CheckIntegralByItemBarcode(string itemid, string barcode)
        {
            string sql = "SELECT Integral FROM GiftExChangePlanEntry WHERE ItemId = @ItemId AND barcode = @Barcode";
            string Integral = BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ItemId", itemid ?? ""), new SqlParameter("@Barcode", barcode ?? "") }));
            // When no entry matches or the value is empty, the method returns "0", so a missing
            // entry reads as zero points.
            if (string.IsNullOrEmpty(Integral))
            {
                return "0";
            }
            return Integral;
        }

        /// <summary>
        /// 获取会员赠品累计已兑换数量
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="VipId"></param>
        /// <param name="itemid"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public IDataReader GetVipOnGiftNumberHasExchange(string branchId, string VipId, string itemid, string barcode)
        {
            // Sums the quantities of approved exchanges by this member at this branch for the item
            // and barcode. Only exchanges approved within the dates of a current effective plan
            // row with PlanFlag '0' for the member's class and branch are counted. Because the
            // WHERE clause tests d's dates, exchanges with no matching plan row drop out despite
            // the LEFT JOIN. With no qualifying rows, SUM still yields one row whose ItemQty is
            // NULL.
            string sql = @"SELECT SUM(a.ItemQty) AS ItemQty
FROM dbo.IntegralExChangeEntry a LEFT JOIN dbo.IntegralExChange b ON a.SheetId = b.Id 
  LEFT JOIN vip c ON b.VipId = c.Id
LEFT JOIN (SELECT * FROM GiftExChangePlanManage WHERE EffectFlag='1' AND PlanFlag='0' 
   AND  CONVERT(VARCHAR(10),GETDATE(),120) BETWEEN BeginDate AND EndDate 
    ) d  ON a.ItemId=d.ItemId AND a.Barcode=d.Barcode AND (d.VipClsId='' OR CHARINDEX(ISNULL(c.VipClsId,'')+',',d.VipClsId,0)>0) AND (d.BranchId = '*' OR d.BranchId=b.BranchId)  
WHERE  b.ApproveDate BETWEEN d.BeginDate AND d.EndDate AND b.ApproveFlag = '1' 
 AND b.BranchId = @BranchId" +
    " AND a.ItemId = @ItemId" +
    " AND a.Barcode = @Barcode" +
    " AND b.VipId= @VipId";
            // Each argument goes through VarToStr and Trim, so surrounding spaces in the keys do
            // not prevent a match.
            return Context.GetRecordReader(sql, new SqlParameter[]
            {
                new SqlParameter("@BranchId", BaseUtil.VarToStr(branchId).Trim()),
                new SqlParameter("@ItemId", BaseUtil.VarToStr(itemid).Trim()),
                new SqlParameter("@Barcode", BaseUtil.VarToStr(barcode).Trim()),
                new SqlParameter("@VipId", BaseUtil.VarToStr(VipId).Trim())
            });
        }
    }
}
