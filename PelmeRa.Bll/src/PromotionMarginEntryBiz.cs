/*
 * Business layer for margin-limit promotion entries. Besides the inherited entity operations, it
 * lists one sheet's entries by matching the SheetId column through Session.ListBy.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll
{
    /// <summary>毛利限制促销表的业务逻辑类。</summary>
    public class PromotionMarginEntryBiz : EntityBiz<PromotionMarginEntryBiz, PromotionMarginEntry>
    {
        /// <summary>根据sheet获取毛利限制促销表记录</summary>
        public virtual List<PromotionMarginEntry> ListBySheetId(string sheetId)
        {
            return Session.ListBy<PromotionMarginEntry>("SheetId", sheetId);
        }
    }
}
