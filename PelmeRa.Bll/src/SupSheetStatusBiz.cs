/*
 * Reads supplier sheet status through SupSheetStatusDao: lists of sheets for a supplier or an
 * allied supplier, settled-state checks for one sheet, and a supplier's prepaid amount, each
 * returned as a DataTable or a boolean.
 */
using System;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class SupSheetStatusBiz : EntityBiz<SupSheetStatusBiz, SupSheetStatus>
    {
        /// <summary>
        /// branchId and payDate default to null and are passed to the DAO unchanged.
        /// </summary>
        public virtual DataTable ListBySupplierId(string supplierId, string operId, string branchId=null, string payDate=null)
        {
            return DbUtil.ConvertTable(Get<SupSheetStatusDao>().ListBySupplierId(supplierId, operId,branchId,payDate));
        }

        /// <summary>
        /// 单据是否已经结算
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual bool IsExistsSettled(string Id)
        {
            return Get<SupSheetStatusDao>().IsExistsSettled(Id);
        }

        /// <summary>
        /// Settled-state check on the sales side, answered by a separate DAO query.
        /// </summary>
        public virtual bool IsExistsSettledSale(string Id)
        {
            return Get<SupSheetStatusDao>().IsExistsSettledSale(Id);
        }

        public virtual DataTable ListByAlliedSup(string supplierId, string operId, string branchId = null, string payDate = null)
        {
            return DbUtil.ConvertTable(Get<SupSheetStatusDao>().ListByAlliedSup(supplierId, operId, branchId, payDate));
        }

        
        public virtual DataTable GetSupplierPrePaidAmt(String supplierId)
        {
            return DbUtil.ConvertTable(Get<SupSheetStatusDao>().GetSupplierPrePaidAmt(supplierId));
        }
    }
}
