/*
 * Returns the dictionary options of one type as a DataTable, handing an extra condition to the
 * data layer and converting its result.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Dict;

namespace PelmeRa.Bll.DictTable
{
    /// <summary>
    /// 字典表 业务逻辑
    /// </summary>
    public partial class DictTableBiz : EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>
    {
        /// <summary>
        /// 某类型的字典选项(Id, Name), where 为附加条件
        /// </summary>
        public virtual DataTable GetDict(string dictType, string where = "1=1")
        {
            // A null or empty where becomes "1=1", an always-true condition, so no extra filter is
            // added.
            return DbUtil.ConvertTable(Get<DictTableDao>().GetDict(dictType, string.IsNullOrEmpty(where) ? "1=1" : where));
        }
    }
}
