/*
 * Pairs an enquiry header with its detail lines and adds the payment list and the online order
 * entity, like InsertCustSettleRequest.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class SaveAndApproveEnquiryReqRequest
    {
        public EnquiryRequest EnquiryRequest { get; set; }
        public List<SheetDetail> ItemAndItemQty { get; set; }

        public List<RetailPayEntity> ListPay { get; set; }


        /// <summary>
        /// 线上订单实体
        /// </summary>
        public ZFBRetailEntryEntity EvtatixInfo { get; set; }
    }
}
