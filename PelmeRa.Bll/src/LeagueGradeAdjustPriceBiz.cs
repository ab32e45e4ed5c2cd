/*
 * Approves or rejects a league grade price adjustment sheet inside one transaction. On approval,
 * the framework approval and the stage update run first. In both cases the sheet then gets its
 * approval flag, operator and time, and is saved. A rejected sheet stops there. An approved sheet
 * pushes each detail line into the grade's item prices through LeagueGradeItemPriceBiz, updating
 * the row for that grade and item when one exists and inserting one otherwise.
 */
using System;
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class LeagueGradeAdjustPriceBiz : EntityBiz<LeagueGradeAdjustPriceBiz, LeagueGradeAdjustPrice>
    {
        /// <summary>
        /// 审核
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            //审核主单
            if (isApprove)
            {
                Session.Approve<LeagueGradeAdjustPrice>(sheetNo, userNo);
                BizShare.SetMaxStage(this, sheetNo);
            }
            LeagueGradeAdjustPrice sheet = Session.Load<LeagueGradeAdjustPrice>(sheetNo);
            sheet.ApproveFlag = isApprove;
            sheet.ApproveOper = userNo;
            sheet.ApproveDate = DateTime.Now;
            Session.Update(sheet);
            // A rejection records who rejected and when, but leaves the grade's item prices
            // untouched.
            if (!isApprove)
            {
                return;
            }

            //同一个商品在同一张单里只会有一条信息
            foreach (LeagueGradeAdjustPriceEntry entry in sheet.Details)
            {
                EntityParams param = new EntityParams();
                param.SqlFilter = " 1=1 and a.LeagueGradeId =" + SqlUtil.GetSQLValue(sheet.LeagueGradeId) + " and a.ItemId =" + SqlUtil.GetSQLValue(entry.ItemId);
                IList<LeagueGradeItemPrice> list = Session.ListByParams<LeagueGradeItemPrice>(param);

                LeagueGradeItemPrice sheetPrice = new LeagueGradeItemPrice();
                sheetPrice.ItemId = entry.ItemId;
                sheetPrice.LeagueGradeId = sheet.LeagueGradeId;
                sheetPrice.PriceFlag = entry.PriceFlag;
                sheetPrice.Discount = entry.Discount;
                sheetPrice.PreferentialPrice = entry.PreferentialPrice;
                // The lookup only picks update or insert; the values of the existing row are never
                // read, and the new row is built entirely from the detail line.
                if (list.Count > 0)
                {
                    LeagueGradeItemPriceBiz.Proxy.UpdatePrice(sheetPrice);
                }
                else
                {
                    LeagueGradeItemPriceBiz.Proxy.InsertPrice(sheetPrice);
                }
            }
        }
    }
}
