using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model 
{
	/// <summary>
	/// 商品档案
	///</summary>
	[Desc("商品档案")]
	[Table("Item")]
    [JoinTables(@" left join Unit b on b.Id = a.UnitId 
                   left join Unit x on x.Id = a.PurchaseUnit 
                   left join Unit y on y.Id = a.SalesUnit 
                   left join Unit z on z.Id = a.DeliveryUnit 
                   left join ItemBrand c on c.Id = a.ItemBrandId
                   left join ItemCls d on d.Id = a.ItemClsId               
                   left join Supplier e on e.Id = a.SupplierId
                   left join Operator g on g.Id=a.OperId
                   left join Operator h on h.Id=a.ModifyOper
                   left join Dict:PickUpType type on type.Id=a.PickUpType
                   left join Dict:SaleWay j on j.Id = a.SellWay
                   left join Dict:DressSize ds on ds.Id = a.SizeOptionId
                   left join Dict:DressColour dc on dc.Id = a.ColourOptionId
                   left join (select Id,ISNULL(ParentId,Id) as orderId from Item ) zz on zz.Id=a.id
                   left join (select Id,PurchasePrice from Item where GradeItemFlag ='1' ) f on f.id=a.ParentId
                   ")]
    [OrderBy(" zz.id,zz.orderId ")]
	public class Item : Entity
	{
        /// <summary>
        /// The join list aliases the Item table as a, so every Derive expression in this class
        /// refers to its own columns as a.Column and to joined tables by the aliases declared
        /// above; renaming an alias breaks each Derive that uses it.
        /// </summary>
        public Item() {
        }

		#region Model
        /// <summary>
		/// 商品编码
		/// </summary>
		[PK]
        [Desc("商品编码")]
		public string  Id {get; set;}
		/// <summary>
		/// 国际条码
		/// </summary>
        [Desc("国际条码")]
		public string  Barcode {get; set;}
		/// <summary>
        /// 商品经营方式 从字典表里的获取
		/// </summary>
        [Desc("经营方式")]
		public string  SellWay {get; set;}
        /// <summary>
        /// 商品经营方式 从字典表里的获取
        /// </summary>
        [Desc("经营方式")]
        [Derive("j.Name")]
        public string Sell_Way { get; set; }
		/// <summary>
		/// 商品名称
		/// </summary>
        [Desc("商品名称")]
		public string  Name {get; set;}
		/// <summary>
		/// 助记码
		/// </summary>
        [Desc("助记码")]
		public string  MnemonicCode {get; set;}
		/// <summary>
		/// 商品简称
		/// </summary>
        [Desc("商品简称")]
		public string  SubName {get; set;}
		/// <summary>
		/// 规格
		/// </summary>
        [Desc("规格")]
		public string  Size {get; set;}
		/// <summary>
		/// 产地
		/// </summary>
        [Desc("产地")]
		public string  ProductPlace {get; set;}
		/// <summary>
		/// 单位编码
		/// </summary>
        [Desc("单位")]
		public string  UnitId {get; set;}
        /// <summary>
        /// 商品单位名称
        /// </summary>
        [Desc("库存单位")]
        [Derive("b.Name")]
        public string UnitName { get; set; }
		/// <summary>
		/// 采购单位
		/// </summary>
        [Desc("采购单位")]
		public string  PurchaseUnit {get; set;}
        /// <summary>
        /// 采购单位名称
        /// </summary>
        [Derive("x.Name")]
        public string PurchaseUnitName { get; set; }
		/// <summary>
		/// 采购规格
		/// </summary>
        [Desc("采购规格")]
		public double  PurchaseUnitFactor {get; set;}
		/// <summary>
		/// 批发单位
		/// </summary>
        [Desc("批发单位")]
		public string  SalesUnit {get; set;}
        /// <summary>
        /// Filled from the join that aliases Unit as y on a.SalesUnit; it is null when SalesUnit
        /// has no matching Unit row, because the join is a left join.
        /// </summary>
        [Derive("y.Name")]
        public string SalesUnitName { get; set; }
		/// <summary>
		/// 批发规格
		/// </summary>
        [Desc("批发规格")]
		public double  SalesUnitFactor {get; set;}
		/// <summary>
		/// 配送单位
		/// </summary>
        [Desc("配送单位")]
        public string DeliveryUnit { get; set; }
        /// <summary>
        /// Filled from the Unit join aliased z on a.DeliveryUnit; like the other unit names, it
        /// stays null when no Unit row matches.
        /// </summary>
        [Derive("z.Name")]
        public string DeliveryUnitName { get; set; }
		/// <summary>
		/// 配送规格
		/// </summary>
        [Desc("配送规格")]
		public double  DeliveryUnitFactor {get; set;}
		/// <summary>
		/// 商品类别编码
		/// </summary>
        [Desc("类别编码")]
		public string  ItemClsId {get; set;}
        /// <summary>
        /// 商品类别名称
        /// </summary>
        [Desc("类别名称")]
        [Derive("d.Name")]
        public string ClsName { get; set; }
		/// <summary>
		/// 品牌编码
		/// </summary>
        [Desc("品牌编码")]
		public string  ItemBrandId {get; set;}
        /// <summary>
        /// 品牌名称
        /// </summary>
        [Desc("品牌名称")]
        [Derive("c.Name")]
        public string BrandName { get; set; }
		/// <summary>
		/// 供应商编码  从客户档案里获取
		/// </summary>
        [Desc("供应商编码")]
		public string  SupplierId {get; set;}
        /// <summary>
        /// 供应商名称  从客户档案里获取
        /// </summary>
        [Desc("供应商")]
        [Derive("e.Name")]
        public string SupplierName { get; set; }
		/// <summary>
		/// 管理库存标志  1-管理，0-不管理
		/// </summary>
        [Desc("管理库存标志")]
		[CharBool]
		public bool  StockFlag {get; set;}
		/// <summary>
		/// 商品状态 0正常 1预淘汰 2淘汰 3新品
		/// </summary>
        [Desc("商品状态")]
		public string  ItemStatus {get; set;}
        /// <summary>
        /// 商品状态 0正常 1预淘汰 2淘汰 3新品
        /// </summary>
        [Desc("商品状态")]
        [Derive(@"(case isnull(a.ItemStatus,'0') 
                  when '0' then '正常'
                  when '1' then '预淘汰'
                  when '2' then '淘汰' 
                  when '3' then '新品' end)")]
        public string ItemStatusName { get; set; }
		/// <summary>
		/// 进货价
		/// </summary>
        [Desc("进货价")]
        [Precision(4)]
		public double  PurchasePrice {get; set;}

        /// <summary>
        /// 进货价2
        /// </summary>
        [Desc("进货价")]
        [Precision(4)]
        [Calc]
        public double PurchasePrice2 { get; set; }

        /// <summary>
        /// 进货价(从父商品查询得到)
        /// </summary>
        [Desc("进货价")]
        [Precision(4)]
        [Derive(@"(case when len(isnull(a.ParentId,''))>0 then f.PurchasePrice else a.PurchasePrice end)")]
        [ColumnOrderBy("(case when len(isnull(a.ParentId,''))>0 then f.PurchasePrice else a.PurchasePrice end)")]
        public double ChildPurchasePrice { get; set; }

        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("批发价")]
        [Precision(4)]
		public double  SalesPrice {get; set;}
		/// <summary>
		/// 零售价
		/// </summary>
        [Desc("零售价")]
        [Precision(4)]
		public double  RetailPrice {get; set;}
        /// <summary>
        /// 最低售价
        /// </summary>
        [Desc("最低售价")]
        [Precision(4)]
        public double MinRetailPrice { get; set; }
		/// <summary>
		/// 配送价
		/// </summary>
        [Desc("配送价")]
        [Precision(4)]
		public double  DeliveryPrice {get; set;}
        /// <summary>
        /// 配送价2
        /// </summary>
        [Desc("配送价")]
        [Precision(4)]
        [Calc]
        public double DeliveryPrice2 { get; set; }
		/// <summary>
		/// 会员价
		/// </summary>
        [Desc("会员价")]
        [Precision(4)]
		public double  VipPrice {get; set;}
        /// <summary>
        /// 会员价1
        /// </summary>
        [Desc("会员价一")]
        [Precision(4)]
        public double VipPrice2 { get; set; }
        /// <summary>
        /// 会员价2
        /// </summary>
        [Desc("会员价二")]
        [Precision(4)]
        public double VipPrice3 { get; set; }
        /// <summary>
        /// 会员价3
        /// </summary>
        [Desc("会员价三")]
        [Precision(4)]
        public double VipPrice4 { get; set; }
        /// <summary>
        /// 会员价4
        /// </summary>
        [Desc("会员价四")]
        [Precision(4)]
        public double VipPrice5 { get; set; }
		/// <summary>
		/// 进项税
		/// </summary>
        [Desc("进项税率")]
		public double  PurchaseTaxRate {get; set;}
		/// <summary>
		/// 销项税
		/// </summary>
        [Desc("销项税率")]
		public double  SalesTaxRate {get; set;}
		/// <summary>
		/// 保质天数
		/// </summary>
        [Desc("保质天数")]
		public int  ShelfLife {get; set;}
		/// <summary>
		/// 失效预警天数
		/// </summary>
        [Desc("失效预警天数")]
		public int  DisPreDays {get; set;}
		/// <summary>
		/// 门店调价标志  1-允许，0-不允许
		/// 
		/// </summary>
        [Desc("门店调价标志")]
		[CharBool]
		public bool  BranchPriceAdjustFlag {get; set;}
		/// <summary>
		/// 前台折扣标志 0-不允许,1-允许
		/// </summary>
        [Desc("前台折扣标志")]
		[CharBool]
		public bool  POSDiscountFlag {get; set;}
		/// <summary>
		/// 前台议价标志 0-不允许,1-允许
		/// </summary>
        [Desc("前台议价标志")]
		[CharBool]
		public bool  POSBargainingFlag {get; set;}
		/// <summary>
		/// 前台赠送标志  0-不允许,1-允许
		/// </summary>
        [Desc("前台赠送标志")]
		[CharBool]
		public bool POSPresentFlag {get; set;}
		/// <summary>
		/// 前台退换货标志  0-不允许,1-允许
		/// </summary>
        [Desc("前台退换货标志")]
		[CharBool]
		public bool  POSSwapFlag {get; set;}
		/// <summary>
		/// 退换货天数
		/// </summary>
        [Desc("退换货天数")]
		public int  POSSwapDays {get; set;}
		/// <summary>
		/// 联营扣率
		/// </summary>
        [Desc("联营扣率")]
		public string  PoolRate {get; set;}
		/// <summary>
		/// 积分标志
		/// </summary>
        [Desc("积分标志")]
		[CharBool]
		public bool  IntegralFlag {get; set;}
		/// <summary>
		/// 积分金额  0表示与零售价相等
		/// </summary>
        [Desc("积分金额")]
		public double  IntegralScore {get; set;}
		/// <summary>
		/// 营业员提成方式  0:金额 1: 比例
		/// </summary>
        [Desc("营业员提成方式")]
		public string  AssistantCommissionFlag {get; set;}
		/// <summary>
		/// 营业员提成比例
		/// </summary>
        [Desc("营业员提成比例")]
		public double  AssistantCommissionRate {get; set;}
		/// <summary>
		/// 营业员提成金额
		/// </summary>
        [Desc("营业员提成金额")]
		public double  AssistantCommissionAmt {get; set;}
		/// <summary>
		/// 创建人
		/// </summary>
        [Desc("创建人")]
		public string  OperId {get; set;}
        /// <summary>
        /// 创建人
        /// </summary>
        [Desc("创建人")]
        [Derive("rtrim(g.Name)")]
        public string OperName { get; set; }
		/// <summary>
		/// 创建日期
		/// </summary>
        [Desc("创建日期")]
		public DateTime  OperDate {get; set;}
		/// <summary>
		/// 修改人
		/// </summary>
        [Desc("修改人")]
		public string  ModifyOper {get; set;}
        /// <summary>
        /// 修改人
        /// </summary>
        [Desc("创建人")]
        [Derive("rtrim(h.Name)")]
        public string ModifyName { get; set; }
		/// <summary>
		/// 修改日期
		/// </summary>
        [Desc("修改日期")]
		public DateTime  ModifyDate {get; set;}
		/// <summary>
		/// 进货价
		/// </summary>
        [Desc("最后进价")]
		public double  LastPurchasePrice {get; set;}
		/// <summary>
		/// 进价日期
		/// </summary>
        [Desc("最后进价日期")]
		public DateTime  LastPurchaseDate {get; set;}
		/// <summary>
		/// 商品等级
		/// </summary>
        [Desc("商品等级")]
		public string  ItemGrade {get; set;}
        /// <summary>
        /// 保留标志1
        /// </summary>
        [OnlyInfo]
        [Desc("保留标志1")]
        public string Flag1 { get; set; }
        /// <summary>
        /// 保留标志2
        /// </summary>
        [OnlyInfo]
        [Desc("保留标志2")]
        public string Flag2 { get; set; }
        /// <summary>
        /// 保留标志3
        /// </summary>
        [OnlyInfo]
        [Desc("保留标志3")]
        public string Flag3 { get; set; }
        /// <summary>
        /// 保留属性1
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性1")]
        public string Property1 { get; set; }
        /// <summary>
        /// 保留属性2
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性2")]
        public string Property2 { get; set; }
        /// <summary>
        /// 保留属性3
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性3")]
        public string Property3 { get; set; }
        /// <summary>
        /// 保留属性4
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性4")]
        public string Property4 { get; set; }
        /// <summary>
        /// 保留属性5
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性5")]
        public string Property5 { get; set; }
        /// <summary>
        /// 保留属性6
        /// </summary>
        [OnlyInfo]
        [Desc("保留属性6")]
        public string Property6 { get; set; }
		/// <summary>
		/// 第三方总部商品；
		///与我们系统商品表关联；
		/// </summary>
        [Desc("第三方编码")]
		public string  ThirdPartyID {get; set;}
		/// <summary>
		/// 0-实物；1-电子券(自提)；2-电子券(物流)
		/// </summary>
        [Desc("提货方式")]
		public string  PickUpType {get; set;}
        /// <summary>
        /// 0-实物；1-电子券(自提)；2-电子券(物流)
        /// </summary>
        [Desc("提货方式")]
        [Derive("type.Name")]
        public string PickUpTypeName { get; set; }
		/// <summary>
		/// 服务类商品标志，服务类商品不能进销存，只能收款
		/// </summary>
        [Desc("服务类商品")]
		[CharBool]
		public bool  ServesItemFlag {get; set;}
		/// <summary>
		/// 计价方式 0-普通(-直接用数量和单价计算金额,输入金额反算数量)；1-计重(直接用重量和单价计算金额,输入金额反算重量)；2-计件(直接用数量和单价计算金额,输入金额反算数量)。
		/// </summary>
        [Desc("计价方式")]
		public string  ValuationFlag {get; set;}
        /// <summary>
        /// 0-普通(-直接用数量和单价计算金额,输入金额反算数量)；1-计重(直接用重量和单价计算金额,输入金额反算重量)；2-计件(直接用数量和单价计算金额,输入金额反算数量)。
        /// </summary>
        [Desc("计价方式")]
        [Derive(@"(case isnull(a.ValuationFlag,'0') 
                  when '0' then '普通'
                  when '1' then '计重'
                  when '2' then '计件' end)")]
        public string ValuationFlagName { get; set; }
		/// <summary>
		/// 允许前台定每款商品的价格......
		/// </summary>
        [Desc("允许前台定价的")]
		[CharBool]
		public bool  RetailSetPriceFlag {get; set;}
		/// <summary>
		/// 等级商品是一种特殊商品，不管库，不进货，只用于收取金额；
		////必须有父商品；
		/// GradeItemFlag=1
		/// </summary>
        [Desc("等级商品")]
		[CharBool]
		public bool  GradeItemFlag {get; set;}
		/// <summary>
		/// 父商品编码
		/// </summary>
        [Desc("父商品编码")]
		public string  ParentId {get; set;}
		/// <summary>
		/// 备注
		/// </summary>
        [Desc("备注")]
		public string  Memo {get; set;}
		/// <summary>
		/// 隐藏 1-要,0-不要
		/// </summary>
        [Desc("隐藏")]
		[CharBool]
		public bool  DisplayObsoleteFlag {get; set;}
		/// <summary>
		/// 允许前台打印标签  0-不允许，1-允许
		/// </summary>
        [Desc("允许前台打印标签")]
		[CharBool]
		public bool  PosPrintFlag {get; set;}
		/// <summary>
		/// 允许通过促销单定商品特价
		/// </summary>
        [Desc("允许参与促销")]
		[CharBool]
		public bool  AllowPromotionFlag {get; set;}
        /// <summary>
        /// 促销特价
        /// </summary>
        [Desc("促销特价")]
        [Calc]
        public string PromotionPrice { get; set; }
        /// <summary>
        /// 每笔使用限额
        /// </summary>
        [Desc("每笔数量")]
        [Calc]
        public string ThresholdQty { get; set; }

        /// <summary>
        /// Marked Calc like the promotion fields above, so this value is carried on the object and
        /// is not read from or written to an Item column.
        /// </summary>
        [Desc("最小要货数量")]
        [Calc]
        public string MinActualQty { get; set; }

        /// <summary>
        /// Calc field set outside this class; it is held as a string, so any range check against
        /// the minimum quantity has to parse both values first.
        /// </summary>
        [Desc("最大要货数量")]
        [Calc]
        public string MaxActualQty { get; set; }

        /// <summary>
        /// 颜色尺码集合
        /// </summary>
        [Calc]
        public List<ItemColourSize> ItemColourSizeList { get; set; }

        /// <summary>
        /// 颜色Id集合，用逗号暂时分隔的
        /// </summary>
        [Calc]
        public string DColour { get; set; }

        /// <summary>
        /// 尺码Id集合，逗号分隔
        /// </summary>
        [Calc]
        public string DSize { get; set; }

        /// <summary>
        /// 颜色Id
        /// </summary>
        [Desc("颜色编码")]
        public string ColourOptionId { get; set; }

        /// <summary>
        /// Read from the DressColour dictionary row joined on ColourOptionId; it stays null when no
        /// colour is set or the id has no matching row.
        /// </summary>
        [Desc("颜色名称")]
        [Derive("dc.Name")]
        public string ColourOptionName { get; set; }

        /// <summary>
        /// 尺码Id
        /// </summary>
        [Desc("尺寸编码")]
        public string SizeOptionId { get; set; }

        /// <summary>
        /// Read from the DressSize dictionary joined as ds on SizeOptionId, even though its Desc
        /// label is the same as the colour name's.
        /// </summary>
        [Desc("颜色名称")]
        [Derive("ds.Name")]
        public string SizeOptionName { get; set; }

        /// <summary>
        /// 预设毛利率
        /// </summary>
        [Desc("毛利率")]
        [Calc]
        public string RetailPriceRate
        {
            // Gross margin is worked out from the retail price and the purchase price each time it
            // is read, so it never goes stale after either price changes.
            get
            {
                // When there is no positive retail price the result is the plain string "0" with
                // no percent sign, so callers must not assume the value is always a percentage.
                string retailPriceRate = "0";
                // The check avoids dividing by zero and also skips negative retail prices, which
                // would give a misleading margin.
                if (RetailPrice > 0)
                {
                    // The "p2" format multiplies by 100 and keeps two decimals, so retail 10 with
                    // purchase 7.5 gives (10 - 7.5) / 10 = 0.25, shown as "25.00 %" (the spacing
                    // and symbol follow the current culture). A purchase price above retail gives
                    // a negative percentage.
                    retailPriceRate = ((RetailPrice - PurchasePrice) / RetailPrice).ToString("p2");
                }
                // Always a display string, never a number, so it cannot be sorted or summed
                // numerically without parsing it first.
                return retailPriceRate;
            }
            // The setter is empty on purpose: it lets binding or mapping code assign a value
            // without error, and any value assigned is dropped in favour of the computed one.
            set { }
        }

        /// <summary>
        /// 预设预设毛利率
        /// </summary>
        [Desc("预设毛利率")]
        public double DefaultRetailPriceRate { get; set; }

        /// <summary>
        /// 是否管理产品序列号 
        /// </summary>
        [Desc("管理产品序列号")]
        [CharBool]
        public bool SerialNumberFlag { get; set; }


        ///<summary>
        ///是否外卖商品
        ///</summary>
        [Desc("外卖商品")]
        [CharBool]
        public bool EVTATIXFlag { get; set; }

        /// <summary>
        /// 所属经营模板Id
        /// </summary>
        [Desc("所属经营模板编码")]
        [Calc]
        public string ScopeId { get; set; }

        /// <summary>
        /// Calc field carried with the entity only; it has no Item column behind it.
        /// </summary>
        [Calc]
        public string SavePicUrl { get; set; }

        /// <summary>
        /// Calc list that is not loaded by the Item query; it is null unless code outside this
        /// class fills it.
        /// </summary>
        [Calc]
        public List<string> PicUrls { get; set; }

        /// <summary>
        /// 出清商品
        /// </summary>
        [Desc("出清商品")]
        [CharBool]
        public bool ClearoutFlag { get; set; }

        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识")]
        [CharBool]
        public bool BatchMGTFlag { get; set; }

        /// <summary>
        /// Stored through CharBool like the other flags, so the column holds a character flag
        /// rather than a bit.
        /// </summary>
        [Desc("套餐主商品")]
        [CharBool]
        public bool ComboFlag { get; set; }

        /// <summary>
        /// A CharBool flag, stored as a character column and read back as a bool.
        /// </summary>
        [Desc("允许储值卡支付")]
        [CharBool]
        public bool CardPaymentFlag { get; set; }

        /// <summary>
        /// A CharBool flag, mapped the same way as the other Item flags.
        /// </summary>
        [Desc("散装商品")]
        [CharBool]
        public bool BulkItemFlag { get; set; }

        /// <summary>
        /// A single tare value stored as a string column; the ItemTares list further down is a
        /// separate Calc collection and does not fill this field.
        /// </summary>
        [Desc("商品皮重")]
        public string ItemTare { get; set; }

        /// <summary>
        /// A plain int column, so a null in the database cannot be told apart from zero once it is
        /// loaded.
        /// </summary>
        [Desc("外卖最小库存数量")]
        public int EVTATIXLimitStockQty { get; set; }

        /// <summary>
        /// 是否存在电子秤商品条码
        /// </summary>
        [Calc]
        public bool IsExistCloudBarcode { get; set; }

        /// <summary>
        /// 自定义字段值
        /// </summary>
        [Calc]
        public List<CustomProperty> CustomerProData { get; set; }

        /// <summary>
        /// Calc collection that shares its Desc with the ItemTare column but is not persisted with
        /// the Item row.
        /// </summary>
        [Desc("商品皮重")]
        [Calc]
        public List<ItemTare> ItemTares { get; set; }
        /// <summary>
        /// 储存条件
        /// </summary>
        [Desc("储存条件")]
        public string Storage { get; set; }

        /// <summary>
        /// A free-text column stored as given; nothing in this class checks its format.
        /// </summary>
        [Desc("注册/备案号")]
        public string RegisterNo { get; set; }
		#endregion Model
	}
}
