/*
 * Lists suppliers for selection. It copies the filter parameters into a SupplierProc, runs it for
 * a DataTable and maps the rows to Supplier entities.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 供应商选择 (Bi_Pr_Select_Supplier), paged by the pager when one is given.
    /// </summary>
    public partial class SupplierBiz
    {
        public virtual List<Supplier> ListSupplierByProc(IPagerInfo info, SelectSupplierParams ps)
        {
            SupplierProc proc = new SupplierProc();
            proc.SheetType = ps.SheetType;
            proc.OperId = ps.OperId;
            proc.OperBranchId = ps.OperBranchId;
            proc.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            proc.SupplierId = ps.SupplierId;
            proc.Name = ps.Name;
            proc.SupplierRegionId = ps.SupplierRegionId;
            proc.MnemonicCode = ps.MnemonicCode;
            proc.Param = ps.Param;
            proc.OptionId = ps.OptionId;
            // The pager's active index is zero-based while the procedure's page is one-based, so
            // index 0 becomes page 1. Without a pager, both page and size are sent as 0.
            proc.CurrentPage = info != null ? info.GetActiveIndex() + 1 : 0;
            proc.PageSize = info != null ? info.GetPageSize() : 0;
            DataTable dt = Session.GetProcDataTable(proc);
            if (info != null)
            {
                // TotalSize is read after the procedure runs and handed back to the pager as its
                // record count.
                info.SetRecordCount(proc.TotalSize);
            }
            return Session.ListFromTable<Supplier>(dt);
        }
    }
}
