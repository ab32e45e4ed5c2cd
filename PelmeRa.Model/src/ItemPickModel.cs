using System;
using LanteTec.Model;

namespace PelmeRa.Model 
{
	///<summary>
	///商品选择
	///</summary>
	public class ItemPickModel : Entity
	{
        /// <summary>
        /// A flat picker row that repeats many Item fields without any Table, Join or Derive
        /// attributes, so every name field here must be filled by whoever builds the model.
        /// </summary>
        public ItemPickModel() { }

		#region Model
        /// <summary>
        /// Not present on Item; it is set by the code that fills the picker, and this class does
        /// not say what it is or how it is filled.
        /// </summary>
        public string FlowId { get; set; }
		/// <summary>
		/// 商品编码
		/// </summary>
		public string  Id {get; set;}
		/// <summary>
		/// 国际条码
		/// </summary>
		public string  Barcode {get; set;}
		/// <summary>
        /// 商品经营方式 从字典表里的获取
		/// </summary>
		public string  SellWay {get; set;}
		/// <summary>
		/// 商品名称
		/// </summary>
		public string  Name {get; set;}
		/// <summary>
		/// 助记码
		/// </summary>
		public string  MnemonicCode {get; set;}
		/// <summary>
		/// 商品简称
		/// </summary>
		public string  SubName {get; set;}
		/// <summary>
		/// 规格
		/// </summary>
		public string  Size {get; set;}
		/// <summary>
		/// 产地
		/// </summary>
		public string  ProductPlace {get; set;}
		/// <summary>
		/// 单位编码
		/// </summary>
		public string  UnitId {get; set;}
		/// <summary>
		/// 采购单位
		/// </summary>
		public string  PurchaseUnit {get; set;}
        /// <summary>
        /// 采购单位名称
        /// </summary>
        public string PurchaseUnitName { get; set; }
		/// <summary>
		/// 采购规格
		/// </summary>
		public double  PurchaseUnitFactor {get; set;}
		/// <summary>
		/// 批发单位
		/// </summary>
		public string  SalesUnit {get; set;}
        /// <summary>
        /// Has no Derive here, unlike Item.SalesUnitName, so it stays null unless the query or the
        /// caller sets it.
        /// </summary>
        public string SalesUnitName { get; set; }
		/// <summary>
		/// 批发规格
		/// </summary>
		public double  SalesUnitFactor {get; set;}
		/// <summary>
		/// 配送单位
		/// </summary>
        public string DeliveryUnit { get; set; }
        /// <summary>
        /// Has to be filled by the caller because there is no join on this model.
        /// </summary>
        public string DeliveryUnitName { get; set; }
		/// <summary>
		/// 配送规格
		/// </summary>
		public double  DeliveryUnitFactor {get; set;}
		/// <summary>
		/// 商品类别编码
		/// </summary>
		public string  ItemClsId {get; set;}
		/// <summary>
		/// 品牌编码
		/// </summary>
		public string  ItemBrandId {get; set;}
        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandName { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        public string ItemClsName { get; set; }
		/// <summary>
		/// 供应商编码  从客户档案里获取
		/// </summary>
		public string  SupplierId {get; set;}
		/// <summary>
		/// 管理库存标志  1-管理，0-不管理
		/// </summary>
		public bool  StockFlag {get; set;}
		/// <summary>
		/// 商品状态 0正常 1预淘汰 2淘汰 
		/// </summary>
		public string  ItemStatus {get; set;}
		/// <summary>
		/// 进货价
		/// </summary>
		public double  PurchasePrice {get; set;}
        /// <summary>
        /// 批发价
        /// </summary>
		public double  SalesPrice {get; set;}
		/// <summary>
		/// 零售价
		/// </summary>
		public double  RetailPrice {get; set;}
        /// <summary>
        /// 最低售价
        /// </summary>
        public double MinRetailPrice { get; set; }
		/// <summary>
		/// 配送价
		/// </summary>
		public double  DeliveryPrice {get; set;}
		/// <summary>
		/// 会员价
		/// </summary>
		public double  VipPrice {get; set;}
        /// <summary>
        /// 会员价1
        /// </summary>
        public double VipPrice2 { get; set; }
        /// <summary>
        /// 会员价2
        /// </summary>
        public double VipPrice3 { get; set; }
        /// <summary>
        /// 会员价3
        /// </summary>
        public double VipPrice4 { get; set; }
        /// <summary>
        /// 会员价4
        /// </summary>
        public double VipPrice5 { get; set; }
		/// <summary>
		/// 进项税
		/// </summary>
		public double  PurchaseTaxRate {get; set;}
		/// <summary>
		/// 销项税
		/// </summary>
		public double  SalesTaxRate {get; set;}
		/// <summary>
		/// 保质天数
		/// </summary>
		public int  ShelfLife {get; set;}
		/// <summary>
		/// 失效预警天数
		/// </summary>
		public int  DisPreDays {get; set;}
		/// <summary>
		/// 门店调价标志  1-允许，0-不允许
		/// 
		/// </summary>
		public bool  BranchPriceAdjustFlag {get; set;}
		/// <summary>
		/// 前台折扣标志 0-不允许,1-允许
		/// </summary>
		public bool  POSDiscountFlag {get; set;}
		/// <summary>
		/// 前台议价标志 0-不允许,1-允许
		/// </summary>
		public bool  POSBargainingFlag {get; set;}
		/// <summary>
		/// 前台赠送标志  0-不允许,1-允许
		/// </summary>
		public bool POSPresentFlag {get; set;}
		/// <summary>
		/// 前台退换货标志  0-不允许,1-允许
		/// </summary>
		public bool  POSSwapFlag {get; set;}
		/// <summary>
		/// 退换货天数
		/// </summary>
		public int  POSSwapDays {get; set;}
		/// <summary>
		/// 联营扣率
		/// </summary>
		public string  PoolRate {get; set;}
		/// <summary>
		/// 积分标志
		/// </summary>
		public bool  IntegralFlag {get; set;}
		/// <summary>
		/// 积分金额  0表示与零售价相等
		/// </summary>
		public double  IntegralScore {get; set;}
		/// <summary>
		/// 营业员提成方式  0:金额 1: 比例
		/// </summary>
		public string  AssistantCommissionFlag {get; set;}
		/// <summary>
		/// 营业员提成比例
		/// </summary>
		public double  AssistantCommissionRate {get; set;}
		/// <summary>
		/// 营业员提成金额
		/// </summary>
		public double  AssistantCommissionAmt {get; set;}
		/// <summary>
		/// 创建人
		/// </summary>
		public string  OperId {get; set;}
		/// <summary>
		/// 创建日期
		/// </summary>
		public DateTime  OperDate {get; set;}
		/// <summary>
		/// 修改人
		/// </summary>
		public string  ModifyOper {get; set;}
		/// <summary>
		/// 修改日期
		/// </summary>
		public DateTime  ModifyDate {get; set;}
		/// <summary>
		/// 进货价
		/// </summary>
		public double  LastPurchasePrice {get; set;}
		/// <summary>
		/// 进价日期
		/// </summary>
		public DateTime  LastPurchaseDate {get; set;}
		/// <summary>
		/// 商品等级
		/// </summary>
		public string  ItemGrade {get; set;}
        /// <summary>
        /// 保留属性6
        /// </summary>
        public string Property6 { get; set; }
		/// <summary>
		/// 第三方总部商品；
		///与我们系统商品表关联；
		/// </summary>
		public string  ThirdPartyID {get; set;}
		/// <summary>
		/// 0-实物；1-电子券(自提)；2-电子券(物流)
		/// </summary>
		public string  PickUpType {get; set;}
		/// <summary>
		/// 服务类商品标志，服务类商品不能进销存，只能收款
		/// </summary>
		public bool  ServesItemFlag {get; set;}
		/// <summary>
		/// 计价方式 0-普通；1-计重；2-计件。
		/// </summary>
		public string  ValuationFlag {get; set;}
		/// <summary>
		/// 允许前台定每款商品的价格......
		/// </summary>
		public bool  RetailSetPriceFlag {get; set;}
		/// <summary>
		/// 等级商品是一种特殊商品，不管库，不进货，只用于收取金额；
		////必须有父商品；
		/// GradeItemFlag=1
		/// </summary>
		public bool  GradeItemFlag {get; set;}
		/// <summary>
		/// 父商品编码
		/// </summary>
		public string  ParentId {get; set;}
		/// <summary>
		/// 备注
		/// </summary>
		public string  Memo {get; set;}
		/// <summary>
		/// 隐藏 1-要,0-不要
		/// </summary>
		public bool  DisplayObsoleteFlag {get; set;}
		/// <summary>
		/// 允许前台打印标签  0-不允许，1-允许
		/// </summary>
		public bool  PosPrintFlag {get; set;}
		/// <summary>
		/// 允许通过促销单定商品特价
		/// </summary>
		public bool  AllowPromotionFlag {get; set;}
        /// <summary>
        /// 促销特价
        /// </summary>
        public string PromotionPrice { get; set; }
        /// <summary>
        /// 每笔使用限额
        /// </summary>
        public string ThresholdQty { get; set; }

        /// <summary>
        /// Kept as a string to match Item.MinActualQty, so values copied between the two need no
        /// conversion.
        /// </summary>
        public string MinActualQty { get; set; }

        /// <summary>
        /// String to match Item.MaxActualQty; compare the two only after parsing them as numbers.
        /// </summary>
        public string MaxActualQty { get; set; }

        /// <summary>
        /// 颜色Id
        /// </summary>
        public string ColourOptionId { get; set; }

        /// <summary>
        /// 尺码Id
        /// </summary>
        public string SizeOptionId { get; set; }

        /// <summary>
        /// 是否管理产品序列号 
        /// </summary>
        public bool SerialNumberFlag { get; set; }
        ///<summary>
        ///是否外卖商品
        ///</summary>
        public bool EVTATIXFlag { get; set; }

        /// <summary>
        /// 出清商品
        /// </summary>
        public bool ClearoutFlag { get; set; }

        ///<summary>
        ///批次管理标识
        ///</summary>
        public bool BatchMGTFlag { get; set; }

        /// <summary>
        /// A plain bool here without CharBool, unlike on Item, so any mapping of this model does
        /// not get the character-flag handling.
        /// </summary>
        public bool CardPaymentFlag { get; set; }

        /// <summary>
        /// Plain bool with no CharBool attribute, unlike the matching flag on Item.
        /// </summary>
        public bool BulkItemFlag { get; set; }

        /// <summary>
        /// String, the same as the Item.ItemTare column, so it can be copied across as it is.
        /// </summary>
        public string ItemTare { get; set; }
		#endregion Model
	}
}
