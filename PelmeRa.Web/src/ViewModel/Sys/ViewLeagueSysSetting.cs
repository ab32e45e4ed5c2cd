using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Web.ViewModel.Sys
{
    /// <summary>
    /// Pricing and credit rules for league stores. League_Price_Type and LeagueSheetPriceType are
    /// strings, so LeagueSheetPriceType is compared against "0" or "1". The credit switch is an int
    /// 0/1.
    /// </summary>
    public class ViewLeagueSysSetting
    {
        /// <summary>
        /// 价格联动：结算店统一由内勤定价（包括零售、采购、配送价）用此判断
        /// </summary>
        public string League_Price_Type { get; set; }
        /// <summary>
        /// 联盟直营店价格单产生方式。0：价格联动.1：按单据产生价格单
        /// </summary>
        public string LeagueSheetPriceType { get; set; }
        /// <summary>
        /// 联盟店信用管理:0：不启用，1：启用
        /// </summary>
        public int ssLeague_Branch_CreditLine_Manage { get; set; }
        /// <summary>
        /// 美食广场查看供应商价格
        /// </summary>
        public int System_HideSupplierFlag { get; set; }
    }

    /// <summary>
    /// System-wide rules. The three DecimalAdjuste members are strings that share one code set: 0
    /// rounds, 1 keeps downward and 2 keeps upward. For example, at two places 2.561 gives 2.56
    /// under 0 or 1 and 2.57 under 2. System_Stock_NegativeAlert is also a string, and its codes
    /// are listed out of order: 1 prompts, 0 stays silent, 2 forbids.
    /// System_Sheet_QueryItemConditions starts as null.
    /// </summary>
    public class ViewSystemSysSetting
    {
        #region 单据
        //显示未审核
        /// <summary>
        /// 存在未审核单据时系统提示：0：不提示，1：提示，2：强制审核
        /// </summary>
        public int System_Sheet_ApprovePrompt { get; set; }
        /// <summary>
        /// 打印时先检查该单据是否审核：0：否；1：检查并强制审核；2：签字或者审核才可打印单据
        /// </summary>
        public int System_Sheet_PrintCheck { get; set; }
        /// <summary>
        /// 数量保留方式：0：四舍五入，1：生产向下保留小数位，2：生产向上保留小数位
        /// </summary>
        public string System_Quantity_DecimalAdjuste { get; set; }
        /// <summary>
        /// 价格保留方式、成本单价、调价单价的保留方式：0：四舍五入，1：生产向下保留小数位，2：生产向上保留小数位
        /// </summary>
        public string System_Price_DecimalAdjuste { get; set; }
        /// <summary>
        /// 金额保留方式：0：四舍五入，1：生产向下保留小数位，2：生产向上保留小数位
        /// </summary>
        public string System_Amount_DecimalAdjuste { get; set; }
        /// <summary>
        /// 自动进行订单组合和订单拆分
        /// </summary>
        public int System_Auto_CombineSplit { get; set; }
        /// <summary>
        /// 业务单据优先使用子母单位开单：0：否，1：是
        /// </summary>
        public int System_Business_Instead { get; set; }
        /// <summary>
        /// 允许负库存提示：1：提示，0：不提示，2：禁止生成
        /// </summary>
        public string System_Stock_NegativeAlert { get; set; }
        /// <summary>
        /// 最近销售天数
        /// </summary>
        public string System_Retail_RecentSalesDay { get; set; }
        
        #endregion
        #region 查询范围
        /// <summary>
        /// 单据默认查询时间范围
        /// </summary>
        public string System_Sheet_QueryDuration { get; set; }
        /// <summary>
        /// 报表默认查询时间范围
        /// </summary>
        public string System_Report_QueryDuration { get; set; }
        /// <summary>
        /// 商城折算品类别编号
        /// </summary>
        public string System_OnlineShoppingMall_VipClsId { get; set; }
        /// <summary>
        /// 商城折算品类别编号
        /// </summary>
        public string System_OnlineShoppingMall_VipClsName { get; set; }
        #endregion
        #region 第三方接口设置
        /// <summary>
        /// 外卖商品类型
        /// </summary>
        public string EvtatixDefaultItem { get; set; }
        /// <summary>
        /// 外卖商品类型显示名称
        /// </summary>
        public string EvtatixDefaultItemName { get; set; }
        /// <summary>
        /// This is an int switch without a summary, placed next to the two string Evtatix members. It
        /// reads 0 when unset.
        /// </summary>
        public int EvtatixAutoDeliveryCompleted { get; set; }
        /// <summary>
        /// 本部地址
        /// </summary>
        public string System_Application_Url { get; set; }
        #endregion
        #region 打印策略相关
        /// <summary>
        /// 打印方式:实时打印 2
        /// </summary>
        public int System_Print_IsBarcode { get; set; }
        /// <summary>
        /// 统一字体大小 0：使用小字体 1：使用大字体
        /// </summary>
        public int BigFont_Flag { get; set; }
        /// <summary>
        /// 代金券发送时机0：发生销售自动发送，1：单据配送完成自动发送
        /// </summary>
        public string System_GiftTicket_SendTime { get; set; }
        #endregion
        #region 单据平台设置
        /// <summary>
        /// 单据商品不允许重复选择: 0 可重复 1：不可重复
        /// </summary>
        public int System_Sheet_NoRepeatItem { get; set; }
        /// <summary>
        /// 重复商品合并:0：不合并，1：合并
        /// </summary>
        public int System_Sheet_RepeatItemAutoMerge { get; set; }
        /// <summary>
        /// 单据录入后的效果:0：原始，1：跳转新行
        /// </summary>
        public int SysTem_EnterToNextRow { get; set; }
        /// <summary>
        /// 重复商品合并打印:0：不合并打印，1：合并打印
        /// </summary>
        public int System_Sheet_RepeatItemMergePrint { get; set; }
        /// <summary>
        /// 未进行最终单位数量变更的商品单据将以红色显示:0：不显示，1：显示
        /// </summary>
        public int System_Sheet_RedFlag { get; set; }
        /// <summary>
        /// System_CopyItemQty has no summary. Like the other int switches in this region, it reads
        /// 0 on a new object.
        /// </summary>
        public int System_CopyItemQty { get; set; }
        /// <summary>
        /// 报表是否显示门店选择:0：不显示，1：显示
        /// </summary>
        public int System_ReportBranchSelect { get; set; }
        /// <summary>
        /// 产座名称
        /// </summary>
        public string System_Project_Name { get; set; }
        #endregion

        /// <summary>
        /// 登录密码有效期
        /// </summary>
        public string System_Password_ExpirationDays { get; set; }

        /// <summary>
        /// 提前通知天数（天数在密码过期前N天进行提示（不限制密码输入））
        /// </summary>
        public string System_Password_RemindDays { get; set; }

        /// <summary>
        /// 单据可查询的商品条件
        /// </summary>
        public List<string> System_Sheet_QueryItemConditions { get; set; }
        /// <summary>
        /// 是否同步到小店【商品资料变更时（描述、供应商、品类、价格...)，著名你资料同步结算店铺】 0：不同步，1：同步。
        /// </summary>
        public int EvtatixItemTransferToEvtatix { get; set; }
    }
}
