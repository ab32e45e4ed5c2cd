using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Dict;

namespace PelmeRa.Bll.BaseInfo
{
    public partial class DictionaryBiz
    {
        /// <summary>
        /// 某类型的字典选项(Id, Name)
        /// </summary>
        public virtual DataTable GetDictionary(string dictType)
        {
            return DbUtil.ConvertTable(Get<DictTableDao>().GetDict(dictType, "1=1"));
        }
    }
}
