/*
 * Maps one line of a consignment supplier settlement, covering one item on one source voucher with
 * its stocked, sold, settled and already-paid quantities and amounts. Display values come from
 * joins to the receipt/payment dictionary, branch, item and barcode-unit tables. The source
 * voucher's prefix decides both the line's type name and how its unpaid amount is computed.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 代销供应商结算单子表
    /// </summary>
    [Desc("代销供应商结算单子表")]
    [Table("ConsignSupSettleEntry")]
    [JoinTables(@"  left join Dict:RPFlag b on b.Id=a.RPFlag
                    LEFT JOIN dbo.ReceivingNote c ON a.VoucherId = c.Id
                    LEFT JOIN dbo.Branch e ON a.BranchId = e.id
                    LEFT JOIN item d ON a.itemid = d.id AND d.Barcode = a.Barcode
	                 LEFT JOIN dbo.ItemBarcodeUnit f ON a.Barcode = f.Barcode AND a.ItemId = f.ItemId")]
    public class ConsignSupSettleEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("商品编码")]
        public string ItemId{ get; set; }
        [Desc("商品条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// The Item row must match both ItemId and Barcode; when it does not, the name falls back
        /// to the barcode unit's BarcodeName.
        /// </summary>
        [Desc("商品名称"),Derive("ISNULL(d.Name,f.BarcodeName)")]
        public string ItemName { get; set; }

        [Desc("收付标志")]
        public int RPFlag{ get; set; }
        [Desc("收付标志"),Derive("b.Name")]
        public string RPFlagName { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("入库机构名称"), Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// This is in stock units. ItemQty below divides it by the item's PurchaseUnitFactor, or by
        /// the barcode unit's UnitFactor when that is null, so ActualQty 24 with a factor of 12
        /// gives 2.
        /// </summary>
        [Desc("库存数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 辅助属性
        /// </summary>
        [Desc("数量"),Derive("a.ActualQty/ISNULL(d.PurchaseUnitFactor,f.UnitFactor)")]
        public double ItemQty { get; set; }
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 辅助属性
        /// </summary>
        [Desc("包装因子"),Derive("ISNULL(d.PurchaseUnitFactor,f.UnitFactor)")]
        public double UnitFactor { get; set; }
        
        /// <summary>
        /// For PI lines, the unpaid amount prices only ActualQty minus this quantity.
        /// </summary>
        [Desc("已结数量")]
        public double PaidQty{ get; set; }
        [Desc("已付金额")]
        public double PaidAmt { get; set; }

        [Desc("期间销售库存数量")]
        public double SaleQty { get; set; }
        [Desc("结算库存数量")]
        public double PayQty { get; set; }

        [Desc("结算金额")]
        public double PayAmt { get; set; }

        [Desc("原始单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// Keyed on the first two characters of VoucherId. An empty VoucherId maps to '期初账款', while
        /// an unlisted prefix or a null VoucherId yields null because the case has no else branch.
        /// </summary>
        [Desc("业务类型"), Derive(@" (case left(a.VoucherId,2)    
                         when 'SF' then '供应商费用单'
                         when 'SY' then '供应商预付款单' 
                         when 'SD' then '供应商对账单' 
                         when 'SS' then '供应商结算单'    
                         when 'PI' then '验收入库单'  
                         when 'RO' then '采购退货单'
                         when 'PM' then '促销补差单'    
                         when '' then '期初账款'           
                    end) ")]
        public string SheetTypeName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// For PI receiving lines this is price times unsettled quantity, e.g. 2.5 × (10 − 4) = 15;
        /// all other lines subtract PaidAmt from PayAmt.
        /// </summary>
        [Desc("未付金额"),Derive(@" (case when left(a.VoucherId,2) = 'PI'     
                        then a.ActualPrice*(a.ActualQty - a.PaidQty)
                        else a.PayAmt - a.PaidAmt           
                    end) ")]
        public double NotPaidAmt { get; set; }
    }


}
