using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// Every input is a string, the dates and the day count included, so a count of 7 goes as "7".
    /// Each ...Str field carries a whole list of ids in one string. A list left unset stays null,
    /// which is a different value from an empty string.
    /// </summary>
    [Proc("Bi_Pr_Get_AutoPurchaseData")]
    public class PAutoPurchase : StoredProc
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string SheetType;
        /// <summary>
        /// 生成类型
        /// </summary>
        public string MakeType;
        /// <summary>
        /// 低进价优先开关
        /// </summary>
        public string LowPricePriority;
        /// <summary>
        /// 销售数据开始时间
        /// </summary>
        public string SaleNumBeginDate;
        /// <summary>
        /// 销售数据结束时间
        /// </summary>
        public string SaleNumEndDate;
        /// <summary>
        /// 销售数据日期类型
        /// </summary>
        public string SaleDateType;
        /// <summary>
        /// 最近天数
        /// </summary>
        public string LatelyDaysNum;
        /// <summary>
        /// 销售历史类型
        /// </summary>
        public string HistorySaleType;
        /// <summary>
        /// 销售历史开始时间
        /// </summary>
        public string HistorySaleNumBeginDate;
        /// <summary>
        /// 销售历史结束时间
        /// </summary>
        public string HistorySaleNumEndDate;
        /// <summary>
        /// 门店串
        /// </summary>
        public string BranchIdStr;
        /// <summary>
        /// 供应商串
        /// </summary>
        public string SupplierIdStr;
        /// <summary>
        /// 商品串
        /// </summary>
        public string ItemIdStr;
        /// <summary>
        /// 分类串
        /// </summary>
        public string ItemClsStr;
     
    }
}
