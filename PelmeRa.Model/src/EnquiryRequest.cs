/*
 * Maps the goods-request sheet header to table EnquiryRequest and, through JoinTables, attaches
 * the sheet type name, the requesting, distribution-center and maker branches, the maker,
 * salesman, approver and canceller names, two dictionary names and the current approval stage.
 * Type drives two joins: the SysSheetTemplate name and the stage subquery m, which matches an
 * active template by Type and StageId for the sheet's branch or, when that branch's Property is
 * '9', its ParentId. StageName shows '已审核' once ApproveFlag is 1. UserFilter names both BranchId
 * and DCBranchId, the second with the condition ApproveFlag='1'. Detail lines are
 * EnquiryRequestEntry rows linked by SheetId.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model
{
    /// <summary>
    /// 要货申请单主表
    /// </summary>
    [Desc("要货申请单主表")]
    [Table("EnquiryRequest")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Operator _f on _f.Id = a.SalesMan 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Dict:ReceiveStatus y on y.Id = a.ReceiveStatus   
                   LEFT JOIN Operator X ON A.CancelOper=X.Id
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
    public class EnquiryRequest : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [Desc("打印次数")]
        public int PrintCount { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        [Derive("b.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 要货机构
        /// </summary>
        [Desc("要货机构")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 配送中心编码
        /// </summary>
        [Desc("配送中心编码")]
        public string DCBranchId { get; set; }

        /// <summary>
        /// 配送中心
        /// </summary>
        [Desc("配送中心")]
        [Derive("d.Name")]
        public string DCBranchName { get; set; }

        /// <summary>
        /// 模版编码
        /// </summary>
        [Desc("模版编码")]
        public string TemplateId { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("_f.Name")]
        public string SalesManName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>
        [Desc("收货状态")]
        public string ReceiveStatus { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>
        [Desc("收货状态")]
        [Derive("y.Name")]
        public string ReceiveStatusName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("f.Name")]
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
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        [Derive("g.Name")]
        public string OperBranchName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("h.Name")]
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
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [Calc]
        public string EffectFlagName { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        [Derive("X.Name")]
        public string CancelOperName { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 智能要货
        /// </summary>
        [Desc("智能要货")]
        public string IsAuto { get; set; }

        /// <summary>
        /// 订金金额
        /// </summary>
        [Desc("订金金额")]
        public double OrderAmount { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        /// <summary>
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }

        /// <summary>
        /// 配送日
        /// </summary>
        [Desc("配送日")]
        public DateTime DeliveryDate { get; set; }

        /// <summary>
        /// 享钱支付
        /// </summary>
        [Desc("享钱支付")]
        [Calc]
        public bool IsEvtatixApprove { get; set; }

        /// <summary>
        /// 享钱支付方式
        /// </summary>
        [Desc("享钱支付方式")]
        [Calc]
        public string EvtatixPayWay { get; set; }

        /// <summary>
        ///  要货申请单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<EnquiryRequestEntry> Details
        {
            // EnquiryRequestEntry reads several of its values through this header: its JoinTables
            // inner-joins EnquiryRequest D on SheetId, so an entry whose header row is missing
            // drops out of entry queries, and it uses D.DCBranchId for distribution-center stock
            // (StockQty), D.BranchId for the requesting branch's stock (EnquiryStockQty) and
            // D.TemplateId for the template's minimum and maximum quantities. Changing any of
            // those three header fields changes what the entries show the next time they are read.
            get
            {
                // Uses the same key literal as the setter below; the two must stay identical.
                return GetChildren<EnquiryRequestEntry>("Details");
            }
            set
            {
                SetChildren("Details", value);
            }
        }
    }
}
