/*
 * Maps delivery difference sheets to deliveryDiff and their item lines to deliverydiffEntry,
 * linked by the line's SheetId. Derived fields are SQL expressions over the join aliases declared
 * on each class, where a is always the class's own table. The header finds its related branch
 * through the source voucher. Each line works out its stock quantity and amount in code from
 * DiffQty and DeliveryPrice.
 */
using System;
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    /// <summary>
    /// The inner join against the union of receiving and return-receiving vouchers drops any sheet
    /// whose VoucherId is in neither table. For a receiving voucher the related branch is its
    /// BranchId, and for a return it is its DCBranchId.
    /// </summary>
    [Desc("配送单差异单"), Table("deliveryDiff")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Branch c on a.BranchId=c.Id 
                   join (select ID, BranchId from DeliveryReceiving
                               union 
                              select ID, DCBranchId from DeliveryReturnReceiving ) ff
                              on ff.ID=a.VoucherId
                   left join Branch d on d.Id= ff.BranchId
                   left join Operator f on f.Id = a.OperId 
                   left join Operator h on h.Id = a.ApproveOper ")]
    [OrderBy(" a.OperDate desc ")]
    public class DeliveryDiff : Entity
    {
        [PK, Desc("单据编码")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("入库机构")]
        public string BranchId { get; set; }
        [Title]
        [Desc("入库机构名称"), Derive("c.Name")]
        public string BranchName { get; set; }

        // 来源门店
        [Desc("关联门店"), Derive("ff.BranchId")]
        public string DCBranchId { get; set; }
        [Title]
        [Desc("关联门店名称"), Derive("d.Name")]
        public string DCBranchName { get; set; }

        [Desc("来源单号")]
        public string VoucherId { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("f.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("差异处理方式")]
        public string StockType { get; set; }
        [Desc("金额")]
        public double SheetAmt { get; set; }
        /// <summary>
        /// Details reads, through GetChildren, the lines whose SheetId matches this sheet; there is
        /// no setter here.
        /// </summary>
        [OneToMany("SheetId")]
        public List<DeliveryDiffEntry> Details { get { return base.GetChildren<DeliveryDiffEntry>("Details"); } }
    }

    [Desc("配送差异单子表"), Table("deliverydiffEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId    
                   left join deliveryDiff d on d.Id =a.SheetId 
                   left join itemBarcodeUnit e on e.itemid =a.itemId and e.Barcode = a.Barcode
                    ")]
    public class DeliveryDiffEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// With no matching barcode row or a null BarcodeName, the item name is used. A blank one
        /// gives the item name with the unit in parentheses, so item "Rice" and unit "Bag" give
        /// "Rice(Bag)". Any other value is the barcode name itself.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        [Desc("单位ID")]
        public string UnitId { get; set; }
        [Desc("单位"), Derive("c.Name")]
        public string UnitName { get; set; }
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        [Desc("应收数量")]
        public double DeliveryQty { get; set; }
        [Desc("实收数量")]
        public double ActualQty { get; set; }
        [Desc("差异数量")]
        public double DiffQty { get; set; }
        [Desc("配送规格")]
        public double UnitFactor { get; set; }
        [Desc("库存差异数量")]
        public double StockDiffQty { get; set; }
        [Desc("单价")]
        public double DeliveryPrice { get; set; }//加入配送价格
        [Desc("差异金额")]
        public double DiffAmt { get; set; }
        //计算用字段
        [Desc("差异金额"), Calc]
        public double _DiffAmt { get { return StockQty * DeliveryPrice; } }
        /// <summary>
        /// DeliveryUnitFactor is fixed at 1, so StockQty equals DiffQty and _DiffAmt is DiffQty
        /// times DeliveryPrice. DiffQty -2 at price 3.5 gives StockQty -2 and _DiffAmt -7. The
        /// stored UnitFactor takes no part in this.
        /// </summary>
        [Desc("配送规格"), Calc]
        public double DeliveryUnitFactor { get { return 1; } }
        /// <summary>
        /// The getter recomputes StockQty in code each time, and any value assigned is dropped.
        /// </summary>
        [Desc("库存单位数量"), Derive("''")]
        public double StockQty
        {
            get { return DeliveryUnitFactor * DiffQty; }
            set { }
        }
        [Desc("应收件数")]
        public double PieceQtyOut { get; set; }
        [Desc("实收件数")]
        public double PieceQtyIn { get; set; }
        [Desc("差异件数")]
        public double DiffPieceQty { get; set; }
        [Desc("应收行费")]
        public double IndustryAmtOut { get; set; }
        [Desc("实收行费")]
        public double IndustryAmtIn { get; set; }
        [Desc("差异行费")]
        public double DiffIndustryAmt { get; set; }
    }
}
