/*
 * Checks through SheetDao whether a referenced voucher in a given table is already used by another
 * sheet, or is already red-reversed. isRedSheet is passed only to the use check.
 */
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 单据通用 业务逻辑 (引用单据的状态检查)
    /// </summary>
    public partial class SheetBiz : DataBiz<SheetBiz>
    {
        /// <summary>
        /// 引用单据是否已被其他单据引用
        /// </summary>
        public virtual bool Check_VoucherSheetUseFlag(string tableName, string voucherId, bool isRedSheet)
        {
            return Get<SheetDao>().Check_VoucherSheetUseFlag(tableName, voucherId, isRedSheet);
        }

        /// <summary>
        /// 引用单据是否已红冲
        /// </summary>
        public virtual bool Check_VoucherRedStateFlag(string tableName, string voucherId)
        {
            return Get<SheetDao>().Check_VoucherRedStateFlag(tableName, voucherId);
        }
    }
}
