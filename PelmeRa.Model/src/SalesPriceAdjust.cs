/*
 * Maps a wholesale special price sheet header to the SalesPriceAdjust table, holding the branch
 * scope in BranchFlag and BranchId, a BeginDate to EndDate window, an EffectFlag, approval fields
 * and cancellation fields. Names come from joins: b and c resolve the maker and approver in
 * Operator, ds resolves DocumentSummaryId through the DocumentSummary dictionary, and the m
 * subquery finds the current approval stage by matching StageId to SeqNum and Type to SheetType
 * for the branch taken from OperBranchId. When that branch's Property is '9' its ParentId is used,
 * so a sheet made there follows its parent's approval template. Rows list newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 批发特价单
    /// </summary>
    [Desc("批发特价单"), Table("SalesPriceAdjust")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                    left join Operator c on c.Id = a.ApproveOper 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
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
    [OrderBy(@" a.OperDate desc ")]
    public class SalesPriceAdjust : Entity
    {        
        /// <summary>
        ///单据编号
        /// </summary>
        [PK,Desc("单据编号")]
        public string Id{get; set;}

        /// <summary>
        ///类型
        /// </summary>
        [Desc("类型")]
        public string Type { get; set; }

        /// <summary>
        ///机构范围状态
        /// </summary>
        [Desc("机构范围状态")]
        public string BranchFlag{get; set;}

        /// <summary>
        ///机构
        /// </summary>
        [Desc("机构编码")]
        public string BranchId{get; set;}

        /// <summary>
        ///生效日期
        /// </summary>
        [Desc("开始日期")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        ///结束日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }

        /// <summary>
        ///单据状态
        /// </summary>
        [Desc("单据状态"), CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId{get; set;}

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName{get; set;}

        /// <summary>
        ///操作日期
        /// </summary>
        [Desc("操作日期")]
        public DateTime OperDate{get; set;}

        /// <summary>
        ///操作人所属机构
        /// </summary>
        [Desc("操作人所属机构")]
        public string OperBranchId{get; set;}
        
        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper{get; set;}

        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人"), Derive("c.Name")]
        public string ApproveOperName{get; set;}

        /// <summary>
        ///审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        ///审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        [Desc("备注")]
        public string Memo{get; set;}
        /// <summary>
        ///单据摘要
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        /// <summary>
        ///单据摘要
        /// </summary>

        [Desc("单据摘要"), Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }


        /// <summary>
        ///终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }

        /// <summary>
        ///终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        /// <summary>
        ///终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }
        
        /// <summary>
        ///明细项
        /// </summary>
        [OneToMany("SheetId")]
        public List<SalesPriceAdjustEntry> Details
        {
            // Gives the sheet's special price lines, each a SalesPriceAdjustEntry whose SheetId,
            // the column named in the OneToMany attribute, links it to this header's Id; the
            // literal "Details" handed to the base Entity's GetChildren is this property's own
            // name. Each line holds a PromotionFlag resolved through the PromotionType dictionary,
            // a Discount marked Precision(4) and a PromotionPrice with no Precision attribute.
            // Unlike the customer price entries, a line whose BarcodeName is blank shows plain
            // b.Name with no unit name appended.
            get { return GetChildren<SalesPriceAdjustEntry>("Details"); }
        }

    }
}
