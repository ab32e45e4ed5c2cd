/*
 * Lists gift-ticket entries whose SendTicketToWXFlag is still '0', together with the member's open
 * id and the ticket class memo.
 */
using System.Data;

namespace PelmeRa.Dal.Promotion
{
    public partial class GiftTicketActivityMDao
    {
        /// <summary>
        /// 尚未上传到微商城的发券明细（SendTicketToWXFlag='0'），带会员的开发者ID（Vip.Other3）与礼券类别备注
        /// </summary>
        public virtual IDataReader GetSendToWxEntryList()
        {
            // The inner join drops entries whose activity sheet is missing. The left joins leave
            // OpenId or Describe null when the member or ticket class is not found. Rows come
            // grouped by sheet, in entry order.
            string sql = @"select a.FlowId,a.SheetId,a.GiftTicketId,a.GiftBeginDate,a.GiftEndDate,a.VipId,v.Other3 as OpenId,c.Memo as Describe
                from GiftTicketActivityEntry a
                inner join GiftTicketActivity m on m.Id = a.SheetId
                left join Vip v on v.Id = a.VipId
                left join GiftTicketCls c on c.Id = m.GiftTicketClsId
                where a.SendTicketToWXFlag = '0'
                order by a.SheetId,a.FlowId";
            return Context.GetRecordReader(sql);
        }
    }
}
