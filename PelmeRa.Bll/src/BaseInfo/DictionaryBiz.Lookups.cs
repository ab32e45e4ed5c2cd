/*
 * Passes dictionary lookups through to the DAOs: a type's options come from DictTableDao with an
 * always-true filter, and promotion names come from DictionaryDao.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Dict;
using PelmeRa.Dal.BaseInfo;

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

        /// <summary>促销方式编码对应的促销名称</summary>
        public virtual string GetPromotionName(string promotionFun)
        {
            return Get<DictionaryDao>().GetPromotionName(promotionFun);
        }
    }
}
