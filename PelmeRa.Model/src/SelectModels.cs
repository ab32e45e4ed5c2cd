/*
 * Holds three parameter classes for picking branches, order sheets and vouchers. Each carries the
 * operator context, a few filter strings and paging counters that include TotalSize. They have no
 * logic, and most values are strings; the one DateTime member is a value type that reads
 * DateTime.MinValue when not set.
 */
using System;

namespace PelmeRa.Model
{
    #region - 选择门市参数 - SelectBranchParams
    /// <summary>
    /// Filters a branch selection by sheet type and counterparty, with Name and Param forming a
    /// code-and-value pair for a free search condition. All filters are strings, so null and empty
    /// are distinct values and their meaning is left to the code that reads them.
    /// </summary>
    public class SelectBranchParams
    {
        //单据类型
        public string SheetType { set; get; }
        //单据表头表尾
        public string ListDetailFlag { set; get; }
        //操作员
        public string OperId { set; get; }
        //操作门店
        public string OperBranchId { set; get; }
        //操作员超级权限
        public string OperSuperGrantFlag { set; get; }
        //供应商
        public string SupplierId { set; get; }
        //客户
        public string CustomerId { set; get; }
        //门市
        public string BranchId { set; get; }
        //驳入门店
        public string DestBranchId { set; get; }
        //送货仓库
        public string DCBranchId { set; get; }
        //查询是否按操作员
        public string OptionId { set; get; }
        //门店属性
        public string PropertyId { set; get; }
        //门店区域
        public string BranchRegion { set; get; }
        //查询条件编码
        public string Name { set; get; }
        //查询条件
        public string Param { set; get; }
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
        //总记录数
        public int TotalSize { set; get; }
    }
    #endregion

    #region - 选择单据 - SelectOrderSheetList
    /// <summary>
    /// Identifies a sheet by type and SheetID, spelled with a capital D here where the other
    /// classes use SheetId. ApproveDate is a DateTime that defaults to DateTime.MinValue, while the
    /// other dates in these classes are strings.
    /// </summary>
    public class SelectOrderSheetList
    {
        //单据类型
        public string SheetType { set; get; }
        //单据编码
        public string SheetID { set; get; }
        //录单人
        public string SheetOperId { set; get; }
        //操作员
        public string OperId { set; get; }
        //审核人
        public string ApproveOper { set; get; }
        //审核日期
        public DateTime ApproveDate { set; get; }
        //操作门店
        public string OperBranchId { set; get; }
        //操作员超级权限
        public string OperSuperGrantFlag { set; get; }
        //门市
        public string BranchId { set; get; }
        //驳入门店
        public string DestBranchId { set; get; }
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
        //总记录数
        public int TotalSize { set; get; }
    }
    #endregion

    #region - 选择凭证 - SelectOrderVoucherParams
    /// <summary>
    /// Bounds the business date with OperDateFrom and OperDateTo instead of BeginDate and EndDate,
    /// and carries ValidityDate. All three are strings with no parsing on this type.
    /// </summary>
    public class SelectOrderVoucherParams
    {
        //业务日期 From
        public string OperDateFrom { set; get; }
        //业务日期 To
        public string OperDateTo { set; get; }
        //单据类型
        public string SheetType { set; get; }
        //操作员
        public string OperId { set; get; }
        //操作门店
        public string OperBranchId { set; get; }
        //操作员超级权限
        public string OperSuperGrantFlag { set; get; }
        //供应商
        public string SupplierId { set; get; }
        //客户
        public string CustomerId { set; get; }
        //门市
        public string BranchId { set; get; }
        //驳入门市
        public string DestBranchId { set; get; }
        //凭证类型
        public string OptionId { set; get; }
        //凭证编码
        public string VoucherId { set; get; }
        //查询条件编码
        public string Param { set; get; }
        //备注
        public string Memo { set; get; }
        //凭证有效截至日期
        public string ValidityDate { set; get; }
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
        //总记录数
        public int TotalSize { set; get; }
    }
    #endregion
}
