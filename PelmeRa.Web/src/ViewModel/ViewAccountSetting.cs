using System.Collections.Generic;

namespace PelmeRa.Web.ViewModel
{
    /// <summary>
    /// Reconciliation and XDD ordering settings held as plain data; this class neither validates
    /// nor converts them. The settlement switches are ints, while the rounding value, proxy port
    /// and IDs are strings, so a non-numeric port is not rejected here. listEVTATIXDefaultType has
    /// no initializer and stays null until assigned, so check it before iterating.
    /// </summary>
    public class ViewAccountSetting
    {
        /// <summary>
        /// 往来对账抹零值
        /// </summary>
        public string Account_Dzwc_Value { get; set; }

        /// <summary>
        /// 往来对账抹零方式
        /// </summary>
        public int Account_Dzwc_Settlement { get; set; }

        /// <summary>
        /// 加盟对账抹零方式
        /// </summary>
        public int Account_League_Settlement { get; set; }

        /// <summary>
        /// 对账金额与应付金额相同时结算
        /// </summary>
        public int AccountSheetAmtEqualPayAmt { get; set; }

        /// <summary>
        /// 供应商对账按日期及门店对账
        /// </summary>
        public int AccountSupplierSettlementByBranchAndDate { get; set; }

        /// <summary>
        /// 按门店计算往来公司对账
        /// </summary>
        public int CustomerSettlementByBranch { get; set; }

        /// <summary>
        /// 联营供应商账龄结构 Day M Year W
        /// </summary>
        public string AlliedSupplierAccountPattern { get; set; }

        /// <summary>
        /// XDD商家标识
        /// </summary>
        public string Account_Evtatix_ShopId { get; set; }

        /// <summary>
        /// XDD合作伙伴ID
        /// </summary>
        public string Account_Evtatix_CustId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string Account_Evtatix_CustBranchId { get; set; }

        /// <summary>
        /// 批发商ID
        /// </summary>
        public string Account_Evtatix_BranchId { get; set; }

        /// <summary>
        /// XDD代理IP
        /// </summary>
        public string Account_Evtatix_ProxyIP { get; set; }

        /// <summary>
        /// XDD代理端口
        /// </summary>
        public string Account_Evtatix_ProxyPort { get; set; }

        /// <summary>
        /// XDD客户密钥
        /// </summary>
        public string Account_Evtatix_CustKey { get; set; }

        /// <summary>
        /// 进销存单据在线订货类型
        /// </summary>
        public string Account_Evtatix_DefaultType { get; set; }

        /// <summary>
        /// 使用临弟订定默认供应商
        /// </summary>
        public List<Model.EVTATIXDefaultType> listEVTATIXDefaultType { get; set; }
    }


    /// <summary>
    /// Stock settings, all held as strings, so even on/off options are not limited to two values by
    /// their type.
    /// </summary>
    public class ViewStockSetting
    {
        /// <summary>
        /// 零售未盘存商品默认处理
        /// </summary>
        public string Stock_NoStockTakingItemDisposeWay { get; set; }

        /// <summary>
        /// 盘点数据清理时是否清理采购退货数据
        /// </summary>
        public string ClearOutStocktakingToDeliveryReturning { get; set; }

        /// <summary>
        /// 自动调整待报损商品库存
        /// </summary>
        public string System_Stock_BusinessInventory { get; set; }
    }

}
