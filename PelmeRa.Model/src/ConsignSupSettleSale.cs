/*
 * Maps the sales lines of a consignment supplier settlement, where each line ties one source
 * voucher and item barcode in a branch to the quantity sold. Display columns come from joins: the
 * branch name via c, and the item name from item b or, failing that, the barcode unit f. The type
 * label is taken from the voucher prefix.
 */
using System;
using LanteTec.Model;


namespace PelmeRa.Model
{
    [Desc( "代销供应商结算单子表" )]
    [Table( "ConsignSupSettleSale" )]
    [JoinTables

    (@"  left join Branch c on c.id=a.BranchId
                     LEFT JOIN item b ON a.itemid = b.id AND b.Barcode = a.Barcode
	                 LEFT JOIN dbo.ItemBarcodeUnit f ON a.Barcode = f.Barcode AND a.ItemId = f.ItemId")]

    public class ConsignSupSettleSale : Entity
    {
        [PK]
        [Desc( "流水号" )]
        public double FlowId { get; set; }


        [Desc( "单据编号" )]
        public String SheetId { get; set; }


        [Desc( "单号" )]
        public String VoucherId { get; set; }

        [Desc( "日期" )]
        public DateTime VoucherDate { get; set; }

        /// <summary>
        /// Prefixes RT, SI, RI, PQ and PH get labels, and an empty VoucherId takes the label listed
        /// for ''. Other prefixes and a NULL VoucherId give NULL.
        /// </summary>
        [Derive(@" (case left(a.VoucherId,2)    
                         when 'RT' then '零售'
                         when 'SI' then '批发销售' 
                         when 'RI' then '批发退货' 
                         when 'PQ' then '快速盘点'    
                         when 'PH' then '盘点审批'      
                         when '' then '期初账款'           
                    end) " )]
        [Desc( "类型" )]
        public String SheetType { get; set; }

        [Desc( "机构" )]
        public String BranchId { get; set; }
        [Desc( "商品编码" )]
        public String ItemId { get; set; }

        [Desc( "国际条码" )]
        public String Barcode { get; set; }

        [Desc( "包装因子" )]
        public double UnitFactor { get; set; }

        /// <summary>
        /// The item join needs both ItemId and Barcode to match; when it finds no row, BarcodeName
        /// from the barcode unit row is used instead.
        /// </summary>
        [Desc( "名称" )]
        [Derive( "ISNULL(b.Name,f.BarcodeName)" )]
        public string ItemName { get; set; }

        [Desc( "机构" )]
        [Derive( "c.Name" )]
        public String BranchName { get; set; }

        /// <summary>
        /// Divides the stored quantity by the pack factor: ActualQty 24 with UnitFactor 12 gives 2.
        /// A UnitFactor of zero makes the query divide by zero.
        /// </summary>
        [Desc( "销售数量" )]
        [Derive( "ActualQty/a.UnitFactor" )]
        public double SaleQty { get; set; }

        [Desc( "库存销售数量" )]
        
        public double ActualQty { get; set; }
    }
}
