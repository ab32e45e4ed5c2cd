/*
 * Describes one line of a purchase order as an entity mapped to the PurchaseOrderEntry table, plus
 * a family of parameter classes that carry report filters and paging values. The entity's
 * attributes hold a join chain and SQL expressions that bring item, unit, class, brand,
 * barcode-unit, order-header and stock data in beside the stored line columns. A few computed
 * properties then derive untaxed prices and retail figures from those values in memory. The
 * parameter classes hold no logic: every filter, dates included, is a string or number set by the
 * caller, and nothing here parses, checks or defaults them.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Model.Params;

namespace PelmeRa.Model
{
    #region 采购 - PurchaseOrderEntry
    /// <summary>
    /// The join text names the entry table a and hangs each lookup off it with left joins, so an
    /// entry line stays in the result even when its item, unit or stock row is missing. e matches
    /// on both ItemId and Barcode, so it only hits when the line's barcode is registered as a
    /// barcode unit of that item, and f is reached only through e. g supplies the order header so h
    /// can match stock by the header's BranchId plus ItemId. A left join repeats the line once per
    /// match when e or h hold several rows. Rows are ordered by a.Sequence.
    /// </summary>
    [Desc("采购订单子表"), Table("PurchaseOrderEntry"), JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join ItemCls d on d.Id = b.ItemClsId
                   left join ItemBrand k on k.Id = b.ItemBrandId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
                   left join PurchaseOrder g on g.Id=a.SheetId
                   left join Stock h on h.BranchId = g.BranchId and h.ItemId = a.ItemId"), OrderBy("a.Sequence")]
    public class PurchaseOrderEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), Derive("a.SheetId")]
        public string SheetId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 商品简称
        /// </summary>
        [Desc("商品简称"), Derive("b.SubName")]
        public string ItemSubName { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        [Desc("商品类别"), Derive("d.Name")]
        public string ItemClsName { get; set; }
        /// <summary>
        /// 商品品牌
        /// </summary>
        [Desc("商品品牌"), Derive("k.Name")]
        public string ItemBrandName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位"), Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 采购数量
        /// </summary>
        [Desc("采购数量")]
        public double PurchaseQty { get; set; }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public double OriginalPrice { get; set; }
        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double HidActualPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 收货数量
        /// </summary>
        [Desc("收货数量")]
        public double ReceivedQty { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 日均销量
        /// </summary>
        [Desc("日均销量")]
        public double DMS { get; set; }
        /// <summary>
        /// 在途数量
        /// </summary>
        [Desc("在途数量")]
        public double InTransitInQty { get; set; }
        /// <summary>
        /// 最低进货量
        /// </summary>
        [Derive("b.Property1")]
        public string MinPurchaseNum { set; get; }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式"), Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("库存数量"), Derive("h.StockQty")]
        public double StockQty { set; get; }

        /// <summary>
        /// 未税单价
        /// </summary>
        [Desc("未税单价"), Calc]
        public double UnTaxActualPrice
        {
            get
            {
                // Backs the tax out of the stored price, treating TaxRate as a fraction:
                // ActualPrice 11.3 with TaxRate 0.13 gives 11.3 / 1.13 = 10. A TaxRate of -1 makes
                // the divisor zero, and double division then yields infinity or NaN instead of
                // throwing.
                return this.ActualPrice / (1 + this.TaxRate);
            }
        }

        /// <summary>
        /// 未税金额
        /// </summary>
        [Desc("未税金额"), Calc]
        public double UnTaxAmt
        {
            get
            {
                // Same back-out applied to the line amount instead of the unit price: SubAmt 113
                // at TaxRate 0.13 gives 100. Only TaxRate is used, not InTaxRate, and the value is
                // recomputed on every read, so it follows later changes to SubAmt or TaxRate.
                return this.SubAmt / (1 + this.TaxRate);
            }
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Derive("isnull(e.RetailPrice,b.RetailPrice)"), Desc("零售价")]
        public double CRetailPrice { set; get; }
        /// <summary>
        /// Holds the RetailPrice column stored on the entry row itself. The public RetailPrice
        /// property reads and writes through it, while CRetailPrice carries the looked-up price
        /// from the barcode unit or, when that is null, from the item.
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Calc, Desc("零售价")]
        public double RetailPrice
        {
            // Prefers the price stored on the line and falls back to the looked-up one. Example:
            // TempRetailPrice 0 with CRetailPrice 6.5 yields 6.5; TempRetailPrice 7 yields 7
            // whatever CRetailPrice holds.
            get
            {
                // The zero test goes through BaseUtil.Dequal with 4 as its third argument instead
                // of the == operator, so any stored value that Dequal matches to 0 is treated as
                // no price on the line.
                if (!BaseUtil.Dequal(TempRetailPrice, 0, 4))
                {
                    return TempRetailPrice;
                }
                else
                {
                    // CRetailPrice comes from isnull(e.RetailPrice, b.RetailPrice), so a
                    // barcode-unit price wins over the item price when the line's barcode matched
                    // an ItemBarcodeUnit row that has a price.
                    return CRetailPrice;
                }


            }
            set
            {
                // Writes only TempRetailPrice and leaves CRetailPrice alone, so assigning 0 makes
                // the getter fall back to the looked-up price on the next read instead of
                // returning 0.
                this.TempRetailPrice = value;
            }
        }

        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额"), Calc]
        public double RetailSubAmt
        {
            get
            {
                // When the line's barcode matched a barcode-unit row (flag "1"), the price is
                // multiplied by PurchaseQty; otherwise it is multiplied by ActualQty. Example:
                // RetailPrice 5, PurchaseQty 2, ActualQty 24 gives 10 with the flag set and 120
                // without. A null flag also takes the ActualQty branch.
                return RetailPrice * (UnitBarcodeFlag == "1" ? PurchaseQty : ActualQty);
            }
        }

        /// <summary>
        /// 是否录入商品条码标识
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 促销标识
        /// </summary>
        [Desc("促销标识")]
        public string PromotionFlag { get; set; }
    }
    #endregion

    /// <summary>
    /// Holds only a date range, a branch and a supplier as strings, with no paging fields, unlike
    /// the report parameter classes below. The date strings are not parsed here, so their format is
    /// whatever the caller supplies.
    /// </summary>
    public class PurchaseClsParams
    {
        //开始日期
        public string BeginDate { set; get; }
        //结束日期
        public string EndDate { set; get; }
        //门店
        public string BranchId { set; get; }
        //供应商
        public string SupplierId { set; get; }

    }

    #region 采购类 - QueryPurchaseParams
    /// <summary>
    /// Mixes string filters with two doubles, real_qty and real_amt, which default to 0.0 when not
    /// set, so an unset value cannot be told apart from an explicit zero. The class has no paging
    /// fields.
    /// </summary>
    public class QueryPurchaseParams
    {
        //商品编码
        public string Id { set; get; }
        //国际条码
        public string Barcode { set; get; }
        //商品名称
        public string Name { set; get; }
        //规格
        public string Size { set; get; }
        //实入数量 
        public double real_qty { get; set; }
        //实入金额
        public double real_amt { get; set; }
        //开始日期
        public string BeginDate { set; get; }
        //结束日期
        public string EndDate { set; get; }

    }
    #endregion

    #region 库存类 - QueryStockParams
    /// <summary>
    /// Carries the operator context (operator, operating branch, super-grant flag), a date range,
    /// one branch, item filters and paging. Each filter is a string whose null or empty meaning is
    /// left to the code that reads it. CurrentPage and PageSize default to 0, and this class has no
    /// TotalSize.
    /// </summary>
    public class QueryStockParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市
        public string BranchId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //商品条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
    }
    #endregion

    #region 赠品类 - QueryGiftStockParams
    /// <summary>
    /// Has the same members as QueryStockParams plus GiftId and GiftName. The two classes share no
    /// base type, so a member wanted on both has to be added to each by hand.
    /// </summary>
    public class QueryGiftStockParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市
        public string BranchId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //商品条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //赠品编码
        public string GiftId { get; set; }
        //赠品名称
        public string GiftName { get; set; }
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
    }
    #endregion

    #region 往来账 - QueryAccountParams
    /// <summary>
    /// Adds a second date pair, SDate and EDate, beside BeginDate and EndDate, so a report range
    /// and a sheet-date range can be set independently. Suppliers, customers and allied shops each
    /// appear as both an ID and a name. The class has paging but no TotalSize.
    /// </summary>
    public class QueryAccountParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //单据开始日期
        public string SDate { set; get; }
        //单据结束日期
        public string EDate { set; get; }
        //门市
        public string BranchId { get; set; }
        //供应商
        public string SupplierId { set; get; }
        //供应商姓名
        public string SupplierName { set; get; }
        //大客户编码
        public string CustomerId { set; get; }
        //大客户姓名
        public string CustomerName { set; get; }
        //连锁伙伴编码
        public string AlliedShopId { set; get; }
        //连锁伙伴姓名
        public string AlliedShopName { set; get; }
        //付款状态
        public string PayStatus { get; set; }
        //单据类型
        public string SheetType { get; set; }
        //单据编码
        public string SheetId { get; set; }
        //会员卡号
        public string VipId { get; set; }
        //会员姓名
        public string VipName { get; set; }
        //供应商区域
        public string SupplierRegionId { get; set; }
        //大客户区域
        public string CustomerRegionId { get; set; }
        #endregion

        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }
    }
    #endregion

    #region 零售类 - QueryRetailParams
    /// <summary>
    /// Extends OtherReportCommonParams, unlike its sibling classes, so any member declared there is
    /// also available on this type. The members after PageSize carry no Chinese comments but follow
    /// the same string-or-int pattern, and DateType picks among the four date kinds its own comment
    /// lists.
    /// </summary>
    public class QueryRetailParams : OtherReportCommonParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权权限
        public string OperSuperGrantFlag { get; set; }

        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //单号
        public string SheetId { get; set; }
        //门市
        public string BranchId { set; get; }
        //门市所在区域
        public string BranchRegionId { set; get; }
        //门市类型
        public string BranchClsId { set; get; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //商品属性
        public string ServesItemFlag { get; set; }
        //收银员
        public string CashierId { set; get; }
        //会员卡号
        public string CardId { get; set; }
        //导购员代码
        public string AssistantId { set; get; }
        //凭证列表
        public string VoucherId { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        /// <summary>
        /// An int like CurrentPage and PageSize, so it reads 0 until assigned.
        /// </summary>
        public int TotalSize { set; get; }

        public string PickUpState { set; get; }

        public string PayFlag { get; set; }

        public string Sellway { set; get; }

        public string VipId { get; set; }

        public string LogInfo { get; set; }

        public string SupplierId { set; get; }

        /// <summary>
        /// BeginDutyTime and EndDutyTime are plain strings, so neither their format nor their order
        /// relative to each other is checked on this type.
        /// </summary>
        public string BeginDutyTime { get; set; }

        public string EndDutyTime { get; set; }

        /// <summary>
        /// 批发零售标识
        /// </summary>
        public string CommType { set; get; }
        /// <summary>
        /// 日期类型 下单日期=1,提货日期=2,送货日期=3,配送时间=4
        /// </summary>
        public string DateType { get; set; }

        /// <summary>
        /// 取货方式
        /// </summary>
        public string TakeType { set; get; }

        /// <summary>
        /// 出库状态
        /// </summary>
        public string SendStatus { set; get; }

        /// <summary>
        /// 送货仓库
        /// </summary>
        public string DCBranchId { set; get; }

        /// <summary>
        /// 收货人
        /// </summary>
        public string Consignee { set; get; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public string BusinessOrderNo { get; set; }

        /// <summary>
        /// 备注 联系电话
        /// </summary>
        public string Memo { get; set; }
    }
    #endregion

    #region 零售出库类 - QueryRetailSendParams
    /// <summary>
    /// Holds a subset of QueryRetailParams's members: the branch, assistant, pick-up,
    /// dispatch-status, warehouse, consignee and voucher filters. It neither inherits
    /// OtherReportCommonParams nor shares a base with QueryRetailParams, so values must be copied
    /// member by member between them.
    /// </summary>
    public class QueryRetailSendParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权权限
        public string OperSuperGrantFlag { get; set; }

        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //单号
        public string SheetId { get; set; }
        //门市
        public string BranchId { set; get; }
        //门市所在区域
        public string BranchRegionId { set; get; }
        //导购员代码
        public string AssistantId { set; get; }
        /// <summary>
        /// 取货方式
        /// </summary>
        public string TakeType { set; get; }
        /// <summary>
        /// 出库状态
        /// </summary>
        public string SendStatus { set; get; }
        /// <summary>
        /// 送货仓库
        /// </summary>
        public string DCBranchId { set; get; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string Consignee { set; get; }
        //凭证列表
        public string VoucherId { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 往来账 - QueryAccountParams2
    /// <summary>
    /// A narrower form of QueryAccountParams. It drops the sheet-date pair, pay status, sheet type
    /// and ID, member and region filters, and adds TotalSize. The two share no base, so common
    /// members must be copied by hand when moving values between them.
    /// </summary>
    public class QueryAccountParams2
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市
        public string BranchId { get; set; }
        //供应商
        public string SupplierId { set; get; }
        //供应商姓名
        public string SupplierName { set; get; }
        //大客户编码
        public string CustomerId { set; get; }
        //大客户姓名
        public string CustomerName { set; get; }
        //连锁伙伴编码
        public string AlliedShopId { set; get; }
        //连锁伙伴姓名
        public string AlliedShopName { set; get; }
        #endregion

        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 采购分析 - QueryPPurchaseParams
    /// <summary>
    /// Combines supplier, branch, region and item filters with two mode strings, ReportType and
    /// ClsLevel. Both are strings, so a class level is passed as text and not range-checked here.
    /// </summary>
    public class QueryPPurchaseParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //供应商
        public string SupplierId { set; get; }
        //单据类型
        public string SheetId { get; set; }
        //门市
        public string BranchId { set; get; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //区域
        public string BranchRegionId { set; get; }
        //商品编码
        public string ItemId { get; set; }
        //商品条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //报表统计类型
        public string ReportType { set; get; }
        //类别级数
        public string ClsLevel { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 销售分析 - QuerySalesParams
    /// <summary>
    /// Covers sales filters on the branch side (branch, region, class) and the customer side
    /// (customer, region, trade, department, salesman, operation date), plus item filters and a
    /// memo. All of them are strings, so CustomerOperDate is not parsed as a date here.
    /// </summary>
    public class QuerySalesParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //客户编码
        public string CustomerId { set; get; }
        //门市
        public string BranchId { set; get; }
        //门市区域
        public string BranchRegionId { set; get; }
        //门市类型
        public string BranchClsId { set; get; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //客户区域
        public string CustomerRegionId { set; get; }
        //客户行业
        public string CustomerTradeId { set; get; }
        //客户部门
        public string DepartmentId { set; get; }
        //客户业务员
        public string SalesMan { set; get; }
        //客户业务日期
        public string CustomerOperDate { set; get; }
        //备注
        public string Memo { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 库存业务统计 - QueryStocksParams
    /// <summary>
    /// Carries the widest set of stock filters. Condition, a comparison condition held as text,
    /// sits beside UnsaleNum, which is also text, and nothing on this type checks that the two are
    /// set together.
    /// </summary>
    public class QueryStocksParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市
        public string BranchId { set; get; }
        //门市区域
        public string BranchRegionId { set; get; }
        //门市类型
        public string BranchClsId { set; get; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //单据编码
        public string SheetId { set; get; }
        //单据进出标识
        public string IOFlag { set; get; }
        //调整原因代码
        public string AdjustReason { set; get; }
        //商品状态
        public string ItemStatus { set; get; }
        //单据类型
        public string SheetType { set; get; }
        //供应商
        public string SupplierId { set; get; }
        //商品销售状态
        public string SaleStatus { set; get; }
        //滞销天数
        public string UnsaleNum { set; get; }
        //比较条件
        public string Condition { set; get; }
        /// <summary>
        /// The only non-paging int among these filters. It defaults to 0, so a caller that leaves
        /// it unset sends the same value as one that asks for zero.
        /// </summary>
        public int StockQty { set; get; }
        public string IOReason { get; set; }
        /// <summary>
        /// ValidDate is a string like the other dates on this class, with no parsing on this type.
        /// </summary>
        public string ValidDate { get; set; }
        public string DisPreDayFlag { get; set; }
        public string MakeSheetOperId { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 送货类 - QueryDeliveryParams
    /// <summary>
    /// Holds two ranges, BeginDate/EndDate and BeginTime/EndTime, plus DateType, all as strings,
    /// alongside warehouse, delivery-note, logistics, courier and status filters. Nothing here ties
    /// a DateType value to the range it applies to.
    /// </summary>
    public class QueryDeliveryParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //送货仓库
        public string DCBranchId { set; get; }
        //门市
        public string BranchId { set; get; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //送货单编码
        public string DeliveryNoteId { get; set; }
        //送货退货单编码
        public string DeliveryReturnStockId { get; set; }
        //凭证编码
        public string VourcherId { get; set; }
        //送货单状态
        public string DeliveryNoteStatus { get; set; }
        //有效未作废
        public string ValidAndInVain { get; set; }
        //送货单操作员
        public string DeliveryNoteOper { get; set; }
        //询价单编码
        public string EnquiryRequestId { get; set; }
        //物流商编码
        public string LogisticsId { get; set; }
        //配送员编码
        public string DeliveryId { get; set; }
        //受理状态
        public string ReceiveStatus { get; set; }
        //门市属性
        public string PropertyId { get; set; }
        //门市类型
        public string BranchClsId { get; set; }
        //门市区域
        public string BranchRegionId { get; set; }
        //类别级数
        public string ClsLevel { get; set; }
        //送货单开始时间
        public string BeginTime { get; set; }
        //送货单结束时间
        public string EndTime { get; set; }
        //报表统计方式
        public string ReportType { set; get; }
        //送货时间类型
        public string DateType { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 调拨类 - QueryTransferParams
    /// <summary>
    /// Holds both the source BranchId and DestBranchId, with SheetType, PropertyId and
    /// BranchRegionId alongside. Every filter is a string, so unset members stay null.
    /// </summary>
    public class QueryTransferParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市
        public string BranchId { set; get; }
        //驳入门市
        public string DestBranchId { set; get; }
        //单据类型
        public string SheetType { set; get; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //门市属性
        public string PropertyId { get; set; }
        //区域
        public string BranchRegionId { get; set; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 基础信息类 - QueryBaseParams
    /// <summary>
    /// Besides item, customer, operator and branch filters, carries three generic strings, Param1
    /// to Param3, whose meaning is not given on this type. They are stored as set and never
    /// interpreted here.
    /// </summary>
    public class QueryBaseParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //客户编码
        public string CustomerId { get; set; }
        //查询的操作员
        public string SelectOperId { get; set; }
        //门市编码
        public string BranchId { get; set; }
        //参数1
        public string Param1 { get; set; }
        //参数2
        public string Param2 { get; set; }

        /// <summary>
        /// Has no comment, unlike Param1 and Param2, but has the same string type and the same lack
        /// of interpretation on this class.
        /// </summary>
        public string Param3 { get; set; }

        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 促销类 - QueryPromotionParams
    /// <summary>
    /// Mixes promotion, item and gift-certificate filters. EffectFlag, Status and ActivityStatus
    /// are all strings, so the lock and enable states named in ActivityStatus's comment are not
    /// limited to a fixed set here.
    /// </summary>
    public class QueryPromotionParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //门市编码
        public string BranchId { get; set; }
        //单据编码
        public string SheetId { get; set; }
        //促销单号
        public string PromotionSheetId { get; set; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //授权人
        public string CashierId { get; set; }
        //生效方式
        public string EffectFlag { get; set; }
        //参数1
        public string Param1 { get; set; }
        //参数2
        public string Param2 { get; set; }
        //礼品券编码
        public string GiftCertificateId { set; get; }
        //礼品券信息标识
        public string GiftCertificateInfoId { set; get; }
        //礼品券类型
        public string GiftCertificateType { get; set; }
        //礼品券状态
        public string Status { get; set; }
        //礼品券关联活动吗
        public string GiftCertificateActivityId { get; set; }
        //促销活动状态 锁定、启用
        public string ActivityStatus { get; set; }
        //会员卡号
        public string VipId { get; set; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion

    #region 会员类 - QueryVipParams
    /// <summary>
    /// The largest parameter set here, covering branch, member, item, gift, birthday, points and
    /// payment filters. Unlike the other classes, its paging members sit inside the input-parameter
    /// region, and two of its members are declared as fields instead of properties.
    /// </summary>
    public class QueryVipParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //单据编码
        public string SheetId { set; get; }
        //门市 办理门店
        public string BranchId { get; set; }
        /// <summary>
        /// BranchRegionId and BranchClsId are public fields, not auto-properties, so code that
        /// enumerates properties through reflection does not see them, while direct member access
        /// works as usual.
        /// </summary>
        public string BranchRegionId; 
        public string BranchClsId;
        //开卡门店
        public string InitialBranchId { set; get; }
        //会员卡号
        public string VipId { get; set; }
        //会员等级
        public string VipClsId { get; set; }
        //原会员等级
        public string OldVipClsId { get; set; }
        //发卡类型
        public string CardType { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //赠品编码
        public string GiftId { get; set; }
        //赠品名称
        public string GiftName { get; set; }
        //收银员
        public string CashierId { set; get; }
        //天数
        public int Days { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //生日类型
        public string BirthdayType { set; get; }
        //生日
        public string Birthday { get; set; }
        //截止生日
        public string EndBirthday { get; set; }
        //积分计划编号
        public string SchemeId { get; set; }
        //有效标识
        public string EffectFlag { set; get; }
        //赠送类型
        public string PresentTypeFlag { set; get; }
        //充值类型
        public string DepositTypeFlag { set; get; }
        //现金标识
        public string CashFlag { set; get; }
        //操作类型
        public string OperType { set; get; }
        //支付标志
        public string PayFlag { set; get; }
        //等级类型
        public string VipClsCardFlag { set; get; }
        //会员状态
        public string VipStatic { set; get; }
        //会员积分流水
        public string VipChangeFlowType { set; get; }
        //备注
        public string Memo { get; set; }
        //大于 积分
        public string GTIntegral { get; set; }
        //小于 积分
        public string LTIntegral { get; set; }
        //条件
        public string Conditions { get; set; }
        //积分字段
        public string Integral { get; set; }
        public string SQL { get; set; }
        /// <summary>
        /// The paging ints default to 0 as in the other classes. Days above is the only other int
        /// here and also reads 0 when unset.
        /// </summary>
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalSize { set; get; }
        //会留方案标志
        public string PlanFlag { get; set; }
        //商品类别
        public string ItemClsId { set; get; }
        //报表统计方式
        public string ReportType { set; get; }
        #endregion
    }
    #endregion

    #region 分析类 - QueryAnlysisParams
    /// <summary>
    /// Holds Year and YearMonth strings beside BeginDate and EndDate, and price bounds BeginPrice
    /// and EndPrice as text. ReportType's comment lists grouping by brand, department, staff, item,
    /// supplier or hour band, and BeginTime and EndTime take hour-minute text; none of these are
    /// parsed on this type.
    /// </summary>
    public class QueryAnlysisParams
    {
        //报表标识
        public string RptId { get; set; }
        //操作员
        public string OperId { get; set; }
        //操作门店
        public string OperBranchId { get; set; }
        //操作员超级权限
        public string OperSuperGrantFlag { get; set; }
        #region 查询报表输入参数
        //开始日期
        public string BeginDate { get; set; }
        //结束日期
        public string EndDate { get; set; }
        //年份
        public string Year { set; get; }
        //年月
        public string YearMonth { get; set; }
        //门市
        public string BranchId { get; set; }
        //门市区域
        public string BranchRegionId { set; get; }
        //门市类别
        public string BranchClsId { set; get; }
        //供应商
        public string SupplierId { get; set; }
        //商品编码
        public string ItemId { get; set; }
        //商品名称
        public string ItemName { get; set; }
        //国际条码
        public string ItemBarcode { get; set; }
        //商品类别
        public string ItemClsId { get; set; }
        //商品品牌
        public string ItemBrandId { get; set; }
        //营业员
        public string SalesManId { get; set; }
        //服务项目
        public string ServesItemFlag { set; get; }
        //门市属性
        public string PropertyId { get; set; }
        //商品最低价格
        public string BeginPrice { set; get; }
        //商品最高价格
        public string EndPrice { set; get; }
        //类别级数
        public string ClsLevel { set; get; }
        //报表统计方式 按品牌、按部门、按员工、按商品、按供应商、小时段统计
        public string ReportType { set; get; }
        //开始时间(小时分钟)
        public string BeginTime { set; get; }
        //结束时间(小时分钟)
        public string EndTime { set; get; }
        #endregion
        //当前页
        public int CurrentPage { set; get; }
        //页大小
        public int PageSize { set; get; }

        public int TotalSize { set; get; }
    }
    #endregion
}
