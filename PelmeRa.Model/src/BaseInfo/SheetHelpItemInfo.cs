using System.Collections.Generic;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// All quantities and prices here are strings, so callers must format and parse them. Details
    /// holds the stock and daily retail per branch, and stays null unless it is assigned.
    /// </summary>
    public class SheetHelpItemInfo
    {
        /// <summary>
        /// 进货价
        /// </summary>
        public string PurchasePrice { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public string CostPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public string RetailPrice { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string ItemSize { get; set; }
        /// <summary>
        /// 当前库存总数
        /// </summary>
        public string StockQty { get; set; }
        /// <summary>
        /// 当前库存总金额
        /// </summary>
        public string StockAmt { get; set; }

        /// <summary>
        /// 近期销售数量
        /// </summary>
        public string RecentsalesNum { get; set; }

        /// <summary>
        /// 日销售量
        /// </summary>
        public string Saleday { get; set; }
        /// <summary>
        /// 采购在途
        /// </summary>
        public string PurchaseOnway { get; set; }
        /// <summary>
        /// 零售在途
        /// </summary>
        public string SaleOnway { get; set; }
        /// <summary>
        /// 供应商编号
        /// </summary>
        public string SupplierIdName { get; set; }
        /// <summary>
        /// 近期日均销量
        /// </summary>
        public string RecentSalesQty { get; set; }
        /// <summary>
        /// 机构详细信息（机构名称，日均销量，库存量）
        /// </summary>
        public List<ItemBranchStockRetail> Details { get; set; }
    }

    /// <summary>
    ///  商品库存日销售信息
    /// </summary>
    public class ItemBranchStockRetail
    {
        /// <summary>
        /// 机构名称
        /// </summary>
        public string BranchName { get; set; }
        /// <summary>
        /// 机构库存量
        /// </summary>
        public string StockQty { get; set; }
        /// <summary>
        /// 机构当前日销售量
        /// </summary>
        public string RetailQty { get; set; }
    }
}
