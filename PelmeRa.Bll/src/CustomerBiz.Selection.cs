/*
 * Customer-selection filters are copied into a stored-procedure parameter object, run through the
 * session, and the returned table is mapped to Customer objects. A given pager supplies the page
 * and receives the total record count.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户选择 (Bi_Pr_Select_Customer), paged by the pager when one is given.
    /// </summary>
    public partial class CustomerBiz
    {
        public virtual List<Customer> ListCustomerByProc(IPagerInfo info, SelectCustomerParams ps)
        {
            CustomerProc proc = new CustomerProc();
            proc.SheetType = ps.SheetType;
            proc.OperId = ps.OperId;
            proc.OperBranchId = ps.OperBranchId;
            proc.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            proc.CustomerId = ps.CustomerId;
            proc.OptionId = ps.OptionId;
            proc.CustomerRegionId = ps.CustomerRegionId;
            proc.Name = ps.Name;
            proc.MnemonicCode = ps.MnemonicCode;
            proc.Mobile = ps.Mobile;
            proc.Param = ps.Param;
            return ListByProc(info, proc);
        }

        private List<Customer> ListByProc(IPagerInfo info, CustomerProc proc)
        {
            // Pager index is zero-based while the procedure page is one-based, so active index 2
            // becomes page 3. With no pager, page and size are both 0.
            proc.CurrentPage = info != null ? info.GetActiveIndex() + 1 : 0;
            proc.PageSize = info != null ? info.GetPageSize() : 0;
            DataTable dt = Session.GetProcDataTable(proc);
            if (info != null)
            {
                // TotalSize is read after the procedure has run and is reported back to the pager.
                info.SetRecordCount(proc.TotalSize);
            }
            return Session.ListFromTable<Customer>(dt);
        }
    }
}
