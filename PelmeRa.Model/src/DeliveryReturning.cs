/*
 * Maps the DeliveryReturning header row, with Derive properties read from the JoinTables aliases.
 * The sheet, branch, operator and summary names come the same way as for the receiving header.
 * ReasonName is looked up in Dict:DeliveryReturn by ReasonId, and DeliveryStatus in
 * Dict:ReceiveStatus by DeliveryState. The t join sums the stored RetailSubAmt and ReturnQty
 * columns of this sheet's DeliveryReturningEntry rows into SumCRetailSubAmt and SheetQty, counting
 * nulls as 0. RedStateName maps RedState '0' and '1' to two fixed labels, and any other value,
 * including null, to a third. SheetType and TextItemNo are Calc properties with plain storage and
 * no Derive expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配退单
    /// </summary>
	[Desc("配退单"), Table("DeliveryReturning")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Dict:DeliveryReturn y on y.Id = a.ReasonId
                   left join Dict:ReceiveStatus z on z.Id = a.DeliveryState
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT SheetId,SUM(isnull(RetailSubAmt,0)) as SumCRetailSubAmt,SUM(isnull(ReturnQty,0)) as SheetQty FROM DeliveryReturningEntry  GROUP BY SheetId) t on t.SheetId = a.Id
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
    public class DeliveryReturning : Entity
    {
        #region 表字段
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
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        [Derive("b.SheetName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        [Desc("打印次数")]
        public int PrintCount { get; set; }
        /// <summary>
        /// 出入库标志
        /// </summary>
        [Desc("出入库标志")]
        public int IOFlag { get; set; }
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
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        [Desc("机构")]
        [Derive("c.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }
        /// <summary>
        /// 单据行费
        /// </summary>
        [Desc("单据行费")]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Derive("t.SumCRetailSubAmt")]
        public double SumCRetailSubAmt { get; set; }
        /// <summary>
        /// 单据数量
        /// </summary>
        [Desc("单据数量")]
        [Derive("t.SheetQty")]
        public double SheetQty { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Desc("退货原因")]
        public string ReasonId { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Desc("退货原因")]
        [Derive("y.Name")]
        public string ReasonName { get; set; }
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
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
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
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        [Calc]
        public string SheetType { get; set; }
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
        /// 收货状态
        /// </summary>
        [Desc("收货状态")]
        [Derive("z.Name")]
        public string DeliveryStatus { get; set; }
        /// <summary>
        /// 收货状态
        /// </summary>
        [Desc("收货状态")]
        public string DeliveryState { get; set; }
        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        public string RedState { get; set; }
        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }
        /// <summary>
        /// 红冲单据
        /// </summary>
        [Desc("红冲单据")]
        public string RedSheetId { get; set; }
        /// <summary>
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }
        /// <summary>
        /// 13位18位重量单价码
        /// </summary>
        [Desc("13位18位重量单价码"), Calc]
        public string TextItemNo { get; set; }
        #endregion
        /// <summary>
        /// 子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<DeliveryReturningEntry> Details
        {
            // Children are DeliveryReturningEntry rows whose SheetId equals this header's Id, per
            // the OneToMany key and the entry's d.id = a.SheetId join. The getter and setter pass
            // the same "Details" key, and the two must stay identical so that both address one
            // list. SheetQty and SumCRetailSubAmt come from the t join over the stored line
            // columns, not from this in-memory list. A line added here therefore shows up in those
            // two figures only when they are next read through that join, and never through this
            // property.
            get { return GetChildren<DeliveryReturningEntry>("Details"); }
            // Assigning a list only passes it to SetChildren under the key the getter reads.
            // Amount, IndustryAmt, SheetQty and SumCRetailSubAmt are not touched here.
            // DeliveryState and RedState are not touched either, so callers that change lines must
            // maintain header totals and states themselves.
            set { SetChildren("Details", value); }
        }
    }
}
