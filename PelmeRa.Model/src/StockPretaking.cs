/*
 * Describes a pre-count sheet header tied to one shelf; its Details lines are read through
 * GetChildren by SheetId. The ItemShelf join matches on the shelf's UniquenessStr key, so
 * ItemShelfId holds that key, while the readable shelf number comes back separately as ShelfId.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model.StockManage;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Unlike the other entities in this model, this class has no Table attribute and no OrderBy.
    /// </summary>
    [Desc("预盘单")]
    [JoinTables(@"left join Branch b on b.Id = a.BranchId 
                  left join Operator c on c.Id=a.OperId
                  left join ItemShelf d on a.ItemShelfId = d.UniquenessStr
")]
    public class StockPretaking : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("货架编号")]
        public string ItemShelfId { get; set; }
        [Desc("货架名称")]
        [Derive("d.Name")]
        public string ItemShelfName { get; set; }
        /// <summary>
        /// ShelfId and ItemShelfName both come from d. If ItemShelfId matches no UniquenessStr, the
        /// left join leaves both without a value.
        /// </summary>
        [Desc("货架编号")]
        [Derive("d.Id")]
        public string ShelfId { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人名称")]
        [Derive("c.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单人机构")]
        public string OperBranchId { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [OneToMany("SheetId")]
        public List<StockPretakingEntry> Details
        {
            get { return GetChildren<StockPretakingEntry>("Details"); }
        }
    }
}
