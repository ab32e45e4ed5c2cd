/*
 * Returns the print items as a DataTable: InvoicePrintItemDao.SelectPrintItem supplies a reader
 * and DbUtil.ConvertTableFromReader copies it, with no other logic.
 */
namespace PelmeRa.Bll.SysManagement{
    using System.Data;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Dal.SysManagement;
    using PelmeRa.Dal;
    using LanteTec.Bll;
    using ZalvoRa.Core;
    /// <summary>
    /// 小票打印业务逻辑
    /// </summary>
    public class InvoicePrintItemBiz : EntityBiz<InvoicePrintItemBiz, PrintTemplateItem> {
        /// <summary>
        /// 得到所有打印出来的项目
        /// </summary>
        /// <returns></returns>
        public virtual System.Data.DataTable GetPrintItem() {
            return DbUtil.ConvertTableFromReader(Get<InvoicePrintItemDao>().SelectPrintItem());
        }
    }
}
