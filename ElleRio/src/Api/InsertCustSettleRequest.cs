/*
 * Settlement request that bundles a sales ticket, its list of payments, and the online order
 * entity.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertCustSettleRequest
    {
        public SalesTicket SalesTicket { get; set; }
        public List<RetailPayEntity> ListPay { get; set; }

        /// <summary>
        /// 线上订单实体
        /// </summary>
        public ZFBRetailEntryEntity EvtatixInfo { get; set; }
    }
}
