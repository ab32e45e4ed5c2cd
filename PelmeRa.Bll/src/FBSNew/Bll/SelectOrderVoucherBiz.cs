/*
 * Runs the SelectVoucherProc stored procedure to list vouchers that can be chosen for a sheet, and
 * maps the result rows to SelectOrderVoucher objects. Two entry points fill the procedure from
 * loose arguments or from a parameter object. Both follow the same paging steps: set the page
 * before running, then copy TotalSize back to the pager after.
 */
using System.Collections.Generic;
using System.Data;

using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Bll;
using PelmeRa.Model;

namespace FBSNew.Bll
{
	public class SelectOrderVoucherBiz : DataBiz<SelectOrderVoucherBiz>
	{
		/// <summary>
		/// With a pager, its 0-based active index becomes a 1-based page, e.g. index 2 gives
		/// CurrentPage 3. Without a pager, page and size are both 0.
		/// </summary>
		public virtual List<SelectOrderVoucher> ListByProc(IPagerInfo info, string SheetType, string OperId, string OperBranchId, string OperSuperGrantFlag,
			string BranchId, string DestBranchId, string SupplierId, string CustomerId,  string VoucherId, string OptionId,  string ValidityDate = "", string Memo = "")
		{
			SelectVoucherProc proc = new SelectVoucherProc();
			proc.SheetType = SheetType;
			proc.OperId = OperId;
			proc.OperBranchId = OperBranchId;
			proc.OperSuperGrantFlag = OperSuperGrantFlag;
			proc.BranchId = BranchId;
			proc.DestBranchId = DestBranchId;
			proc.SupplierId = SupplierId;
			proc.CustomerId = CustomerId;
			proc.VoucherId = VoucherId;
			proc.OptionId = OptionId;
			proc.ValidityDate = ValidityDate;
			proc.Memo = Memo;
			if (info != null)
			{
				proc.CurrentPage = info.GetActiveIndex() + 1;
				proc.PageSize = info.GetPageSize();
			}
			else
			{
				proc.CurrentPage = 0;
				proc.PageSize = 0;
			}

			DataTable dt = Session.GetProcDataTable(proc);
			if (info != null)
			{
				// TotalSize is read only after GetProcDataTable has run the procedure, so the
				// pager gets the full match count rather than the page's row count.
				info.SetRecordCount(proc.TotalSize);
			}
			return Session.ListFromTable<SelectOrderVoucher>(dt);
		}


		/// <summary>
		/// Unlike ListByProc, this also sends the operation date range and Param, and leaves Memo
		/// unset.
		/// </summary>
		public virtual List<SelectOrderVoucher> ListByProc2(IPagerInfo info, SelectOrderVoucherParams ps)
		{
			SelectVoucherProc proc = new SelectVoucherProc();
			proc.OperDateFrom = ps.OperDateFrom;
			proc.OperDateTo = ps.OperDateTo;
			proc.SheetType = ps.SheetType;
			proc.OperId = ps.OperId;
			proc.OperBranchId = ps.OperBranchId;
			proc.OperSuperGrantFlag = ps.OperSuperGrantFlag;
			proc.BranchId = ps.BranchId;
			proc.DestBranchId = ps.DestBranchId;
			proc.SupplierId = ps.SupplierId;
			proc.CustomerId = ps.CustomerId;
			proc.VoucherId = ps.VoucherId;
			proc.Param = ps.Param;
			proc.OptionId = ps.OptionId;
			proc.ValidityDate = ps.ValidityDate;
			if (info != null)
			{
				proc.CurrentPage = info.GetActiveIndex() + 1;
				proc.PageSize = info.GetPageSize();
			}
			else
			{
				proc.CurrentPage = 0;
				proc.PageSize = 0;
			}

			DataTable dt = Session.GetProcDataTable(proc);
			if (info != null)
			{
				info.SetRecordCount(proc.TotalSize);
			}
			return Session.ListFromTable<SelectOrderVoucher>(dt);
		}
	}
}
