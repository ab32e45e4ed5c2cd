/*
 * Collects gift-ticket activities whose tickets still have to be sent to the online shop, then
 * marks tickets as sent. Reading groups the Dao's entry rows by sheet and loads each activity.
 * Marking builds one update from the ticket FlowIds.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelmeRa.Dal.Promotion;
using PelmeRa.Model.Promotion;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 发券活动 业务逻辑
    /// </summary>
    public partial class GiftTicketActivityMBiz : EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>
    {
        /// <summary>
        /// 待上传到微商城的发券活动，Detail为其尚未上传的券（含会员OpenId）
        /// </summary>
        public virtual List<GiftTicketActivityM> GetSendToWxList()
        {
            DataTable table = DbUtil.ConvertTable(Get<GiftTicketActivityMDao>().GetSendToWxEntryList());
            List<GiftTicketActivityM> list = new List<GiftTicketActivityM>();
            // Rows are grouped by SheetId, so rows for A, A and B give two activities, and A has
            // two detail lines.
            foreach (IGrouping<string, DataRow> rows in table.Rows.Cast<DataRow>().GroupBy(r => BaseUtil.VarToStr(r["SheetId"])))
            {
                GiftTicketActivityM activity = Load(rows.Key);
                // An activity that can no longer be loaded is skipped along with its rows.
                if (activity == null)
                {
                    continue;
                }
                // Detail is replaced by the pending rows only, not the activity's full line set.
                activity.Detail = rows.Select(r => new GiftTicketActivityEntryM
                {
                    FlowId = BaseUtil.VarToInt(r["FlowId"]),
                    SheetId = rows.Key,
                    GiftTicketId = BaseUtil.VarToStr(r["GiftTicketId"]),
                    GiftBeginDate = BaseUtil.VarToDate(r["GiftBeginDate"]),
                    GiftEndDate = BaseUtil.VarToDate(r["GiftEndDate"]),
                    VipId = BaseUtil.VarToStr(r["VipId"]),
                    OpenId = BaseUtil.VarToStr(r["OpenId"]),
                    Describe = BaseUtil.VarToStr(r["Describe"])
                }).ToList();
                list.Add(activity);
            }
            return list;
        }

        /// <summary>
        /// 标记这些券已上传到微商城
        /// </summary>
        public virtual bool UpdateSendWxStatus(List<GiftTicketActivityEntryM> detail)
        {
            // Null or empty input returns false without touching the database.
            if (detail == null || detail.Count < 1)
            {
                return false;
            }
            // FlowId is an int key, so the list is written into the statement as numbers.
            string sql = "update GiftTicketActivityEntry set SendTicketToWXFlag='1' where FlowId in ("
                + string.Join(",", detail.Select(d => d.FlowId)) + ")";
            return Get<GiftTicketActivityMDao>().updateSendWxInfo(sql);
        }
    }
}
