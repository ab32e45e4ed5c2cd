/*
 * Collects the voucher ids linked to a delivery sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PelmeRa.Model;
using LanteTec.Bll;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 配送通知单所涉及的零售单/配退退货单（多个）Biz类
    /// </summary>	
    public class DeliveryVoucherBiz : EntityBiz<DeliveryVoucherBiz, DeliveryVoucher>
    {
        public virtual String GetVoucherIdsBySheetId(String sheetId)
        {
            List<DeliveryVoucher> dvList = Session.ListBy<DeliveryVoucher>("SheetId", sheetId); 
            // Joins the VoucherId of each DeliveryVoucher with the given SheetId using commas, so
            // vouchers R1 and R2 give "R1,R2" and no vouchers give an empty string.
            return String.Join(",", dvList.Select(t => t.VoucherId));
        }
    }
}
