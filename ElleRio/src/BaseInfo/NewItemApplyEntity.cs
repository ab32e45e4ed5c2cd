/*
 * Holds a request to create a new product, carrying pricing, unit, tax and POS-control fields like
 * ItemEntity, plus display names for referenced codes and approval details. Unlike ItemEntity it
 * has no Func operation code, types its dates as DateTime and several day counts as int, so moving
 * values between the two types needs conversions. Every member is a public auto-property
 * serialized by DataContractSerializer; nothing in the class checks ranges, consistency between an
 * id and its name, or whether required fields are filled. Unset members keep CLR defaults: null
 * strings, zero numbers, false and DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 新商品申请
    /// </summary>
    [DataContract]
    public class NewItemApplyEntity
    {        

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public string FlowId
        {
            // A string here, whereas ItemEntity uses int for FlowId; no format is enforced.
            get;
            set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public string Id
        {
            // The product id is named Id here but ItemId in ItemEntity, so the serialized member
            // names differ between the two contracts.
            get;
            set;
        }

        /// <summary>
        /// 条码
        /// </summary>
        [DataMember]
        public string Barcode
        {
            // Free-form string; nothing checks its length, its digits or its uniqueness against
            // other requests.
            get;
            set;
        }

        /// <summary>
        /// 销售方式
        /// </summary>
        [DataMember]
        public string SellWay
        {
            // The code travels with SellWayName; the class does not keep the two in step, so
            // callers must set both.
            get;
            set;
        }

        /// <summary>
        /// 销售方式名称
        /// </summary>
        [DataMember]
        public string SellWayName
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
        /// 默认商品容积规格
        /// </summary>
        [DataMember]
        public string Size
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
        /// 库存计价单位
        /// </summary>
        [DataMember]
        public string UnitId
        {
            // Stock unit code; UnitName beside it is a separate display string that is not derived
            // from this value.
            get;
            set;
        }

        /// <summary>
        /// 计价单位名称
        /// </summary>
        [DataMember]
        public string UnitName
        {
            get;
            set;
        }

        /// <summary>
        /// 采购计量单位
        /// </summary>
        [DataMember]
        public string PurchaseUnit
        {
            // PurchaseUnit, SalesUnit and DeliveryUnit each pair with a name field and a
            // conversion factor to the stock unit in UnitId.
            get;
            set;
        }

        /// <summary>
        /// 采购计量单位名称
        /// </summary>
        [DataMember]
        public string PurchaseUnitName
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
            // Double with no range check; zero or negative values are accepted as given.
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
        /// 商品计价单位名称
        /// </summary>
        [DataMember]
        public string SalesUnitName
        {
            get;
            set;
        }

        /// <summary>
        /// 售价对库存单位换算因子
        /// </summary>
        [DataMember]
        public double SalesUnitFactor
        {
            // Declared double here but string in ItemEntity, so copying it across requires parsing
            // or formatting.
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
        /// 送货计量单位名称
        /// </summary>
        [DataMember]
        public string DeliveryUnitName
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
            // Same type as the ItemEntity field of this name, so it copies across directly.
            get;
            set;
        }

        /// <summary>
        /// 分类ID
        /// </summary>
        [DataMember]
        public string ItemClsId
        {
            // Class, brand and supplier ids each come with a name string for display; the names
            // are not looked up by this type.
            get;
            set;
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        [DataMember]
        public string ItemClsName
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
        /// 品牌名称
        /// </summary>
        [DataMember]
        public string ItemBrandName
        {
            get;
            set;
        }

        /// <summary>
        /// 主供应商ID
        /// </summary>
        [DataMember]
        public string SupplierId
        {
            // A single supplier field; ItemSupEntity is the type that holds per-supplier rows with
            // a MasterFlag.
            get;
            set;
        }

        /// <summary>
        /// 主供应商名称
        /// </summary>
        [DataMember]
        public string SupplierName
        {
            get;
            set;
        }

        /// <summary>
        /// 库存商品标识
        /// </summary>
        [DataMember]
        public string StockFlag
        {
            // Flag and status codes are kept as strings with no enumeration, so any text is
            // accepted.
            get;
            set;
        }

        /// <summary>
        /// 商品状态
        /// </summary>
        [DataMember]
        public string ItemStatus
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
            // Prices are doubles, so decimal amounts such as 0.1 are held as binary
            // approximations; no rounding is applied here.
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
            // No check ties this to RetailPrice; a minimum above the retail price is accepted.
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
        /// 会员价1
        /// </summary>
        [DataMember]
        public double VipPrice
        {
            // The first member price has no numeric suffix; VipPrice2 to VipPrice5 follow,
            // matching ItemEntity's naming.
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
        /// 采购进项税率
        /// </summary>
        [DataMember]
        public double PurchaseTaxRate
        {
            // Tax rates are plain doubles; the class does not state whether 13 or 0.13 stands for
            // thirteen percent, so callers must agree on the scale.
            get;
            set;
        }

        /// <summary>
        /// 销售销项税率
        /// </summary>
        [DataMember]
        public double SalesTaxRate
        {
            get;
            set;
        }

        /// <summary>
        /// 保质期
        /// </summary>
        [DataMember]
        public int ShelfLife
        {
            // An int here, while ItemEntity keeps ShelfLife as a string; when unset it reads 0.
            get;
            set;
        }

        /// <summary>
        /// 安全陈列天数
        /// </summary>
        [DataMember]
        public int DisPreDays
        {
            // An int here, set against a double in ItemEntity.
            get;
            set;
        }

        /// <summary>
        /// 允许单品调价
        /// </summary>
        [DataMember]
        public string BranchPriceAdjustFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS折扣标志
        /// </summary>
        [DataMember]
        public string POSDiscountFlag
        {
            // The four POS flags are independent strings; nothing orders or combines them.
            get;
            set;
        }

        /// <summary>
        /// POS议价标志
        /// </summary>
        [DataMember]
        public string POSBargainingFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS赠送标志
        /// </summary>
        [DataMember]
        public string POSPresentFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS换货标志
        /// </summary>
        [DataMember]
        public string POSSwapFlag
        {
            get;
            set;
        }

        /// <summary>
        /// POS换货有效天数
        /// </summary>
        [DataMember]
        public int POSSwapDays
        {
            // An int here and a double in ItemEntity; a value of 0 cannot be told apart from an
            // unset field.
            get;
            set;
        }

        /// <summary>
        /// 售价折扣率
        /// </summary>
        [DataMember]
        public double PoolRate
        {
            // No range check; the class does not fix whether a rate is a fraction or a percentage.
            get;
            set;
        }

        /// <summary>
        /// 积分标志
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
            // Kept even when IntegralFlag is off; the two are not linked in code.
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
            // Rate and amount are independent fields; nothing here chooses between them or
            // requires one to be zero.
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
        /// 建档人编号
        /// </summary>
        [DataMember]
        public string OperId
        {
            // Creator id and name travel together; OperName is not derived from OperId.
            get;
            set;
        }

        /// <summary>
        /// 建档人姓名
        /// </summary>
        [DataMember]
        public string OperName
        {
            get;
            set;
        }

        /// <summary>
        /// 建档时间
        /// </summary>
        [DataMember]
        public DateTime OperDate
        {
            // A DateTime cannot be null, so an unset creation time reads as DateTime.MinValue;
            // ItemEntity stores its OperDate as a string instead.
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
        /// 称重方式
        /// </summary>
        [DataMember]
        public string PickUpType
        {
            // Weighing mode code held as free text; ServesItemFlag and ValuationFlag below are
            // likewise unchecked.
            get;
            set;
        }

        /// <summary>
        /// 厨房菜品标识
        /// </summary>
        [DataMember]
        public string ServesItemFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 计价标识
        /// </summary>
        [DataMember]
        public string ValuationFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价可否改变标志
        /// </summary>
        [DataMember]
        public string RetailSetPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 等级品标识
        /// </summary>
        [DataMember]
        public string GradeItemFlag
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
        /// 陈列滞销指数
        /// </summary>
        [DataMember]
        public string DisplayObsoleteFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 审批人编号
        /// </summary>
        [DataMember]
        public string ApproveId
        {
            // Approver id, name, date and flag are separate members; setting ApproveFlag does not
            // fill the others.
            get;
            set;
        }

        /// <summary>
        /// 审批人姓名
        /// </summary>
        [DataMember]
        public string ApproveName
        {
            get;
            set;
        }

        /// <summary>
        /// 审批时间
        /// </summary>
        [DataMember]
        public DateTime ApproveDate
        {
            // An unset approval time reads as DateTime.MinValue, so an unapproved request still
            // carries a date value.
            get;
            set;
        }

        /// <summary>
        /// 审批标志
        /// </summary>
        [DataMember]
        public string ApproveFlag
        {
            // String flag whose values are not defined in this type.
            get;
            set;
        }

        /// <summary>
        /// 标记为新增实体，做修改操作时需赋值，保存新增操作时会验证该参数
        /// </summary>
        [DataMember]
        public bool IsNewEntity
        {
            // A bool that defaults to false, so a payload that omits this member deserializes as
            // not new.
            get;
            set;
        }

    }
}
