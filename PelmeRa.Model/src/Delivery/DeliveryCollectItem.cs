using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    /// <summary>
    /// 配送单汇总
    /// </summary>
    public class DeliveryCollectItem
    {
        /// <summary>
        /// A plain condition object with no table mapping. Dates and branch lists are strings, and
        /// the flag and check-box values use 0 and 1.
        /// </summary>
        public bool IsNewEntity { set; get; }

        /// <summary>
        /// 机构Id
        /// </summary>
        public string DCBranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string DCBranchName { get; set; }

        /// <summary>
        /// 配送目的地Id
        /// </summary>
        public string yhBranchIds { get; set; }

        /// <summary>
        /// 配送目的地Name
        /// </summary>
        public string yhBranchNames { get; set; }

        /// <summary>
        /// 单据日期（开始）
        /// </summary>
        public string OperDateFrom { get; set; }

        /// <summary>
        /// 单据日期（结束）
        /// </summary>
        public string OperDateTo { get; set; }

        /// <summary>
        /// 配送日期
        /// </summary>
        public string DeliveryDate { get; set; }

        /// <summary>
        /// 配送日期标识
        /// </summary>
        public string DeliveryDateFlag { get; set; }

        /// <summary>
        /// 商品分类Id
        /// </summary>
        public string ItemClsId { get; set; }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        public string ItemClsName { get; set; }

        /// <summary>
        /// 非日清单据配送单标识
        /// 0：不统计总部订货单未生成配送单数量
        /// 1：统计总部订货单未生成配送单数量
        /// </summary>
        public int UnfinishedSheet_Delivery_Flag { get; set; }        

        /// <summary>
        /// 选定按照订货单汇总
        /// 0：不选，1：选
        /// </summary>
        public int ckb_order { get; set; }

        /// <summary>
        /// 选定按照配送单汇总
        /// 0：不选，1：选
        /// </summary>
        public int ckb_delivery { get; set; }

        /// <summary>
        /// 配送单号
        /// </summary>
        public string SheetIds { get; set; }
    }

    /// <summary>
    /// 配送单汇总
    /// </summary>
    public class DeliverySummary
    {
        /// <summary>
        /// Condition holds the query used. BranchData and ItemData are typed object, so consumers
        /// must know the shape of the results placed there.
        /// </summary>
        public DeliveryCollectItem Condition { set; get; }
        public object BranchData { set; get; }
        public object ItemData { set; get; }
        /// <summary>
        /// 配送单号
        /// </summary>
        public string SheetIds { get; set; }        
    }

    /// <summary>
    /// Delivery days per branch scope. BranchFlag chooses the scope and DayFlag the cycle ('0'
    /// daily, '1' monthly, '2' weekly). WeekDays and MonthDays hold the days for the weekly and
    /// monthly cycles.
    /// </summary>
    [Table("DeliveryDate")]
    [Desc("配送日")]
    public class DeliveryDate : Entity
    {
        [PK]
        [Desc("编码")]
        public int Id { get; set; }
        /// <summary>
        /// 机构范围标识0：总部 1：全部选择 2：配送中心3：门店4：指定机构5：机构范围
        /// </summary>
        [Desc("机构范围状态")]
        public string BranchFlag { get; set; }

        /// <summary>
        /// 机构
        /// </summary>
        [Desc("机构")]
        public string BranchId { get; set; }
        /// <summary>
        /// BranchName, BranchIds and DeliveryDay are Calc with no Derive, so nothing in this
        /// mapping supplies them.
        /// </summary>
        [Desc("机构名称")]
        [Calc]
        public string BranchName { get; set; }
        /// <summary>
        /// 0：(日) 1：(月) 2：(周)
        /// </summary>
        [Desc("配送周期标识")]
        public string DayFlag { get; set; }
        /// <summary>
        /// 每周
        /// </summary>
        [Desc("每周")]
        public string WeekDays { get; set; }
        /// <summary>
        /// 每月
        /// </summary>
        [Desc("每月")]
        public string MonthDays { get; set; }
        /// <summary>
        /// 截至时间标识
        /// </summary>
        [Desc("截至时间标识")]
        public string EndTimeFlag { get; set; }
        /// <summary>
        /// 截至时间
        /// </summary>
        [Desc("截至时间")]
        public string EndTime { get; set; }
        [Desc("机构范围")]
        [Calc]
        public string BranchIds { get; set; }
        [Desc("配送日")]
        [Calc]
        public string DeliveryDay { get; set; }
    }
}
