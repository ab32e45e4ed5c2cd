/*
 * Lists the gift tickets of one precision-marketing sheet, reading them through
 * PrecisionMarketingGiftDao and converting the reader into a DataTable with DbUtil.ConvertTable.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// 精准营销礼品 业务逻辑
    /// </summary>
    public partial class PrecisionMarketingGiftBiz : EntityBiz<PrecisionMarketingGiftBiz, PrecisionMarketingGift>
    {
        /// <summary>营销单的礼券</summary>
        public virtual DataTable GetGiftTickets(string sheetId)
        {
            return DbUtil.ConvertTable(Get<PrecisionMarketingGiftDao>().GetGiftTickets(sheetId));
        }
    }
}
