/*
 * Detail row of an automatic price-adjustment rule, linked to its header by SheetId and ordered by
 * Sequence. Each row names an item or barcode, a price option code, an operator code (CalSymbol),
 * a NumberValue, a rounding code and a decimal-place code. The Derive expressions turn each code
 * into display text in SQL; for example, DecimalPlace '3' shows '2', and Rounding '3' shows
 * '固定为9'. A code outside the listed cases yields NULL text. ItemName comes from the
 * ItemBarcodeUnit match on both ItemId and Barcode. If that match gives a NULL barcode name, the
 * item's own name is used. If the barcode name is blank, the item name is shown with the unit name
 * in brackets. Otherwise the barcode name is shown as it is.
 */
using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 自动调价规则单主表子表
    /// </summary>   
    [Desc("自动调价规则单主表子表")]
    [Table("AutoPriceAdjustEntry")]
    [JoinTables("left join Item b on b.Id = a.ItemId" +
                "\r\n                  left join Unit c on c.Id = b.UnitId" +
                "\r\n                  left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode")]
    public class AutoPriceAdjustEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 排序
        /// </summary>    
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>     
        [Derive("case when rtrim(e.BarcodeName) is null then b.Name" +
                "\r\n\t\t\t\t\t    else case when rtrim(e.BarcodeName) = ''" +
                "\r\n\t\t\t\t\t\t\t    then b.Name + '('+c.Name+')'" +
                "\r\n\t\t\t\t\t\t\t    else e.BarcodeName" +
                "\r\n\t\t\t\t\t\t    end" +
                "\r\n\t\t\t\t    end")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 价格选项
        /// </summary>
        [Desc("价格选项")]
        public string PriceOptions { get; set; }
        /// <summary>
        /// 价格选项
        /// </summary>
        [Desc("运算符号")]
        [Derive("case PriceOptions when '1' then '档案进价'" +
                "\r\n                                    when '2' then '零售价'" +
                "\r\n                                    when '3' then '档案配送价'" +
                "\r\n                                    when '4' then '批发价' " +
                "\r\n                                    when '5' then '会员价' " +
                "\r\n                                    when '6' then '会员价一' " +
                "\r\n                                    when '7' then '会员价二'" +
                "\r\n                                    when '8' then '会员价三' " +
                "\r\n                                    when '9' then '会员价四'" +
                "\r\n\t\t\t\t    end")]
        public string PriceOptionsName { get; set; }
        /// <summary>
        /// 基准价格
        /// </summary>
        [Desc("基准价格")]
        [Calc]
        public string PriceBase
        {
            // PriceBase is computed and not stored, so it has no column behind it.
            get
            {
                // The same text is returned for every row, whatever the row's PriceOptions value
                // is.
                return "档案进价";
            }
        }

        /// <summary>
        /// 运算符号
        /// </summary>
        [Desc("运算符号")]
        public string CalSymbol { get; set; }
        /// <summary>
        /// 运算符号
        /// </summary>
        [Desc("运算符号")]
        [Derive("case CalSymbol when '1' then '+'" +
                "\r\n                                 when '2' then '-'" +
                "\r\n                                 when '3' then '*'" +
                "\r\n                                 when '4' then '/' " +
                "\r\n\t\t\t\t    end")]
        public string CalSymbolName { get; set; }

        /// <summary>
        /// 数值
        /// </summary>
        [Desc("数值")]
        public double NumberValue { get; set; }
   
        /// <summary>
        /// 处理方式
        /// </summary>
        [Desc("位数处理方式")]
        public string Rounding { get; set; }

        /// <summary>
        /// 处理方式
        /// </summary>
        [Desc("位数处理方式")]
        [Derive("case Rounding when '1' then '四舍五入'" +
                "\r\n                                when '2' then '固定为8'" +
                "\r\n                                when '3' then '固定为9'" +
                "\r\n\t\t\t\t    end")]
        public string RoundingName { get; set; }

        /// <summary>
        /// 小数位数
        /// </summary>
        [Desc("小数位数")]
        public string DecimalPlace { get; set; }

        /// <summary>
        /// 小数位数
        /// </summary>
        [Desc("小数位")]
        [Derive("case DecimalPlace when '1' then '0'" +
                "\r\n                                    when '2' then '1'" +
                "\r\n                                    when '3' then '2'" +
                "\r\n\t\t\t\t    end")]
        public string DecimalPlaceName { get; set; }
    }

}
