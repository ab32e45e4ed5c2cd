/*
 * Maps one promotion-termination sheet to the PromotionCancel table and adds read-only fields from
 * the joined operators, promotion, dictionaries and approval flow. The approval-flow subquery m
 * finds the current stage name. It keeps only rows where StatusFlag is '1', SeqNum equals StageId,
 * SheetType equals the sheet's Type, and BranchId equals the operator's branch. When that branch
 * has Property '9', its parent is used instead. Lists come back newest first by OperDate, and the
 * sheet's lines load through Details.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    // Promotion-termination sheet. Promotion details such as dates, branches and weekdays are read
    // through join d from the promotion named by VoucherId.
    [Desc("促销终止单")]
    [Table("PromotionCancel")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId
                   left join Operator c on c.Id = a.ApproveOper
                   left join Promotion d on d.Id = a.VoucherId
                   left join Dict:PromotionFlag e on e.Id = d.PromotionFlag
                   left join Dict:BranchFlag f on f.Id = d.BranchFlag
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
    [OrderBy(" a.OperDate desc ")]
    public class PromotionCancel : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        // Matched against m.SheetType, so the stage name is only found when a template exists for
        // this sheet type.
        [Desc("单据类型")]
        public string Type { get; set; }

        // Every d-derived field depends on this id. With no matching promotion, the left join
        // leaves them without values.
        [Desc("促销单号")]
        public string VoucherId { get; set; }

        [Derive("d.BranchFlag"), Desc("机构范围状态")]
        public string BranchFlag { get; set; }

        // Looked up through dictionary f using the promotion's BranchFlag, so it follows
        // BranchFlag above.
        [Derive("f.Name"), Desc("机构范围状态")]
        public string BranchFlagName { get; set; }

        [Derive("d.BranchId"), Desc("机构")]
        public string BranchId { get; set; }
        // The branch name is built by a database function from d.BranchId, which can hold more
        // than one branch.
        [Derive("dbo.Bi_Fn_Get_BranchGroupByIds(d.BranchId)"), Desc("机构名称")]
        public string BranchName { get; set; }
        
        [Derive("d.PromotionFlag"), Desc("促销范围状态")]
        public string PromotionFlag { get; set; }
        // Read straight from the promotion with no dictionary join, so this and PromotionType hold
        // raw codes, not names.
        [Derive("d.PromotionWay")]
        public string PromotionWay { get; set; }
        [Derive("d.Type")]
        public string PromotionType { get; set; }
        // Looked up through dictionary e using the promotion's PromotionFlag.
        [Derive("e.Name"), Desc("促销范围状态")]
        public string PromotionFlagName { get; set; }

        [Desc("会员类别"), Derive("d.VipClsId")]
        public string VipClsId { get; set; }

        [Desc("起始日期"), Derive("d.BeginDate")]
        public DateTime BeginDate { get; set; }

        [Desc("结束日期"), Derive("d.EndDate")]
        public DateTime EndDate { get; set; }
        
        // CharBool maps the database's character flag to bool.
        [Desc("工作日标识"), CharBool, Derive("d.WeekdayFlag")]
        public bool WeekdayFlag { get; set; }

        [Desc("生效工作日"), Derive("d.WeekdayStr")]
        public string WeekdayStr { get; set; }

        

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }
        // Picks the approval branch for m: if this branch's Property is '9', its ParentId is
        // matched; otherwise its own Id is.
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        // Read from Operator c by ApproveOper, while OperName above comes from Operator b by
        // OperId.
        [Desc("审核人"), Derive("c.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        // Holds the current approval stage number, matched against m.SeqNum.
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Once the sheet is approved, this shows the fixed approved text instead of any stage
        // name.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        // CancelFlag, CancelTimeFlag and UpdateEffectFlag are stored flags of this sheet, unlike
        // the promotion fields derived above.
        [Desc("整单终止标志"), CharBool]
        public bool CancelFlag { get; set; }
        [Desc("终止时间标志"), CharBool]
        public bool CancelTimeFlag { get; set; }
        [Desc("是否更新过促销单的生效标识"), CharBool]
        public bool UpdateEffectFlag { get; set; }
        
        [Desc("备注")]
        public string Memo { get; set; }
        // Child lines are linked through their SheetId to this sheet's Id.
        [OneToMany("SheetId")]
        public List<PromotionCancelEntry> Details
        {
            // The key "Details" matches this property's name, which links it to the OneToMany
            // mapping on SheetId.
            get { return base.GetChildren<PromotionCancelEntry>("Details"); }
        }

    }
}
