/*
 * Maps self-purchase supplier items and the branches they apply to. DeliveryItemBranchZC is one
 * supplier–branch link row, joined to Branch for its name. DeliveryItemZC is one supplier item
 * row, joined to Supplier, Item and ItemBarcodeUnit. It also joins a subquery that groups
 * DeliveryItemBranch by SupplierId and Dtype, so every item of a supplier with the same Dtype
 * shows the same branch list. The two classes are linked through SupplierId plus Dtype, not
 * through DeliveryItemId.
 */
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// The left join keeps link rows whose BranchId has no Branch row; for those, BranchName is
    /// null.
    /// </summary>
    [Table("DeliveryItemBranch")]
    [JoinTables(@" left join Branch b on b.Id= a.BranchId ")]
    [Desc("自采供应商和门店的关系表")]
    public class DeliveryItemBranchZC : Entity
    {    
      
        /// <summary>
        /// DeliveryItemId is stored but plays no part in DeliveryItemZC's branch subquery, which
        /// matches on SupplierId and Dtype only.
        /// </summary>
        [Desc("DeliveryItemId")]
        public double DeliveryItemId { get; set; }


        [Desc("机构ID")]
        public string BranchId { get; set; }

        [Derive("b.Name")]
        [Desc("机构名称")]
        public string BranchName { get; set; }

        [PK]
        [Desc("FlowId")]
        public double FlowId { get; set; }
        /// <summary>
        /// 自采时，参考自采供应商表ID
        /// </summary>
        [Desc("供应商ID")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 自采时，填1即可
        /// </summary>
        [Desc("数据类型")]
        public string Dtype { get; set; }
    }

    /// <summary>
    /// Subquery d builds two strings per SupplierId and Dtype with STUFF and FOR XML PATH. For
    /// branch ids 01 and 02 named North and South, names become ",North,South" and then
    /// "North,South" after one leading character is dropped. Ids become "','01','02", then
    /// "01','02" after three characters are dropped, then "'01','02'" once wrapped in quotes. A
    /// supplier with no link rows gets nulls from the left join.
    /// </summary>
    [Table("DeliveryItem")]
    [JoinTables(@" left join Supplier b on b.Id= a.SupplierId 
                   left join Item c on c.Id= a.ItemId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode
                   left join 
                    (
	                    select SupplierId,Dtype,
	                    STUFF((select ',' + Name from(
		                    select a.SupplierId,a.BranchId,b.Name,a.Dtype
		                    from DeliveryItemBranch a 
		                    left join Branch b on b.Id=a.BranchId 
		                    ) t 
		                    where SupplierId = a.SupplierId and t.Dtype=a.Dtype for xml path('')),1,1,'') as BranchNames 
                            ,''''+STUFF((select ''',''' + BranchId from(
		                    select a.SupplierId,a.BranchId,b.Name,a.Dtype
		                    from DeliveryItemBranch a 
		                    left join Branch b on b.Id=a.BranchId 
		                    ) t 
		                    where SupplierId = a.SupplierId and t.Dtype=a.Dtype for xml path('')),1,3,'')+'''' as BranchIds  
	                    from 
	                     DeliveryItemBranch a 
	                     group by SupplierId,Dtype 
                    ) d on d.SupplierId= a.SupplierId and d.Dtype=a.Dtype  ")]
    [OrderBy(" a.SupplierId asc ")]
    public class DeliveryItemZC : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 自采时，可以作为供应商ID
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        [Derive("b.Name")]
        [Desc("供应商名称")]
        public string SupplierName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// The item's own barcode is used only when the row stores none.
        /// </summary>
        [Derive("case when a.Barcode is null then c.Barcode else a.Barcode end")]
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// With no row barcode the item name is used; with one, the barcode unit's name is used,
        /// falling back to the item name when that is null.
        /// </summary>
        [Derive(@"case when a.Barcode is null then c.Name 
                    else 
                        case when e.BarcodeName is null then c.Name
                        else e.BarcodeName end
                    end")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        [Derive("c.Size")]
        [Desc("商品规格")]
        public string Size { get; set; }

        /// <summary>
        /// The purchase price is held as a string here, unlike the double prices in other entities.
        /// </summary>
        [Desc("进货价")]
        public string PurchasePrice { get; set; }

        [Desc("机构范围标志")]
        public string BranchFlag { get; set; }

        /// <summary>
        /// Only the joined names list is exposed; the quoted BranchIds string built in the subquery
        /// has no property.
        /// </summary>
        [Derive("d.BranchNames")]
        [Desc("应用范围")]
        public string BranchNames { get; set; }

        [Desc("数据类型")]
        public string Dtype { get; set; }

        /// <summary>
        /// These two Calc properties have no column or Derive expression, so they stay null unless
        /// code sets them.
        /// </summary>
        [Calc]
        [Desc("机构ID")]
        public string BranchIdCalc{ get; set; }

        [Calc]
        [Desc("机构名称")]
        public string BranchNameCalc { get; set; }
    }
}
