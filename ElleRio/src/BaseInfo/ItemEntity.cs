using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 商品
    /// </summary>
    [DataContract]
    public class ItemEntity
    {

        /// <summary>
        /// FlowId is an int here, while ItemPicEntity and ItemTareEntity carry it as a double and
        /// ItemSupEntity as a string, so values copied between these records need a conversion.
        /// </summary>
        [DataMember]
        public int FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 条码
        /// </summary>
        [DataMember]
        public string Barcode
        {
            get;
            set;
        }

        /// <summary>
        /// 助记码
        /// </summary>
        [DataMember]
        public string MnemonicCode
        {
            get;
            set;
        }

        /// <summary>
        /// 副名
        /// </summary>
        [DataMember]
        public string SubName
        {
            get;
            set;
        }

        /// <summary>
        /// 分类ID
        /// </summary>
        [DataMember]
        public string ItemClsId
        {
            get;
            set;
        }

        /// <summary>
        /// 品牌ID
        /// </summary>
        [DataMember]
        public string ItemBrandId
        {
            get;
            set;
        }

        /// <summary>
        /// 库存商品标识 0-库存商品 1-非库存商品
        /// </summary>
        [DataMember]
        public string StockFlag
        {
            // Flags in this record are strings holding codes such as "0" or "1", not bools; a null
            // or any other value matches none of the documented codes.
            get;
            set;
        }

        /// <summary>
        /// 商品状态 0-正常 1-停购 2-停购 3-淘汰
        /// </summary>
        [DataMember]
        public string ItemStatus
        {
            // Per the existing comment, codes 1 and 2 share the same label, so code that tests for
            // one of them alone may treat the other differently.
            get;
            set;
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [DataMember]
        public double RetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 最低零售价
        /// </summary>
        [DataMember]
        public double MinRetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 会员价1
        /// </summary>
        [DataMember]
        public double VipPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 会员价2
        /// </summary>
        [DataMember]
        public double VipPrice2
        {
            get;
            set;
        }

        /// <summary>
        /// 会员价3
        /// </summary>
        [DataMember]
        public double VipPrice3
        {
            get;
            set;
        }

        /// <summary>
        /// 会员价4
        /// </summary>
        [DataMember]
        public double VipPrice4
        {
            get;
            set;
        }

        /// <summary>
        /// 会员价5
        /// </summary>
        [DataMember]
        public double VipPrice5
        {
            get;
            set;
        }

        /// <summary>
        /// POS折扣 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string POSDiscountFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS议价 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string POSBargainingFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS赠送 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string POSPresentFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS换货 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string POSSwapFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 默认容积规格
        /// </summary>
        [DataMember]
        public string Size
        {
            get;
            set;
        }

        /// <summary>
        /// 库存计价单位
        /// </summary>
        [DataMember]
        public string UnitId
        {
            get;
            set;
        }

        /// <summary>
        /// 送货对库存单位换算因子
        /// </summary>
        [DataMember]
        public double DeliveryUnitFactor
        {
            // Factors in this record are plain doubles with no guard; a zero factor makes any
            // division by it yield infinity or NaN rather than throwing.
            get;
            set;
        }

        /// <summary>
        /// 计价标识 0-称重计价 1-固定计价
        /// </summary>
        [DataMember]
        public string ValuationFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 等级品标识 0-否 1-是
        /// </summary>
        [DataMember]
        public string GradeItemFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 父类商品ID
        /// </summary>
        [DataMember]
        public string ParentId
        {
            get;
            set;
        }

        /// <summary>
        /// 称重方式 0-前端称重 1-厨房扫码称重 2-厨房定量称重 3-厨房非定量称重
        /// </summary>
        [DataMember]
        public string PickUpType
        {
            get;
            set;
        }

        /// <summary>
        /// 保质期
        /// </summary>
        [DataMember]
        public string ShelfLife
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价可否改变标志 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string RetailSetPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 功能 0-merge into同步商品信息 1-insert插入商品信息 2-update更新商品信息 3-delete删除商品信息
        /// </summary>
        [DataMember]
        public string Func
        {
            // Func selects the operation the receiver applies to this record: 0 merges, 1 inserts,
            // 2 updates, 3 deletes. The same code set is used by the other BaseInfo records here.
            get;
            set;
        }

        /// <summary>
        /// 厨房菜品标识 0-否 1-是
        /// </summary>
        [DataMember]
        public string ServesItemFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 参与积分标志 0-否 1-是
        /// </summary>
        [DataMember]
        public string IntegralFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 积分值
        /// </summary>
        [DataMember]
        public double IntegralScore
        {
            get;
            set;
        }

        /// <summary>
        /// 新商品标志
        /// </summary>
        [DataMember]
        public double IsNewItem
        {
            // IsNewItem is a double, unlike the string flags around it, so a sender must not put
            // "0" or "1" text here.
            get;
            set;
        }

        /// <summary>
        /// POS打印标志 0-是 1-否
        /// </summary>
        [DataMember]
        public string PosPrintFlag
        {
            // The polarity is reversed from most POS flags here: 0 means print and 1 means do not.
            get;
            set;
        }

        /// <summary>
        /// 序列号标识 0-否 1-是
        /// </summary>
        [DataMember]
        public string SerialNumberFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 采购价
        /// </summary>
        [DataMember]
        public double PurchasePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 送货计量单位
        /// </summary>
        [DataMember]
        public string DeliveryUnit
        {
            get;
            set;
        }

        /// <summary>
        /// 采购对库存单位换算因子
        /// </summary>
        [DataMember]
        public double PurchaseUnitFactor
        {
            get;
            set;
        }

        /// <summary>
        /// 限定单允许下单限制库存标识 0-否 1-是
        /// </summary>
        [DataMember]
        public string EVTATIXFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 陈列滞销指数
        /// </summary>
        [DataMember]
        public string DisplayObsoleteFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 清仓标识 0-否 1-是
        /// </summary>
        [DataMember]
        public string ClearoutFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 储值卡刷卡 0-允许 1-禁止
        /// </summary>
        [DataMember]
        public string CardPaymentFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 售价对库存单位换算因子
        /// </summary>
        [DataMember]
        public string SalesUnitFactor
        {
            // SalesUnitFactor is a string here but a double in NewItemApplyEntity, so copying
            // between the two needs parsing, which fails on empty or non-numeric text.
            get;
            set;
        }

        /// <summary>
        /// 商品计价单位
        /// </summary>
        [DataMember]
        public string SalesUnit
        {
            get;
            set;
        }

        /// <summary>
        /// 散装标识 0-非散装商品 1-散装商品
        /// </summary>
        [DataMember]
        public string BulkItemFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 促销标志 0-参与 1-禁止
        /// </summary>
        [DataMember]
        public string AllowPromotionFlag
        {
            // Here 0 means the item takes part in promotions and 1 forbids it, matching the other
            // allow/forbid flags.
            get;
            set;
        }

        /// <summary>
        /// 预留1
        /// </summary>
        [DataMember]
        public string Property1
        {
            get;
            set;
        }

        /// <summary>
        /// 预留2
        /// </summary>
        [DataMember]
        public string Property2
        {
            get;
            set;
        }

        /// <summary>
        /// 预留3
        /// </summary>
        [DataMember]
        public string Property3
        {
            get;
            set;
        }

        /// <summary>
        /// 预留4
        /// </summary>
        [DataMember]
        public string Property4
        {
            get;
            set;
        }

        /// <summary>
        /// 预留5
        /// </summary>
        [DataMember]
        public string Property5
        {
            get;
            set;
        }

        /// <summary>
        /// 预留6
        /// </summary>
        [DataMember]
        public string Property6
        {
            get;
            set;
        }

        /// <summary>
        /// 初始皮重
        /// </summary>
        [DataMember]
        public string ItemTare
        {
            // The initial tare is kept as text; ItemTareEntity.Weight is also a string, so neither
            // is checked as a number on the wire.
            get;
            set;
        }

        /// <summary>
        /// 批次管理标识
        /// </summary>
        [DataMember]
        public string BatchMGTFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 三方物流商ID
        /// </summary>
        [DataMember]
        public string ThirdPartyID
        {
            get;
            set;
        }

        /// <summary>
        /// 销售方式
        /// </summary>
        [DataMember]
        public string SellWay
        {
            get;
            set;
        }

        /// <summary>
        /// 产地
        /// </summary>
        [DataMember]
        public string ProductPlace
        {
            get;
            set;
        }

        /// <summary>
        /// 商品供应商ID
        /// </summary>
        [DataMember]
        public string SupplierId
        {
            get;
            set;
        }

        /// <summary>
        /// 组合标识
        /// </summary>
        [DataMember]
        public string CombineFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 售价
        /// </summary>
        [DataMember]
        public double SalesPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 出货价
        /// </summary>
        [DataMember]
        public double DeliveryPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 采购单位
        /// </summary>
        [DataMember]
        public string PurchaseUnit
        {
            get;
            set;
        }

        /// <summary>
        /// 进项税率
        /// </summary>
        [DataMember]
        public double PurchaseTaxRate
        {
            get;
            set;
        }

        /// <summary>
        /// 销项税率
        /// </summary>
        [DataMember]
        public double SalesTaxRate
        {
            get;
            set;
        }

        /// <summary>
        /// 允许单品调价 0-否 1-是
        /// </summary>
        [DataMember]
        public string BranchPriceAdjustFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS换货有效天数
        /// </summary>
        [DataMember]
        public double POSSwapDays
        {
            get;
            set;
        }

        /// <summary>
        /// 售价折扣率
        /// </summary>
        [DataMember]
        public double PoolRate
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员提成标志
        /// </summary>
        [DataMember]
        public string AssistantCommissionFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员提成比例
        /// </summary>
        [DataMember]
        public double AssistantCommissionRate
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员提成金额
        /// </summary>
        [DataMember]
        public double AssistantCommissionAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员ID
        /// </summary>
        [DataMember]
        public string OperId
        {
            get;
            set;
        }

        /// <summary>
        /// 操作日期
        /// </summary>
        [DataMember]
        public string OperDate
        {
            // Dates in this record travel as strings, so their format is whatever the sender
            // writes; NewItemApplyEntity uses DateTime for its dates instead.
            get;
            set;
        }

        /// <summary>
        /// 修改操作员
        /// </summary>
        [DataMember]
        public string ModifyOper
        {
            get;
            set;
        }

        /// <summary>
        /// 修改日期
        /// </summary>
        [DataMember]
        public string ModifyDate
        {
            get;
            set;
        }

        /// <summary>
        /// 上次采购价
        /// </summary>
        [DataMember]
        public double LastPurchasePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 上次采购日期
        /// </summary>
        [DataMember]
        public string LastPurchaseDate
        {
            get;
            set;
        }

        /// <summary>
        /// 商品等级
        /// </summary>
        [DataMember]
        public string ItemGrade
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义标志1
        /// </summary>
        [DataMember]
        public string Flag1
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义标志2
        /// </summary>
        [DataMember]
        public string Flag2
        {
            get;
            set;
        }

        /// <summary>
        /// 自定义标志3
        /// </summary>
        [DataMember]
        public string Flag3
        {
            get;
            set;
        }

        /// <summary>
        /// 安全陈列天数
        /// </summary>
        [DataMember]
        public double DisPreDays
        {
            get;
            set;
        }

        /// <summary>
        /// 颜色选项
        /// </summary>
        [DataMember]
        public string ColourOptionId
        {
            get;
            set;
        }

        /// <summary>
        /// 尺码选项
        /// </summary>
        [DataMember]
        public string SizeOptionId
        {
            get;
            set;
        }

        /// <summary>
        /// 选项字典ID
        /// </summary>
        [DataMember]
        public string DictionaryId
        {
            get;
            set;
        }

        /// <summary>
        /// 默认零售价比例
        /// </summary>
        [DataMember]
        public double DefaultRetailPriceRate
        {
            get;
            set;
        }

        /// <summary>
        /// 下单限制下单库存
        /// </summary>
        [DataMember]
        public double EVTATIXLimitStockQty
        {
            get;
            set;
        }

        /// <summary>
        /// 套餐标志 0-否 1-是
        /// </summary>
        [DataMember]
        public string ComboFlag
        {
            get;
            set;
        }
    }
}
