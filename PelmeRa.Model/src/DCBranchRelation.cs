/*
 * Maps DCBranchRelation rows, each keyed by UniquenessStr, linking one distribution center
 * (DCBranchId) to its branches and to a set of items. The joins fill the display fields: b gives
 * the center's name, and c (DCBranchEntry) gives the branch whose name comes from br. The subquery
 * d keeps only DictTable rows of DictType 'Property' to name that branch's property. The subquery
 * m counts DCBranchEntry ItemIds per UniquenessStr. Because c joins on DCBranchId alone, a center
 * with three DCBranchEntry rows returns three result rows for one relation. BranchIds and
 * BranchNames are Calc members, not columns. Rows are sorted by DCBranchId ascending.
 */
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// DCBranchRelation实体
    /// </summary>
    [Desc("多配送中心机构关系")]
    [Table("DCBranchRelation")]
    [JoinTables(@" left join DCBranchEntry c on a.DCBranchId=c.DCBranchId
                   left join Branch b on b.Id = a.DCBranchId 
                   left join Branch br on br.Id=c.BranchId
                   left join (SELECT *  FROM dbo.DictTable  WHERE DictType='Property') d on br.Property=d.OptionId 
                   left join (SELECT UniquenessStr,COUNT(ItemId) AS ItemCount  FROM DCBranchItemEntry GROUP BY UniquenessStr) m on a.UniquenessStr=m.UniquenessStr")]
    [OrderBy("a.DCBranchId asc")]
    public class DCBranchRelation: Entity
    {
        
        #region 实体属性
        /// <summary>
        /// 唯一键
        /// </summary>
        [PK]
        [Desc("编号")]
        public string UniquenessStr { get; set; }

        /// <summary>
        /// 配送中心编码
        /// </summary>
        [Desc("配送中心编号")]
        public string DCBranchId { get; set; }


        /// <summary>
        /// 配送中心名称
        /// </summary>
        [Desc("配送中心名称")]
        [Derive("b.Name")]
        public string DCBranchName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        [Derive("c.BranchId")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("br.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        [Calc]
        public string BranchIds { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Calc]
        public string BranchNames { get; set; }

        /// <summary>
        /// 机构属性
        /// </summary>
        [Desc("机构属性")]
        [Derive("d.OptionName")]
        public string PropertyName { get; set; }


        /// <summary>
        /// 配送品项数
        /// </summary>
        [Desc("配送品项数")]
        [Derive("m.ItemCount")]
        public string ItemCount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 子集对象的集合
        /// </summary>
        [OneToMany("UniquenessStr")]
        public List<DCBranchItemEntry> Details
        {
            // There is no setter, unlike Distribution.Details, so the item list can only be read
            // here.
            get
            {
                // OneToMany("UniquenessStr") selects the DCBranchItemEntry rows whose
                // UniquenessStr equals this relation's key. These are the same rows that m counts
                // into ItemCount.
                return GetChildren<DCBranchItemEntry>("Details");
            }
        }
        #endregion
    }
}
