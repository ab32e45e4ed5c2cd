/*
 * Returns every payment method as one list through the session's ListAll, with no filter and no
 * paging.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Bll.Retail
{
    public partial class PaymentBiz : EntityBiz<PaymentBiz, Payment>
    {
        /// <summary>
        /// 全部付款方式
        /// </summary>
        public virtual List<Payment> getAllPayment()
        {
            return Session.ListAll<Payment>();
        }
    }
}
