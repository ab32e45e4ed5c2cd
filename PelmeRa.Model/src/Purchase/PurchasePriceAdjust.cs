/*
 * Maps a purchase price adjustment sheet, its item lines and a small string-only record.
 * PurchasePriceAdjust joins operator, supplier, price flag dictionary and approval stage data,
 * lists sheets newest first, and reaches its PurchasePriceAdjustEntry lines through Details by
 * SheetId. Each line stores old and new values for purchase, wholesale, retail, delivery and five
 * member price levels. Names, units, size and valuation flag are read from the item tables.
 * SheetHelpSheetInfo carries no mapping attributes.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;

namespace PelmeRa.Model.Purchase
{
    // The m subquery picks the stage of an active approval template (StatusFlag '1') by stage
    // number, sheet type and branch. The branch used is OperBranchId, or that branch's ParentId
    // when its Property is '9'.
    [Desc("进价调价单主表"),
    Table("PurchasePriceAdjust"),
    UserFilter("a.OperBranchId"),
    JoinTables(@"  left outer join Operator b on b.Id = a.OperId 
                    left outer join Supplier c on c.Id = a.SupplierId 
                    left outer join Dict:PurchasePriceFlag d on d.Id=a.PurchasePriceFlag 
                    left outer join Operator e on e.Id = a.ApproveOper 
                    left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class PurchasePriceAdjust : Entity
    {
        #region Fields
        [PK, Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("调价类型")]
        public string PriceType { get; set; }

        [Desc("调价范围")]
        public string PurchasePriceFlag { get; set; }

        // Null when PurchasePriceFlag has no entry in the PurchasePriceFlag dictionary, since that
        // join is a left outer join.
        [Desc("调价范围"),Derive("d.Name")]
        public string PriceFlagName { get; set; }

        // Held as one string, separate from the single SupplierId below.
        [Desc("供应商列表")]
        public string SupplierIdArray { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        [Desc("供应商名称")]
        [Derive("c.Name")]
        public string SupplierName { get; set; }

        [Desc("生效方式")]
        public string EffectiveWay { get; set; }

        // A null EffectiveWay counts as '0' and shows immediate, and '1' shows scheduled. Any
        // other value matches no branch and yields null.
        [Desc("生效方式")]
        [Derive(@"(case isNull(a.EffectiveWay,'0') 
                            when '0' then '立即生效'
                            when '1' then '定时生效' end)")]
        public string EffectiveWayName { get; set; }

        [Desc("生效日期")]
        public DateTime EffectiveDate { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("e.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        // Marked CharBool like ApproveFlag but has no Desc.
        [CharBool]
        public bool EffectFlag { get; set; }

        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        // Shows approved once ApproveFlag is 1. Otherwise it is the name of the stage numbered
        // StageId, or null if no active template exists for this sheet type and branch.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        // Held as one string, like SupplierIdArray.
        [Desc("门店范围")]
        public string BranchIdArray { get; set; }

        [OneToMany("SheetId")]
        public List<PurchasePriceAdjustEntry> Details { get { return GetChildren<PurchasePriceAdjustEntry>("Details"); } }

        #endregion Fields
    }

    /// <summary>
    /// There are two unit joins: c is the item's base unit and f is the unit of barcode row e.
    /// ItemName and UnitName choose between them.
    /// </summary>
    [Desc("进价调价单子表表"),
    Table("PurchasePriceAdjustEntry"),
    JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
")]
    public class PurchasePriceAdjustEntry : Entity
    {
        #region Fields
        [PK, Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// With no barcode row or a null barcode name, the item name is used. A blank name gives
        /// the item name plus the base unit in brackets, such as Rice(Bag). Otherwise the barcode
        /// name is used.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// The item's base unit id from Item, not the barcode's unit, so it can differ from
        /// UnitName when a barcode row exists.
        /// </summary>
        [Desc("单位"), Derive("b.UnitId")]
        public string UnitId { get; set; }
        /// <summary>
        /// Only a null barcode name falls back to the base unit. A blank barcode name still takes
        /// f.Name, which is null when that barcode row's UnitId matches no Unit.
        /// </summary>
        [Desc("单位"),Derive(@"case when rtrim(e.BarcodeName) is null then c.Name
							    else f.Name 
				    end")]
        public string UnitName { get; set; }
        [Desc("规格"),Derive("b.Size")]
        public string Size { get; set; }

        [Desc("计价方式"),Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }
        
        /// <summary>
        /// Each Old/New pair below records one price kind before and after the change. Nothing here
        /// derives the new value from the old one.
        /// </summary>
        [Desc("旧进货价")]
        public double OldPurchasePrice { get; set; }
        
        [Desc("新进货价")]
        public double NewPurchasePrice { get; set; }

        [Desc("旧批发价")]
        public double OldSalesPrice { get; set; }

        [Desc("新批发价")]
        public double NewSalesPrice { get; set; }

        [Desc("旧零售价")]
        public double OldRetailPrice { get; set; }

        [Desc("新零售价")]
        public double NewRetailPrice { get; set; }

        [Desc("旧会员价")]
        public double OldVipPrice { get; set; }

        [Desc("新会员价")]
        public double NewVipPrice { get; set; }

        [Desc("旧配送价")]
        public double OldDeliveryPrice { get; set; }

        [Desc("新配送价")]
        public double NewDeliveryPrice { get; set; }

        [Desc("旧会员价2")]
        public double OldVipPrice2 { get; set; }

        [Desc("新会员价2")]
        public double NewVipPrice2 { get; set; }

        [Desc("旧会员价3")]
        public double OldVipPrice3 { get; set; }

        [Desc("新会员价3")]
        public double NewVipPrice3 { get; set; }

        [Desc("旧会员价4")]
        public double OldVipPrice4 { get; set; }

        [Desc("新会员价4")]
        public double NewVipPrice4 { get; set; }

        [Desc("旧会员价5")]
        public double OldVipPrice5 { get; set; }

        [Desc("新会员价5")]
        public double NewVipPrice5 { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        #endregion Fields
    }

    /// <summary>
    /// A plain holder with no Table or Desc attributes. Quantity, price, amount and stock date are
    /// all kept as strings.
    /// </summary>
    public class SheetHelpSheetInfo
    {
        public string SheetId { get; set; }
        public string Supplier { get; set; }
        public string Num { get; set; }
        public string Price { get; set; }
        public string Amt { get; set; }
        public string StockDate { get; set; }
    }
}
