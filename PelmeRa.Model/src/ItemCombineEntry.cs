/*
 * Maps one component line of ItemCombine: the component item, its quantity and a memo, tied to the
 * header through CombineId. The join reads the component from Item as alias b, and its unit from
 * Unit as alias c through b.UnitId. These feed the barcode, names, size, prices and valuation
 * flag. Amount multiplies the quantity by the retail price.
 */
using LanteTec.Model;

using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 组合商品子表实体
    /// </summary>
    [Desc("组合商品子表")]
    [Table("ItemCombineEntry")]
    [JoinTables("  left join Item b on b.Id=a.ItemId left join Unit c on c.Id=b.UnitId")]
    public class ItemCombineEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品编码
        /// </summary>
        [Desc("组合商品编码")]
        public string CombineId
        {
            // Holds the parent ItemCombine Id, the column the header's OneToMany attribute links
            // on.
            get;
            set;
        }

        /// <summary>
        /// 子商品货号
        /// </summary>
        [Desc("子商品编码")]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 子商品数量
        /// </summary>
        [Desc("子商品数量")]
        public double ItemQty
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 子商品国际条码
        /// </summary>
        [Desc("子商品国际条码")]
        [Derive("b.Barcode")]
        public string Barcode
        {
            get;
            set;
        }

        /// <summary>
        /// 子商品名称
        /// </summary>
        [Desc("成分商品名称")]
        [Derive("b.Name")]
        public string Name
        {
            get;
            set;
        }/// <summary>
        /// 子商品名称
        /// </summary>
        [Desc("成分商品名称")]
        [Derive("'['+rtrim(b.id)+']'+rtrim(b.Name)")]
        public string ZName
        {
            // Bracketed label: the trimmed b.id inside square brackets followed by the trimmed
            // b.Name, e.g. [2001]Soap.
            get;
            set;
        }

        /// <summary>
        /// 子商品单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName
        {
            // Reached in two steps, ItemId to b and then b.UnitId to c; a missing item or unit
            // leaves it null.
            get;
            set;
        }

        /// <summary>
        /// 子商品规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size
        {
            get;
            set;
        }

        /// <summary>
        /// 子商品进货价
        /// </summary>
        [Desc("进货价")]
        [Derive("b.PurchasePrice")]
        public double PurchasePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 子商品批发价
        /// </summary>
        [Desc("批发价")]
        [Derive("b.SalesPrice")]
        public double SalesPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("b.RetailPrice")]
        public double RetailPrice
        {
            // This is the price Amount multiplies by ItemQty: 2 units at 3.5 give 7, which is then
            // passed through BaseUtil.VarToFloat. The purchase, sales and member prices play no
            // part in Amount.
            get;
            set;
        }

        /// <summary>
        /// 计价方法
        /// </summary>
        [Derive("b.ValuationFlag")]
        public string ValuationFlag
        {
            // Has no Desc attribute, unlike the other derived fields here.
            get;
            set;
        }

        /// <summary>
        /// 子商品会员价
        /// </summary>
        [Desc("会员价")]
        [Derive("b.VipPrice")]
        public double VipPrice
        {
            // Member price from b; Amount does not use it, since Amount is based on RetailPrice.
            get;
            set;
        }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        [Calc]
        public double Amount { get { return BaseUtil.VarToFloat(this.ItemQty * this.RetailPrice); } }
    }
}
