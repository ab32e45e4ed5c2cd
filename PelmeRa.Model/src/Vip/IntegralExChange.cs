/*
 * Maps the header of a points-exchange sheet: a member's exchange at a branch, with total points,
 * operators, approval state and a document summary. Rows are listed newest OperDate first. Names
 * come from left joins to sheet templates, operators, branches, members and a summary dictionary.
 * The approval stage uses the same subquery as the exchange plan. Its lines load as
 * IntegralExChangeEntry children by SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 兑换计划单主表
    /// </summary>
    [Table("IntegralExChange")]
    [JoinTables(@"  left join SysSheetTemplate z on z.SheetType = a.Type
                    left join Operator b on b.Id = a.OperId 
                    left join Branch d on d.Id=a.BranchId
                    left join Vip g on g.Id = a.VipId 
                    left join Operator f on f.Id = a.ApproveOper 
                    left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                    left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class IntegralExChange : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchIdName { get; set; }
        // VipId links to the member table through alias g, so VipName is null for an id with no
        // member row.
        [Desc("会员卡号")]
        public string VipId { get; set; }
        [Desc("会员卡号名称")]
        [Derive("g.Name")]
        public string VipName { get; set; }
        // TotalIntegral on the header is a stored column; it is not summed from the lines'
        // computed TotalIntegral.
        [Desc("整单积分")]
        public double TotalIntegral { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        // StageId selects the SeqNum step of the active template ('1') for this sheet type. The
        // template is taken from the parent branch when the sheet's branch has Property '9', and
        // from the branch itself otherwise.
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Shows '已审核' once ApproveFlag is 1. Before that it shows the matched step name, or null
        // when no step matches.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; } 
        [Desc("备注")]
        public string Memo { get; set; }
        // DocumentSummaryId is resolved through the DocumentSummary dictionary.
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        // Details loads IntegralExChangeEntry rows whose SheetId links them to this sheet; the
        // "Details" key must match the property name.
        [OneToMany("SheetId")]
        public List<IntegralExChangeEntry> Details { get { return this.GetChildren<IntegralExChangeEntry>("Details"); } }
        [Desc("兑换类型")]
        public string PlanFlag { get; set; }
        /// <summary>
        /// 兑换类型
        /// </summary>
        [Desc("兑换类型")]
        [Calc]
        public string PlanFlagName
        {
            get 
            {
                // Only "1" maps to 兑换礼券. Every other value, null included, maps to 兑换商品, matching
                // the '0' and '1' tags used in the entry joins.
                if (PlanFlag == "1")
                {
                    return "兑换礼券";
                }
                return "兑换商品";
            }
        }
    }
}
