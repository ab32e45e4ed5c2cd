using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace JalnoVo
{
    /// <summary>
    /// Product record mixing fields and properties; the serializer treats both alike, but data
    /// binding sees only the properties.
    /// </summary>
    public class Item
    {
        public string SubName;      //简称
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string MnemonicCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }

        public string ItemSize;//商品规格     
        public string DeliverySize;//配送规格
        public string PurchaseSize;//采购规格
        public string SalesSize;//销售规格
        public string UnitId;//商品单位ID
        public string UnitName;//商品单位名称
        public string ItemClsId;//商品类别ID
        public string ItemClsName;//商品类别名称
        public string ParentId;//商品父类别ID
        public string ItemBrandId;//商品品牌ID
        public string ItemBrandName;//商品品牌名称
        public string StockFlag;//库存管理标识
        public string ItemStatus;//商品状态
        /// <summary>
        /// Despite the name, ItemSellprice is documented as the purchase-in price.
        /// </summary>
        public double ItemSellprice;//进货价
        public double ItemQty;//进货量
        public double ItemAmt;//成本金额
        /// <summary>
        /// MinRetailPrice is described as the item's actual price, not as a lower bound.
        /// </summary>
        public double MinRetailPrice;//商品实际价格
        public double PurchasePrice;//采购价
        public string POSDiscountFlag;//POS机折扣标识
        public string POSBargainingFlag;//POS机议价标识
        public string POSPresentFlag;//POS机赠送标识
        public string POSSwapFlag;//POS机抵换标识
        public string ValuationFlag;//称重计价标识
        public string ParentValuationFlag;//父商品称重计价标识
        public double ActualWeight;
        /// <summary>
        /// When true, the item cannot be sold until a weight is entered.
        /// </summary>
        public bool FreshNeedWeighing;//生鲜商品必须输入重量才能销售
        /// <summary>
        /// 商品授权等级,0O0O0为特  高  中  低无权限
        /// </summary>
        public string PickUpType;

        /// <summary>
        /// 生鲜保质期
        /// </summary>
        public string ShelfLife;
        public string AssistantId;//导购员ID
        public string AssistantName;//导购员名称
        public string RetailSetPriceFlag;//时价商品
        public bool IsFresh;
        /// <summary>
        /// Flag for the 18-digit price barcode format.
        /// </summary>
        public bool Is_18_CodePrice;
        public string ServesItemFlag;//服务商品
        public string Memo;//备注
        public double ItemIntegral;

        /// <summary>
        /// 分店价
        /// </summary>
        public double BranchPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public double RetailPrice { get; set; }

        /// <summary>
        /// 时价
        /// </summary>
        public double RetailSetPrice { get; set; }

        /// <summary>
        /// Vip商品价
        /// </summary>
        public double ViplPrice { get; set; }
        /// <summary>
        /// Vip商品价2
        /// </summary>
        public double ViplPrice2 { get; set; }
        /// <summary>
        /// Vip商品价3
        /// </summary>
        public double ViplPrice3 { get; set; }
        /// <summary>
        /// Vip商品价4
        /// </summary>
        public double ViplPrice4 { get; set; }
        /// <summary>
        /// Vip商品价5
        /// </summary>
        public double ViplPrice5 { get; set; }

        /// <summary>
        /// 积分标志
        /// </summary>
        public string IntegralFlag { get; set; }
        /// <summary>
        /// 积分标准
        /// </summary>
        public double IntegralScore { get; set; }

        /// <summary>
        /// 输入值
        /// </summary>
        public string InputValue { get; set; }

        /// <summary>
        /// 输入单价
        /// </summary>
        public string InputPrice { get; set; }

        /// <summary>
        /// 绑定促销单
        /// </summary>
        public string promotionsheet { get; set; }

        /// <summary>
        /// 满赠满券单后返回绑定促销单
        /// </summary>
        public string AllPromotionSheet { get; set; }


        /// <summary>
        /// 是否是新商品
        /// </summary>
        public string IsNewItem { get; set; }

        /// <summary>
        /// 商品功能
        /// 0电子秤商品，1小票商品
        /// </summary>
        public string Func { get; set; }

        /// <summary>
        /// 是否要打印价格标签，服务器的商品数据中没有指定的数据项
        /// </summary>
        public string PosPrintFlag { get; set; }

        /// <summary>
        /// 序列号标识
        /// </summary>
        public string SerialNumberFlag { get; set; }

        /// <summary>
        /// 配送单位
        /// </summary>
        public string DeliveryUnit { get; set; }

        /// <summary>
        /// 配送单位名称
        /// </summary>
        public string DeliveryUnitName { get; set; }


        /// <summary>
        /// 销售单位
        /// </summary>
        public string SalesUnit { get; set; }

        /// <summary>
        /// 销售单位名称
        /// </summary>
        public string SalesUnitName { get; set; }


        /// <summary>
        /// 销售单价
        /// </summary>
        public double SalesPrice { get; set; }

        //是商品小条码规格的值
        public bool IsItemBarcodeUnit { get; set; }

        /// <summary>
        /// 条码单位换算系数
        /// </summary>
        public double UnitFactor { get; set; }
        /// <summary>
        /// Flags in this class are strings; compare exact text.
        /// </summary>
        public string DisplayObsoleteFlag { get; set; }
        public bool IsUseCount { get; set; }
        public double NotCountPrice { get; set; }

        /// <summary>
        /// 商品是否处理结业
        /// </summary>
        public string ClearoutFlag { get; set; }

        /// <summary>
        /// 商品是否处理支付
        /// </summary>
        public string CardPaymentFlag { get; set; }
        /// <summary>
        /// Stored line subtotal; it is not recomputed from price and quantity here.
        /// </summary>
        public double SubAmt { get; set; }
        public string BulkItemFlag { get; set; }
        public string AllowPromotionFlag { get; set; }
        /// <summary>
        /// 包装物重量 kg
        /// </summary>
        public double ItemTare { get; set; }

        /// <summary>
        /// 需要登记序列号
        /// </summary>
        public string BatchMGTFlag { get; set; }

        /// <summary>
        /// 商品在小票中的显示状态
        /// 线上系统-线下系统 -》商品授权管理维度表增加字段 商品可销售数量
        /// 目的是控制，商品为小票数量保持一致
        /// 默认为出错状态
        /// 0表示将要退换货的学票已包含此数量，数量为0不可以继续退换货。数量为其他还可以继续退换货
        /// </summary>
        public double ItemStorSaleQty { get; set; }

        /// <summary>
        /// 商品套餐属性，属于套餐商品还是普通商品
        /// </summary>
        public string ComboFlag { get; set; }

        /// <summary>
        /// 商品套餐Id
        /// </summary>
        public string ComboId { get; set; }

        /// <summary>
        /// 套餐有序集合中Id
        /// </summary>
        public int ComboSeqNum { get; set; }

        /// <summary>
        /// 主条码在套餐中的索引值
        /// 经测试，发现主条码，并不在套餐中，原因是因为，主条码和套餐的某个商品小条码是对应的。
        /// 主货号如果销售，默认为第一个；第二个为第一个主条码小条码对应的商品，第三个为第二个主条码小条码对应的商品
        /// </summary>
        public int ComboIndex { get; set; }

        /// <summary>
        /// Defaults to false, so returns are disallowed unless it is set.
        /// </summary>
        public bool ReturnByPrimary = false;//是否允许退货

    }

}
