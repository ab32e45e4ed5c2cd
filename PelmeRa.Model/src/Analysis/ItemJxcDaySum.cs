/*
 * Holds one day's stock movement summary for an item at a store. It records the opening quantity
 * and amount, one column pair for each inbound and outbound movement kind, cost repricing and the
 * closing balance, plus tax-excluded copies of most amounts. There are no joins or derived fields,
 * so every value is read and written exactly as stored in ItemJxcDaysum. The class computes no
 * totals or balances from its columns.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Analysis
{
    [DescAttribute("进销存日表")]
    [Table("ItemJxcDaysum")]
    public class ItemJxcDaysum : Entity
    {
        /// <summary>
        /// The key is a double, not an integer, so key values compare exactly only while they stay
        /// whole numbers within what a double holds without rounding (up to 2^53).
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double FlowId
        {
            get;
            set;
        }

        [DescAttribute("商品编码")]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Together with ItemId and OperDate, this says what the row summarizes, but only FlowId
        /// carries the PK attribute; these three are plain columns.
        /// </summary>
        [DescAttribute("门店编码")]
        public string BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a string, not a DateTime, so ordering and range filters compare text. A
        /// fixed-width, year-first format sorts the same as the dates it holds, and other formats
        /// may not.
        /// </summary>
        [DescAttribute("操作日期")]
        public string OperDate
        {
            get;
            set;
        }

        /// <summary>
        /// Every quantity here is a double, so fractional quantities fit, and sums across rows can
        /// carry floating-point rounding (0.1 + 0.2 gives 0.30000000000000004).
        /// </summary>
        [DescAttribute("期初数量")]
        public double InitialQty
        {
            get;
            set;
        }

        [DescAttribute("期初金额")]
        public double InitialAmt
        {
            get;
            set;
        }

        /// <summary>
        /// The overall inbound quantity sits beside the per-kind inbound columns (purchase,
        /// collected-in, transfer-in, stocktake gain, combine/split, adjustment and others), and
        /// the class does not derive one from the others.
        /// </summary>
        [DescAttribute("入库数量")]
        public double InQty
        {
            get;
            set;
        }

        [DescAttribute("入库金额")]
        public double InAmt
        {
            get;
            set;
        }

        [DescAttribute("采购数量")]
        public double PurchaseQty
        {
            get;
            set;
        }

        [DescAttribute("采购金额")]
        public double PurchaseAmt
        {
            get;
            set;
        }

        [DescAttribute("领取入库数量")]
        public double PresentQty
        {
            get;
            set;
        }

        [DescAttribute("领取入库金额")]
        public double PresentAmt
        {
            get;
            set;
        }

        [DescAttribute("采购退货数量")]
        public double ReturningQty
        {
            get;
            set;
        }

        [DescAttribute("采购退货金额")]
        public double ReturningAmt
        {
            get;
            set;
        }

        [DescAttribute("调拨入库数量")]
        public double TransferInQty
        {
            get;
            set;
        }

        [DescAttribute("调拨入库金额")]
        public double TransferInAmt
        {
            get;
            set;
        }

        [DescAttribute("盘盈数量")]
        public double StocktakingProfitQty
        {
            get;
            set;
        }

        [DescAttribute("盘盈金额")]
        public double StocktakingProfitAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Has the same description text as CombineSplitOutQty, so only the In/Out in the property
        /// name tells the two directions apart; the same holds for the Amt and TaxAmt pairs of this
        /// kind.
        /// </summary>
        [DescAttribute("组合拆分数量")]
        public double CombineSplitInQty
        {
            get;
            set;
        }

        [DescAttribute("组合拆分金额")]
        public double CombineSplitInAmt
        {
            get;
            set;
        }

        [DescAttribute("库存调整入库数量")]
        public double AdjustInQty
        {
            get;
            set;
        }

        [DescAttribute("库存调整入库金额")]
        public double AdjustInAmt
        {
            get;
            set;
        }

        /// <summary>
        /// The overall outbound quantity, stored beside the per-kind outbound columns rather than
        /// summed from them here.
        /// </summary>
        [DescAttribute("出库数量")]
        public double OutQty
        {
            get;
            set;
        }

        [DescAttribute("出库金额")]
        public double OutAmt
        {
            get;
            set;
        }
        /// <summary>
        /// Described as sales quantity. Wholesale, POS and transfer-out each come as a set of
        /// quantity, cost, amount and profit, and they are the only three kinds in the class with a
        /// profit column.
        /// </summary>
        [DescAttribute("销售数量")]
        public double WholesaleQty
        {
            get;
            set;
        }

        [DescAttribute("销售成本")]
        public double WholesaleCost
        {
            get;
            set;
        }

        [DescAttribute("销售金额")]
        public double WholesaleAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as its own column; the class does not compute it from WholesaleAmt and
        /// WholesaleCost.
        /// </summary>
        [DescAttribute("销售毛利")]
        public double WholesaleProfit
        {
            get;
            set;
        }

        [DescAttribute("零售数量")]
        public double POSQty
        {
            get;
            set;
        }

        [DescAttribute("零售成本")]
        public double POSCost
        {
            get;
            set;
        }

        [DescAttribute("零售金额")]
        public double POSAmt
        {
            get;
            set;
        }

        [DescAttribute("零售毛利")]
        public double POSProfit
        {
            get;
            set;
        }

        [DescAttribute("调拨出库数量")]
        public double TransferOutQty
        {
            get;
            set;
        }

        [DescAttribute("调拨出库成本")]
        public double TransferOutCost
        {
            get;
            set;
        }

        [DescAttribute("调拨出库金额")]
        public double TransferOutAmt
        {
            get;
            set;
        }

        [DescAttribute("调拨出库毛利")]
        public double TransferOutProfit
        {
            get;
            set;
        }

        [DescAttribute("盘亏数量")]
        public double StocktakingLoseQty
        {
            get;
            set;
        }

        [DescAttribute("盘亏金额")]
        public double StocktakingLoseAmt
        {
            get;
            set;
        }

        [DescAttribute("组合拆分数量")]
        public double CombineSplitOutQty
        {
            get;
            set;
        }

        [DescAttribute("组合拆分金额")]
        public double CombineSplitOutAmt
        {
            get;
            set;
        }

        [DescAttribute("库存调整出库数量")]
        public double AdjustOutQty
        {
            get;
            set;
        }

        [DescAttribute("库存调整出库金额")]
        public double AdjustOutAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Amount-only: cost repricing and automatic repricing (AutoAdjustAmt) have no quantity
        /// column, unlike the movement kinds around them.
        /// </summary>
        [DescAttribute("成本调价金额")]
        public double CostAdjustAmt
        {
            get;
            set;
        }

        [DescAttribute("自动成本调价金额")]
        public double AutoAdjustAmt
        {
            get;
            set;
        }

        /// <summary>
        /// The closing balance is stored per row and is not computed here from the opening, inbound
        /// and outbound columns.
        /// </summary>
        [DescAttribute("结余数量")]
        public double BalanceQty
        {
            get;
            set;
        }

        [DescAttribute("结余金额")]
        public double BalanceAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Sales returns carry a quantity, an amount and a cost column (SaleReturnCost, further
        /// down), but no profit column.
        /// </summary>
        [DescAttribute("销售退货数量")]
        public double SaleReturnQty
        {
            get;
            set;
        }

        [DescAttribute("销售退货金额")]
        public double SaleReturnAmt
        {
            get;
            set;
        }

        [DescAttribute("差异数量")]
        public double DiffQty
        {
            get;
            set;
        }

        [DescAttribute("差异金额")]
        public double DiffAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Described as collected-out. Its inbound counterpart is PresentQty, while DepositOutQty
        /// further down, also described as collected, belongs to the separate deposit set.
        /// </summary>
        [DescAttribute("领取出库数量")]
        public double GiftOutQty
        {
            get;
            set;
        }

        [DescAttribute("领取出库金额")]
        public double GiftOutAmt
        {
            get;
            set;
        }

        [DescAttribute("销售退货成本")]
        public double SaleReturnCost
        {
            get;
            set;
        }

        /// <summary>
        /// Delivery comes in four sets: receiving, return receiving, delivery and delivery return.
        /// Each has a quantity and an amount here, and a tax-excluded amount further down.
        /// </summary>
        [DescAttribute("配送收货数量")]
        public double DeliveryReceivingQty
        {
            get;
            set;
        }

        [DescAttribute("配送收货金额")]
        public double DeliveryReceivingAmt
        {
            get;
            set;
        }
        [DescAttribute("配退收货数量")]
        public double DeliveryReturnReceivingQty
        {
            get;
            set;
        }

        [DescAttribute("配退收货金额")]
        public double DeliveryReturnReceivingAmt
        {
            get;
            set;
        }

        [DescAttribute("配送数量")]
        public double DeliveryQty
        {
            get;
            set;
        }

        [DescAttribute("配送金额")]
        public double DeliveryAmt
        {
            get;
            set;
        }
        [DescAttribute("配退数量")]
        public double DeliveryReturningQty
        {
            get;
            set;
        }
        [DescAttribute("配退金额")]
        public double DeliveryReturningAmt
        {
            get;
            set;
        }
        /// <summary>
        /// Fields named with a TaxAmt suffix are all described as tax-excluded (未税) amounts, not as
        /// tax amounts; this one is described as the tax-excluded cost amount.
        /// </summary>
        [DescAttribute("未税成本金额")]
        public double UnTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("采购退货未税金额")]
        public double ReturningTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("销售未税金额")]
        public double WholesaleTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("零售未税金额")]
        public double PosUnTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("加工入库数量")]
        public double ProcessingQty
        {
            get;
            set;
        }

        [DescAttribute("加工入库金额")]
        public double ProcessingAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Described as processing outbound, the outbound counterpart of ProcessingQty, even though
        /// its name stem differs.
        /// </summary>
        [DescAttribute("加工出库数量")]
        public double GiftboxQty
        {
            get;
            set;
        }

        [DescAttribute("加工出库金额")]
        public double GiftboxAmt
        {
            get;
            set;
        }

        [DescAttribute("配送收货未税金额")]
        public double DeliveryReceivingTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("销售未税成本金额")]
        public double WholesaleCostTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("零售未税成本金额")]
        public double POSCostTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("调拨出库未税金额")]
        public double TransferOutTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("配送未税金额")]
        public double DeliveryTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("期初未税金额")]
        public double InitialTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("结余未税金额")]
        public double BalanceTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("入库未税金额")]
        public double InTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("出库未税金额")]
        public double OutTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("领取未税金额")]
        public double PresentTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("调拨入库未税金额")]
        public double TransferInTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("配退收货未税金额")]
        public double DeliveryReturnReceivingTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("盘盈未税金额")]
        public double StocktakingProfitTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("组合拆分未税金额")]
        public double CombineSplitInTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("库存调整入库未税金额")]
        public double AdjustInTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("差异未税金额")]
        public double DiffTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("加工入库未税金额")]
        public double ProcessingTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("配送退货未税金额")]
        public double DeliveryReturningTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("盘亏未税金额")]
        public double StocktakingLoseTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("组合拆分未税金额")]
        public double CombineSplitOutTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("库存调整出库未税金额")]
        public double AdjustOutTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("领取出库未税金额")]
        public double GiftOutTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("加工入库未税金额")]
        public double GiftboxTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("自动库存调整未税金额")]
        public double AutoAdjustTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("成本调价单未税金额")]
        public double CostAdjustTaxAmt
        {
            get;
            set;
        }

        /// <summary>
        /// The deposit fields come as an in set and an out set, each with quantity, amount and
        /// tax-excluded amount, in columns separate from InQty and OutQty.
        /// </summary>
        [DescAttribute("寄存数量")]
        public double DepositInQty
        {
            get;
            set;
        }

        [DescAttribute("寄存金额")]
        public double DepositInAmt
        {
            get;
            set;
        }

        [DescAttribute("寄存未税金额")]
        public double DepositInTaxAmt
        {
            get;
            set;
        }

        [DescAttribute("领取数量")]
        public double DepositOutQty
        {
            get;
            set;
        }

        [DescAttribute("领取金额")]
        public double DepositOutAmt
        {
            get;
            set;
        }

        [DescAttribute("领取未税金额")]
        public double DepositOutTaxAmt
        {
            get;
            set;
        }

        /// <summary>
        /// The four hold columns are described as inbound and outbound quantities and amounts kept
        /// when data is cleared; unlike most amounts, they have no tax-excluded twin.
        /// </summary>
        [DescAttribute("清空数据保留入库数量")]
        public double InHoldQty
        {
            get;
            set;
        }

        [DescAttribute("清空数据保留出库数量")]
        public double OutHoldQty
        {
            get;
            set;
        }

        [DescAttribute("清空数据保留入库金额")]
        public double InHoldAmt
        {
            get;
            set;
        }

        [DescAttribute("清空数据保留出库金额")]
        public double OutHoldAmt
        {
            get;
            set;
        }
    }
}
