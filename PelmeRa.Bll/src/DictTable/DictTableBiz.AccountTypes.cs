/*
 * Returns the account type dictionary from DictTableDao as a DataTable.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Dict;

namespace PelmeRa.Bll.DictTable
{
    public partial class DictTableBiz : EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>
    {
        /// <summary>
        /// 款项类型字典：0 应收，1 应付
        /// </summary>
        public virtual DataTable GetAccountTypeDict()
        {
            return DbUtil.ConvertTable(Get<DictTableDao>().GetAccountTypeDict());
        }
    }
}
