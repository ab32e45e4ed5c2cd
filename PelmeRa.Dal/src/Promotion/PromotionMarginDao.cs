/*
 * Builds purchase-price difference details for one supplier's items. One query uses retail sales
 * made under promotions that carry a purchase-price sheet: it sums sold quantity per item and
 * barcode in a date range and prices the drop between old and new purchase price. The other sums
 * current stock per item, with zero prices, in the same column shape. Both fill the {0}
 * placeholder with optional extra conditions, starting with a branch IN list.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.Promotion
{
    /// <summary>
    /// 促销单批发零售价调零售价
    /// </summary>
    public class PromotionMarginDao : BaseDao
    {
        public IDataReader GetDetailFromRetail(string SupplierId, string BeginDate, string EndDate, string strBranchId,
                                               string VoucherId = "")
        {
            // ItemName uses the item name when there is no barcode-unit row, the item name plus
            // its unit in parentheses when the barcode name is blank, and the barcode name
            // otherwise. Example: item "Cola", unit "Box", blank barcode name gives "Cola(Box)".
            // Difference and SubAmt: prices 10 and 8 with 5 sold give 2 and 10. The FlowId test
            // drops sales without a matching purchase-price entry, and HAVING drops net quantities
            // of zero or less.
            string strSQL = @"select a.ItemId as ItemId,
                            a.Barcode as Barcode,
                            case when rtrim(d.BarcodeName) is null then c.Name else case when rtrim(d.BarcodeName) = ''then c.Name + '('+e.Name+')'else d.BarcodeName end end as ItemName,
                            case when rtrim(d.BarcodeName) is null then e.Name else h.Name end as UnitName,
                            c.Size as Size,
                            g.PurchasePrice as PurchasePrice,
                            g.NewPurchasePrice as NewPurchasePrice,
                            g.PurchasePrice - g.NewPurchasePrice as [Difference],
                            SUM(a.ActualQty) as ActualQty,
                            SUM(a.ActualQty)*(g.PurchasePrice - g.NewPurchasePrice) as SubAmt

                            from RetailEntry a
                            left join Retail b on a.SheetId=b.Id
                            left join item c on c.id=a.ItemId
                            left join ItemBarcodeUnit d on d.ItemId=a.ItemId and d.Barcode=a.Barcode
                            left join Unit e on e.Id = c.UnitId 
                            left join Unit h on h.Id = d.UnitId
                            left join Promotion f on f.Id=a.PromotionSheet --促销单
                            left join PromotionPurchasePriceEntry g on f.PurchasePriceSheet=g.SheetId and g.ItemId=a.ItemId and g.BarCode=a.Barcode
                            where ISNULL(a.PromotionSheet,'')<>'' and g.FlowId is not null
                            and c.SupplierId=@SupplierId
                            and b.OperDate between @BeginDate and @EndDate  {0} 
                            group by a.ItemId,a.Barcode,c.Size,d.BarcodeName,c.Name,e.Name,h.Name,g.PurchasePrice,g.NewPurchasePrice having  SUM(a.ActualQty)>0";

            // The dates are passed as strings and compared with OperDate using BETWEEN, which
            // includes both ends.
            List<SqlParameter> prams = new List<SqlParameter>();
            prams.Add(new SqlParameter("@SupplierId", SupplierId ?? ""));
            prams.Add(new SqlParameter("@BeginDate", BeginDate ?? ""));
            prams.Add(new SqlParameter("@EndDate", EndDate ?? ""));

            // strBranchId goes into the text as the contents of IN, so it must already be a list
            // of quoted ids such as '01','02'. Without it only whitespace fills {0}.
            string strbranch = "  ";
            if (!string.IsNullOrEmpty(strBranchId))
            {
                strbranch = " and b.BranchId in (" + strBranchId + ")";
            }
            // A voucher id restricts the result to entries of that one purchase-price sheet.
            if (!string.IsNullOrEmpty(VoucherId))
            {
                strbranch += " and g.SheetId=@VoucherId";
                prams.Add(new SqlParameter("@VoucherId", VoucherId));
            }
            strSQL = string.Format(strSQL, strbranch);
            return Context.GetRecordReader(strSQL, prams.ToArray());

        }

        public IDataReader GetDetailFromStock(string SupplierId, string strBranchId)
        {
            // Name, barcode and unit come from the item itself, and the price columns are constant
            // 0 so the result matches the shape of the retail query.
            string strSQL = @"select a.ItemId as ItemId,
                        b.BarCode as  BarCode,
                        b.Name as ItemName,
                        c.Name as UnitName,
                        b.Size as Size,
                        0 as PurchasePrice,
                        0 as NewPurchasePrice,
                        0 as [Difference],
                        SUM(a.StockQty) as ActualQty,
                        0 as SubAmt
                        from 
                        stock a
                        left join item b on a.ItemId=b.Id
                        left join Unit c on c.Id=b.UnitId
                        where b.SupplierId=@SupplierId {0} 
                        group by a.ItemId,b.BarCode,b.Name,c.Name,b.Size
                        having SUM(a.StockQty)>0
                        ";
            string strbranch = "  ";
            if (!string.IsNullOrEmpty(strBranchId))
            {
                strbranch = " and a.BranchId in (" + strBranchId + ")";
            }
            strSQL = string.Format(strSQL, strbranch);
            SqlParameter[] prams = { new SqlParameter("@SupplierId", SupplierId ?? "") };
            return Context.GetRecordReader(strSQL, prams);

        }

    }
}
