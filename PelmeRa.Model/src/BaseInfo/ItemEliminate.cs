/*
 * Header row of an item-elimination sheet, mapped to the ItemEliminate table. Its join clause
 * resolves the maker name (b) and the approver name (c) from Operator. It also left-joins the same
 * multi-level approval subquery used by other sheets. That subquery matches StageId, sheet Type
 * and the operator's branch, which is replaced by its ParentId when its Property is '9', and only
 * templates with StatusFlag '1' count. StageName reads '已审核' once ApproveFlag is 1, and otherwise
 * the matched stage name, which is NULL when nothing matches. Details exposes the entry rows whose
 * SheetId equals this sheet's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 商品淘汰
    /// </summary>
    [Desc("商品淘汰")]
    [Table("ItemEliminate")]
    [JoinTables(" left outer join Operator b on b.Id = a.OperId" +
                "\r\n                   left outer join Operator c on c.Id = a.ApproveOper" +
                "\r\n                   left join (" +
                "\r\n                        select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag " +
                "\r\n                        from MultipleApproveFlow mf " +
                "\r\n                            left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID" +
                "\r\n                            left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID " +
                "\r\n                        ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and " +
                "\r\n                        m.BranchId = (select case when Property = '9' then ParentId else Id end from Branch where Id = a.OperBranchId)" +
                "\r\n    ")]
    public class ItemEliminate : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<ItemEliminateEntry> Details
        {
            // Details is read-only; the OneToMany("SheetId") attribute links each
            // ItemEliminateEntry to this header through its SheetId.
            get
            {
                // The name "Details" passed here must stay equal to the property name, because the
                // base Entity's relation lookup is keyed by that string.
                return GetChildren<ItemEliminateEntry>("Details");
            }
        }
    }
}
