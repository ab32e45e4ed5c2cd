/*
 * Maps the header of a promotion purchase-price sheet. JoinTables adds the creator and approver
 * operators (b, c), the creating branch (d) and the current multi-level approval stage (m), and
 * the Derive expressions read those aliases. Entry lines are PromotionPurchasePriceEntry children,
 * and sheets are listed newest OperDate first.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// The m row is the active ('1') stage whose SeqNum equals StageId and whose SheetType equals
    /// Type. Its branch is the ParentId of the creating branch (OperBranchId) when that branch has
    /// Property '9', otherwise OperBranchId itself.
    /// </summary>
    [Desc("促销计划进价单")]
    [Table("PromotionPurchasePrice")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId
                   left join Operator c on c.Id = a.ApproveOper
                   left join Branch d on d.Id = a.OperBranchId 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                        )")]
    [OrderBy(@" a.OperDate desc ")]//没有做门店级数据权限的过滤，多个门店的，在现实中应该用不到
    public class PromotionPurchasePriceM : Entity
    {
		[PK]
		[Desc("单据编号")]
		public string Id { get; set; }

        [Desc("单据标识")]
        public string Type { get; set; }

        [Desc("门店类型")]
        public string BranchFlag { get; set; }

        [Desc("制单人编码")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单机构")]
        [Derive("d.Name")]
        public string OperBranchName { get; set; }

        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// An approved sheet shows the fixed text '已审核'; any other sheet shows the name of the
        /// matched stage, or null when the left join to m found no active stage.
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// BranchId and BranchName have no Derive expression and no join column behind them, so
        /// nothing in this mapping's SQL sets them.
        /// </summary>
        [Desc("机构id")]
        [Calc]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Calc]
        public string BranchName { get; set; }

        /// <summary>
        /// Details has only a getter, so callers get the entry list from GetChildren under the
        /// "Details" key rather than assigning a new one.
        /// </summary>
        [OneToMany("SheetId")]
        public List<PromotionPurchasePriceEntry> Details
        {
            get
            {
                return GetChildren<PromotionPurchasePriceEntry>("Details");
            }
        }
    }
}
