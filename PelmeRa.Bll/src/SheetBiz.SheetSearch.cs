/*
 * Finds sheets whose number contains key and that the operator may see, converting the DAO's rows
 * to a DataTable.
 */
using System.Data;
using PelmeRa.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class SheetBiz
    {
        /// <summary>
        /// 超级搜索: 单号含key且操作员有权看的单据(SheetId, SheetName, SheetURL)
        /// </summary>
        public virtual DataTable GetSearchSheets(string key, string operId)
        {
            return DbUtil.ConvertTable(Get<SheetDao>().GetSearchSheets(key, operId));
        }
    }
}
