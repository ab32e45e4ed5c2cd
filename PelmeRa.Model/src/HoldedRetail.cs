/*
 * Maps a held retail sale. HoldedRetail is the header row of table HoldedRetail and
 * HoldedRetailEntry is one item line of table HoldedRetailEntry; both are Entity subclasses
 * described only through attributes. The header left-joins Branch as b for its branch name and is
 * ordered by OperDate descending. Each line left-joins Item as b, the item's Unit as c and
 * Operator as d for the assistant. Lines belong to a header through their SheetId column, which
 * the header's OneToMany("SheetId") attribute names, and are reached through Details. No member
 * computes a value: prices, amounts and flags are carried as given.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 零售挂单类
    /// </summary>
    [Desc("零售挂单")]
    [Table("HoldedRetail")]
    [JoinTables(" left join Branch b on b.Id = a.BranchId")]
    [OrderBy(" a.OperDate desc ")]
    public class HoldedRetail : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK()]
        [Desc("单据编号")]
        public string Id
        {
            // Primary key of the header; each line points back to it through
            // HoldedRetailEntry.SheetId.
            get;
            set;
        }

        /// <summary>
        /// 挂单号
        /// </summary>
        [Desc("挂单号")]
        public string HoldNo
        {
            // Kept apart from Id; nothing in this class generates or checks either number.
            get;
            set;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName
        {
            // Filled from the expression b.Name, where b is the Branch row left-joined on
            // a.BranchId; with no matching branch the joined name is null.
            get;
            set;
        }

        /// <summary>
        /// 收银方式
        /// </summary>
        [Desc("收银方式")]
        public string SellWay
        {
            get;
            set;
        }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId
        {
            get;
            set;
        }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount
        {
            get;
            set;
        }

        /// <summary>
        /// 班次
        /// </summary>
        [Desc("班次")]
        public string ShiftId
        {
            get;
            set;
        }

        /// <summary>
        /// 会员打折
        /// </summary>
        [Desc("会员折扣率")]
        public double VipItemDiscount
        {
            // Stored as a plain double; this class sets no range for the rate.
            get;
            set;
        }

        /// <summary>
        /// 交易日期
        /// </summary>
        [Desc("交易日期")]
        public string BusinessDate
        {
            // Held as a string, unlike OperDate which is a DateTime, so no date format is enforced
            // here.
            get;
            set;
        }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [Desc("会员卡Id")]
        public string VipId
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人编码")]
        public string OperId
        {
            get;
            set;
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate
        {
            get;
            set;
        }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId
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
        /// 明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<HoldedRetailEntry> Details
        {
            // Returns the children registered under the key "Details", which matches this
            // property's name. Unlike TransferOut.Details there is no setter, so the list cannot
            // be replaced through this property.
            get { return this.GetChildren<HoldedRetailEntry>("Details"); }
        }

    }

    /// <summary>
    /// 挂单明细类
    /// </summary>
    [Table("HoldedRetailEntry")]
    [JoinTables(
        @" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join Operator d on d.Id = a.AssistantId")]
    public class HoldedRetailEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            // The line's primary key is a double of its own, not the header Id; Sequence gives the
            // line's position separately.
            get;
            set;
        }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId
        {
            // Its Derive expression names the entry's own column a.SheetId, the same column the
            // header's OneToMany attribute uses to collect lines.
            get;
            set;
        }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence
        {
            get;
            set;
        }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName
        {
            // Name, barcode and class all come from the Item row b left-joined on a.ItemId, so
            // with no matching item they are null.
            get;
            set;
        }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类别
        /// </summary>
        [Desc("商品类别")]
        [Derive("b.ItemClsId")]
        public string ItemClsId
        {
            get;
            set;
        }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId
        {
            // Taken from the item row (b.UnitId) rather than from a column of the entry; UnitName
            // below reads Unit c, which is joined on that same b.UnitId.
            get;
            set;
        }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName
        {
            get;
            set;
        }

        /// <summary>
        /// 单据数量
        /// </summary>
        [Desc("数量")]
        public double ActualQty
        {
            get;
            set;
        }

        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public double OriginalPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 售价
        /// </summary>
        [Desc("售价")]
        public double ActualPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 结算前售价
        /// </summary>
        [Desc("结算前售价")]
        public double PriceBeforeCheckOut
        {
            get;
            set;
        }

        /// <summary>
        /// 最低零售价
        /// </summary>
        [Desc("最低零售价")]
        public double MinRetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt
        {
            // Stored as given; nothing in this class recomputes it from ActualQty and ActualPrice.
            get;
            set;
        }
        
        /// <summary>
        /// 营业员编号
        /// </summary>
        [Desc("营业员编号")]
        public string AssistantId
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员
        /// </summary>
        [Desc("营业员")]
        [Derive("d.Name")]
        public string AssistantName
        {
            // Comes from the Operator table (alias d) joined on a.AssistantId, not from the
            // Assistant entity.
            get;
            set;
        }

        /// <summary>
        /// 促销标识
        /// </summary>
        [Desc("特价标志")]
        public string PromotionFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate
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
        /// 促销类型
        /// </summary>
        [Desc("促销类型")]
        public string PromotionType
        {
            get;
            set;
        }

        /// <summary>
        /// 前台折扣
        /// </summary>
        [Desc("前台折扣")]
        public string POSDiscountFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 前台议价
        /// </summary>
        [Desc("前台议价")]
        public string POSBargainingFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 会员折扣计算标志
        /// </summary>
        [Desc("会员折扣计算标志")]
        public string DoVipDiscountFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 会员折扣标志
        /// </summary>
        [Desc("会员折上折标识")]
        public string VipDiscountFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 赠品标志
        /// </summary>
        [Desc("赠品标识")]
        public string PGFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 提货方式
        /// </summary>
        [Desc("提货方式")]
        public string PickUpType
        {
            get;
            set;
        }

        /// <summary>
        /// 促销状态
        /// </summary>
        [Desc("促销状态")]
        public string ItemPriceStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 促销单据编码
        /// </summary>
        [Desc("促销单据")]
        public string PromotionSheet
        {
            get;
            set;
        }

        /// <summary>
        /// 前台赠送标志
        /// </summary>
        [Desc("前台赠送标志")]
        [Derive("b.POSPresentFlag")]
        public string POSPresentFlag
        {
            // This flag and the four derived members after it come from the Item row b rather than
            // from the entry's own columns.
            get;
            set;
        }

        /// <summary>
        /// 前台退货标志
        /// </summary>
        [Desc("前台退货标志")]
        [Derive("b.POSSwapFlag")]
        public string POSSwapFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 允许前台定价标志
        /// </summary>
        [Desc("允许前台定价的")]
        [Derive("b.RetailSetPriceFlag")]
        public string RetailSetPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品编码
        /// </summary>
        [Desc("父商品编码")]
        [Derive("b.ParentId")]
        public string ParentId
        {
            get;
            set;
        }

        /// <summary>
        /// 品牌编码
        /// </summary>
        [Desc("品牌编码")]
        [Derive("b.ItemBrandId")]
        public string ItemBrandId
        {
            get;
            set;
        }
    }
}
