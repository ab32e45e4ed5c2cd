using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    public partial class DictionaryBiz
    {
        /// <summary>促销方式编码对应的促销名称</summary>
        public virtual string GetPromotionName(string promotionFun)
        {
            return Get<DictionaryDao>().GetPromotionName(promotionFun);
        }
    }
}
