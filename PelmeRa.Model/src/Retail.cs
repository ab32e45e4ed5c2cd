/*
 * Maps a retail sheet (RetailM, table Retail) together with its item lines (RetailEntry), its
 * payment lines (RetailPay) and other child lists. The line, payment and customer lists are keyed
 * to the sheet on SheetId, and the indent and delivery-note lists on VoucherId. Each line's
 * display fields come from SQL expressions over its joins, which choose between barcode-unit data
 * and the item master. Each payment takes its names from Payment, the Sellway dictionary and
 * Currency. Sheets are listed newest first by OperDate.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 零售单
    /// </summary>
    [DescAttribute("零售单")]
    [TableAttribute("Retail")]
    [UserFilterAttribute("a.BranchId")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId
                   left join Dict:Sellway c on c.Id = a.Sellway 
                   left join Operator d on d.Id=a.OperId
                   left join Branch e on e.Id = a.OperBranchId
                   left join Vip f on f.Id = a.VipId")]
    [OrderBy(" a.OperDate desc ")]
    public class RetailM : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [DescAttribute("单据编号")]
        public string Id { get; set; }

        [DescAttribute("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// This is the column named in the class's UserFilterAttribute, and it is joined as b for
        /// BranchName. OperBranchId is a separate branch, joined as e.
        /// </summary>
        [DescAttribute("机构编码")]
        public string BranchId { get; set; }

        [DescAttribute("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [DescAttribute("销售方式")]
        public string Sellway { get; set; }

        [DescAttribute("销售方式")]
        [Derive("c.Name")]
        public string SellwayName { get; set; }

        [DescAttribute("原始单号")]
        public string VoucherId { get; set; }

        [DescAttribute("单据金额")]
        public double Amount { get; set; }

        [DescAttribute("单据积分金额")]
        public double SheetIntegralAmt { get; set; }

        [DescAttribute("班次")]
        public string ShiftId { get; set; }

        [DescAttribute("交易日期")]
        public string BusinessDate { get; set; }

        [DescAttribute("会员卡号")]
        public string VipId { get; set; }

        [DescAttribute("会员姓名")]
        [Derive("f.Name")]
        public string VipName { get; set; }

        [DescAttribute("制单人编码")]
        public string OperId { get; set; }

        [DescAttribute("制单人")]
        [Derive("d.Name")]
        public string OperName { get; set; }

        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }

        [DescAttribute("制单机构")]
        public string OperBranchId { get; set; }

        [DescAttribute("制单机构")]
        [Derive("e.Name")]
        public string OperBranchName { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("收银机号")]
        public string PosId { get; set; }

        [DescAttribute("商品单号")]
        public string BusinessOrderNo { get; set; }

        [DescAttribute("会员所得积分")]
        public Double EarnedReward { get; set; }

        [DescAttribute("网上商城单号")]
        public string O2oOrderno { get; set; }

        [DescAttribute("零售单唯一标识码")]
        public string UniquenessStr { get; set; }

        [DescAttribute("有数配送方式")]
        public string YSshippingType { get; set; }

        /// <summary>
        /// Get-only: each read calls the inherited GetChildren with the text "Details", which
        /// equals the property name. Every child list here follows the same pattern, so the string
        /// and the property name must be renamed together.
        /// </summary>
        [OneToMany("SheetId")]
        public List<RetailEntry> Details
        {
            get
            {
                return this.GetChildren<RetailEntry>("Details");
            }
        }

        [OneToMany("SheetId")]
        public List<RetailPay> Details2
        {
            get
            {
                return this.GetChildren<RetailPay>("Details2");
            }
        }

        /// <summary>
        /// DetailsIndent and DetailsNote use VoucherId as their OneToMany key. The line, payment
        /// and customer lists use SheetId.
        /// </summary>
        [OneToMany("VoucherId")]
        public List<RetailIndent> DetailsIndent
        {
            get
            {
                return this.GetChildren<RetailIndent>("DetailsIndent");
            }
        }

        [OneToMany("VoucherId")]
        public List<DeliveryNote> DetailsNote
        {
            get
            {
                return this.GetChildren<DeliveryNote>("DetailsNote");
            }
        }

        [OneToMany("SheetId")]
        public List<RetailCustomer> DetailsCustomer
        {
            get
            {
                return this.GetChildren<RetailCustomer>("DetailsCustomer");
            }
        }
    }

    /// <summary>
    /// 零售单子表
    /// </summary>
    [DescAttribute("零售单子表")]
    [TableAttribute("RetailEntry")]
    [JoinTables(@" left join Retail r on r.Id = a.sheetId
                   left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join Operator d on d.Id = a.AssistantId
                   left join Dict:PickUpType type on type.Id = a.PickUpType
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode
                   left join Unit f on f.Id = e.UnitId ")]
    public class RetailEntry : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Read as a.SheetId, the line's own column. The same column drives the join to the sheet
        /// row r.
        /// </summary>
        [DescAttribute("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [DescAttribute("序号")]
        public int Sequence { get; set; }

        [DescAttribute("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// Picks the name in three cases. If there is no barcode-unit match or the barcode name is
        /// null, it uses the item name b.Name. A blank barcode name gives the item name followed by
        /// the barcode unit's name in brackets. Otherwise it uses the barcode name itself. Example:
        /// item Cola with a blank barcode name and unit Box reads Cola(Box).
        /// </summary>
        [DescAttribute("商品名称")]
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+f.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        /// <summary>
        /// Falls back to the item master barcode when the line's own barcode is null or empty. The
        /// ItemBarcodeUnit join e still uses a.Barcode, so such a line gets no barcode-unit match.
        /// </summary>
        [DescAttribute("国际条码")]
        [Derive("case when isnull(a.Barcode,'') ='' then b.Barcode else a.Barcode end")]
        public string Barcode { get; set; }

        [DescAttribute("商品类别")]
        [Derive("b.ItemClsId")]
        public string ItemClsId { get; set; }

        [DescAttribute("商品简称")]
        [Derive("b.SubName")]
        public string SubName { get; set; }

        /// <summary>
        /// Always the item's base unit code b.UnitId, even when UnitName below shows the barcode
        /// unit f. The two can therefore name different units.
        /// </summary>
        [DescAttribute("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// Uses the base unit name c.Name when no ItemBarcodeUnit row matches both ItemId and
        /// Barcode. Otherwise it uses the barcode unit's name f.Name.
        /// </summary>
        [DescAttribute("单位")]
        [Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public string UnitName { get; set; }

        [DescAttribute("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [DescAttribute("前台折扣标志")]
        [Derive("b.POSDiscountFlag")]
        public string POSDiscountFlag { get; set; }

        [DescAttribute("前台议价标志")]
        [Derive("b.POSBargainingFlag")]
        public string POSBargainingFlag { get; set; }

        [DescAttribute("前台退货标志")]
        [Derive("b.POSSwapFlag")]
        public string POSSwapFlag { get; set; }

        /// <summary>
        /// Quantity, prices, discount share and subtotal are stored as given. Nothing in this class
        /// computes SubAmt from the others.
        /// </summary>
        [DescAttribute("数量")]
        public double ActualQty { get; set; }

        [DescAttribute("原价")]
        public double OriginalPrice { get; set; }

        [DescAttribute("售价")]
        public double ActualPrice { get; set; }

        [DescAttribute("折让分摊")]
        public double UnitDiscountAmt { get; set; }

        [DescAttribute("小计金额")]
        public double SubAmt { get; set; }

        [DescAttribute("营业员编号")]
        public string AssistantId { get; set; }

        [DescAttribute("营业员")]
        [Derive("d.Name")]
        public string AssistantName { get; set; }

        [DescAttribute("提成金额")]
        public double CommissionAmt { get; set; }

        [DescAttribute("特价标志")]
        public string PromotionFlag { get; set; }

        [DescAttribute("促销单据")]
        public string PromotionSheet { get; set; }

        [DescAttribute("税率")]
        public double TaxRate { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("提货方式")]
        public string PickUpType { get; set; }

        /// <summary>
        /// The sheet's YSshippingType, reached through join r, is used when it is non-empty.
        /// Otherwise the PickUpType dictionary name is used.
        /// </summary>
        [DescAttribute("提货方式")]
        [Derive(@"case when IsNull(r.YSshippingType,'')='' then type.Name else r.YSshippingType end")]
        public string PickUpTypeName { get; set; }

        /// <summary>
        /// Null counts as '0' and gives an empty string. '1' and '2' give the combo main-item and
        /// sub-item labels. Any other code matches no branch and yields null.
        /// </summary>
        [Derive(@"(case isnull(a.ComboFlag,'0') 
                  when '0' then ''
                  when '1' then '套餐主项'
                  when '2' then '套餐子项' 
                                        end)")]
        [DescAttribute("套餐标识")]
        public string ComboFlagName { get; set; }
    }

    /// <summary>
    /// 零售单付款
    /// </summary>
    [DescAttribute("零售单付款")]
    [TableAttribute("RetailPay")]
    [JoinTables(@" left join Payment b on b.Id = a.PayWay 
                   left join Dict:Sellway d on d.Id = a.Sellway 
                   left join Currency c on c.Id = a.CoinId   ")]
    public class RetailPay : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Has no Derive, unlike RetailEntry.SheetId. It is the column RetailM.Details2 uses as its
        /// OneToMany key.
        /// </summary>
        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        [DescAttribute("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// Joined as d on the Sellway dictionary, the same dictionary RetailM uses for its own
        /// Sellway column.
        /// </summary>
        [DescAttribute("收银方式")]
        public string SellWay { get; set; }

        [DescAttribute("收银方式")]
        [Derive("d.Name")]
        public string SellWayName { get; set; }

        /// <summary>
        /// Joined to Payment.Id as b, so PayWayName is the payment method's Name. An unknown code
        /// leaves it null.
        /// </summary>
        [DescAttribute("付款方式")]
        public string PayWay { get; set; }

        [DescAttribute("付款方式")]
        [Derive("b.Name")]
        public string PayWayName { get; set; }

        [DescAttribute("付款卡/券号")]
        public string CardId { get; set; }

        [DescAttribute("币种")]
        public string CoinId { get; set; }

        [DescAttribute("币种")]
        [Derive("c.Name")]
        public string CoinName { get; set; }

        /// <summary>
        /// ExchangeRate and PayAmt are independent properties, and this class does not convert
        /// between them.
        /// </summary>
        [DescAttribute("汇率")]
        public double ExchangeRate { get; set; }

        [DescAttribute("付款金额")]
        public double PayAmt { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("付款时间")]
        public DateTime PayDate { get; set; }

        [DescAttribute("卡内余额")]
        public double CardBalance { get; set; }
    }
}
