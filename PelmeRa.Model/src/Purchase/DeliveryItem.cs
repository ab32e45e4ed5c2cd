/*
 * Links a supplier and an item to the branches they apply to, with those branches stored as
 * DeliveryItemBranch child rows under Details. Subquery d groups the child rows by DeliveryItemId
 * and expands a BranchId of '*' into every Branch row, with the id right-trimmed. It then joins
 * the names with FOR XML PATH, and STUFF cuts the leading separator. For branches 001 and 002,
 * each id gets the prefix ',' between quotes, giving ','001','002. Cutting three characters leaves
 * 001','002, and outer quotes make BranchIds read '001','002', a quoted comma list.
 */
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Purchase
{
    /// <summary>
    /// 多级审核模板管理
    /// </summary>
    [Desc("多级审核模板")]
   [Table("DeliveryItem")]
   [JoinTables(@" left join Supplier b on b.Id= a.SupplierId 
                   left join Item c on c.Id= a.ItemId
                   left join 
                    (
	                    select DeliveryItemId
	                    ,STUFF((select ',' + Name from(
		                    select a.DeliveryItemId,a.BranchId,b.Name
		                    from DeliveryItemBranch a 
		                    left join Branch b on b.Id=a.BranchId
		                    where a.BranchId<>'*'
		                    union all
		                    select a.DeliveryItemId,rtrim(b.Id) as BranchId,b.Name
		                    from DeliveryItemBranch a 
		                    inner join Branch b on 1=1
		                    where a.BranchId='*'
		                    ) t 
		                    where DeliveryItemId = a.DeliveryItemId for xml path('')),1,1,'') as BranchNames 
                            ,''''+STUFF((select ''',''' + BranchId from(
		                    select a.DeliveryItemId,a.BranchId,b.Name
		                    from DeliveryItemBranch a 
		                    left join Branch b on b.Id=a.BranchId
		                    where a.BranchId<>'*'
		                    union all
		                    select a.DeliveryItemId,rtrim(b.Id) as BranchId,b.Name
		                    from DeliveryItemBranch a 
		                    inner join Branch b on 1=1
		                    where a.BranchId='*'
		                    ) t 
		                    where DeliveryItemId = a.DeliveryItemId for xml path('')),1,3,'')+'''' as BranchIds  
	                    from 
	                     DeliveryItemBranch a 
	                     group by DeliveryItemId 
                    ) d on d.DeliveryItemId= a.FlowId")]
    public class DeliveryItem : Entity
    {
        #region 公共属性
        /// <summary>
        /// 流水号	
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [Desc("供应商名称")]
        [Derive("b.Name")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("c.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("c.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 机构范围标志
        /// </summary>
        [Desc("机构范围标志")]
        public string BranchFlag { get; set; }

        /// <summary>
        /// 应用范围
        /// </summary>
        [Desc("应用范围")]
        [Derive("d.BranchNames")]
        public string BranchNames { get; set; }

        /// <summary>
        /// 适用机构Id
        /// </summary>
        [Desc("适用机构Id")]
        [Derive("d.BranchIds")]
        public string BranchIds { get; set; }

        // OneToMany names DeliveryItemId, the child column that subquery d groups on and joins to
        // a.FlowId. Details therefore holds the raw rows, including any '*' row, while BranchNames
        // and BranchIds show the expanded branch list.
        [OneToMany("DeliveryItemId")]
        public List<DeliveryItemBranch> Details
        {
            get
            {
                // Read-only: returns the children the Entity base class keeps under the key
                // "Details", this property's own name.
                return base.GetChildren<DeliveryItemBranch>("Details");
            }
        }
        #endregion

    }
}
