/*
 * Reads and rewrites a promotion sheet's parts through PromotionMDao. Most readers pass a sheet id
 * to the DAO and turn the result into a DataTable with DbUtil.ConvertTable. The paged list is the
 * exception: Session.ListFrom maps its rows into PromotionM objects. AddEntry replaces a sheet's
 * entries and days by deleting before inserting. Copy uses two of the readers to capture the
 * source's days and excluded items, then re-keys and inserts the loaded header, and finally writes
 * those captured rows under the new id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class PromotionMBiz
    {
        /// <summary>促销单明细(可按门店、所属门店过滤，空串为不过滤)</summary>
        public virtual DataTable GetEntryinfoBySheetId(string sheetId, string findBranchId = "", string affiliateBranchId = "")
        {
            // The two branch arguments go to the DAO unchanged, so any filtering is done by the
            // DAO and not by this layer.
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetEntryinfoBySheetId(sheetId, findBranchId, affiliateBranchId));
        }

        /// <summary>促销单的例外(不参与)商品</summary>
        public virtual DataTable GetPromotionOutsideItemBySheetId(string sheetId)
        {
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetPromotionOutsideItemBySheetId(sheetId));
        }

        /// <summary>促销单的规则明细</summary>
        public virtual DataTable GetPromotionRulesEntryBySheetId(string sheetId)
        {
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetPromotionRulesEntryBySheetId(sheetId));
        }

        /// <summary>促销单指定的有效日(Day)</summary>
        public virtual DataTable GetPromotionDaysById(string sheetId)
        {
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetPromotionDaysById(sheetId));
        }

        /// <summary>促销单抬头信息</summary>
        public virtual DataTable GetPromotionInfoById(string sheetId)
        {
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetPromotionInfoById(sheetId));
        }

        /// <summary>促销单列表(分页，限操作员)</summary>
        public virtual List<PromotionM> GetPromotionInfo(IPagerInfo pagerInfo, string sqlFilter, string userId)
        {
            // This is the only reader that returns entities rather than a DataTable. The raw
            // sqlFilter text, the paging and the operator restriction are all handled by the DAO.
            return Session.ListFrom<PromotionM>(Get<PromotionMDao>().GetPromotionInfo(pagerInfo, sqlFilter, userId));
        }

        /// <summary>商品在门店当前所在的促销</summary>
        public virtual DataTable GetPromotionInfoByItemId(string itemId, string branchId)
        {
            return DbUtil.ConvertTable(Get<PromotionMDao>().GetPromotionInfoByItemId(itemId, branchId));
        }

        /// <summary>删除促销单的例外商品</summary>
        public virtual int DeleteOutSideItems(string sheetId)
        {
            return Get<PromotionMDao>().DeleteOutSideItems(sheetId);
        }

        /// <summary>加一个例外商品</summary>
        public virtual int InsertPromotionOutsideItems(string sheetId, string itemId, string barcode, int sequence)
        {
            // The caller supplies the sequence. Copy numbers the excluded items from 0 upward in
            // row order.
            return Get<PromotionMDao>().InsertPromotionOutsideItems(sheetId, itemId, barcode, sequence);
        }

        /// <summary>
        /// 重写促销单的明细与有效日：先删旧的再按给定的插入
        /// </summary>
        [Transaction]
        public virtual void AddEntry(List<PromotionEntry> details, List<PromotionDay> days, string sheetId)
        {
            PromotionMDao dao = Get<PromotionMDao>();
            // Entries and days are both deleted before anything is inserted, so the call is a full
            // replacement. Anything left out of the lists is gone afterwards, and empty lists
            // leave the sheet with no entries or days.
            dao.DeleteEntry(sheetId);
            dao.DeleteDays(sheetId);
            foreach (PromotionEntry e in details)
            {
                dao.InsertEntry(sheetId, e);
            }
            foreach (PromotionDay d in days)
            {
                // Only the Day value of each PromotionDay is stored.
                dao.InsertDay(sheetId, d.Day);
            }
        }

        /// <summary>
        /// 复制促销单：新单号(同单据类型)、未审核，明细、赠品、规则、会员类别、有效日与例外商品一并复制
        /// </summary>
        [Transaction]
        public virtual PromotionM Copy(string sheetId, string organNo, string operId, string operBranchId)
        {
            // The loaded source object is reused as the copy: its fields are overwritten below and
            // it is inserted under a new id, while the days and excluded items are read under the
            // original sheetId.
            PromotionM pm = Session.Load<PromotionM>(sheetId);
            DataTable dtDays = GetPromotionDaysById(sheetId);
            DataTable dtOutside = GetPromotionOutsideItemBySheetId(sheetId);

            // The new number is drawn for the source's own Type and the given organNo, so the copy
            // keeps the sheet type. CopyOldId links it back to the source.
            pm.Id = MiscBiz.Proxy.GetSheetNo(pm.Type, organNo);
            pm.CopyOldId = sheetId;
            pm.IsNewEntity = true;
            pm.OperId = operId;
            pm.OperBranchId = operBranchId;
            pm.OperDate = DateTime.Now;
            // The copy starts unapproved and not in effect. ApproveDate is set to 1900-01-01
            // rather than null, and the approver and StageId are cleared.
            pm.ApproveFlag = false;
            pm.ApproveOper = null;
            pm.ApproveDate = new DateTime(1900, 1, 1);
            pm.EffectFlag = false;
            pm.StageId = null;
            Session.Insert(pm);

            PromotionMDao dao = Get<PromotionMDao>();
            foreach (DataRow dr in dtDays.Rows)
            {
                dao.InsertDay(pm.Id, BaseUtil.VarToStr(dr["Day"]));
            }
            // Excluded items are renumbered from zero in row order instead of keeping their source
            // sequence; three rows become sequences 0, 1 and 2.
            int seq = 0;
            foreach (DataRow dr in dtOutside.Rows)
            {
                dao.InsertPromotionOutsideItems(pm.Id, BaseUtil.VarToStr(dr["Id"]), BaseUtil.VarToStr(dr["Barcode"]), seq++);
            }
            return pm;
        }
    }
}
