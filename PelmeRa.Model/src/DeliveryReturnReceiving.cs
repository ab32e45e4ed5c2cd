/*
 * Maps the DeliveryReturnReceiving header row, with Derive properties read from the JoinTables
 * aliases: b gives the sheet name, c, d and g the branch names, f and h the operator names, and ds
 * the summary name. The t join sums the stored RetailSubAmt column of this sheet's
 * DeliveryReturnReceivingEntry rows, counting nulls as 0. StageName shows a fixed approved label
 * when ApproveFlag is 1. Otherwise it takes the name of the active multi-approval stage whose
 * SeqNum equals StageId for this Type and branch, where a branch with Property '9' is matched
 * through its ParentId. OrderBy lists sheets newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配退收货单
    /// </summary>
	[Desc("配退收货单"), Table("DeliveryReturnReceiving")]
    [UserFilter("a.DCBranchId;a.BranchId:a.ApproveFlag='1'")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT SheetId,SUM(isnull(RetailSubAmt,0)) as SumCRetailSubAmt FROM DeliveryReturnReceivingEntry  GROUP BY SheetId) t on t.SheetId = a.Id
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
    public class DeliveryReturnReceiving : Entity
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
        #endregion

        /// <summary>
        /// 子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<DeliveryReturnReceivingEntry> Details
        {
            // Children are DeliveryReturnReceivingEntry rows whose SheetId equals this header's
            // Id, as the OneToMany key states; the entry class joins back through d.id = a.SheetId
            // on the same link. The getter and setter both pass the key "Details", and the two
            // must stay identical so that reads and writes address one child list. Amount and
            // IndustryAmt are stored header columns that this property never recomputes from the
            // lines, and SumCRetailSubAmt is taken from the t join rather than from this list.
            get { return GetChildren<DeliveryReturnReceivingEntry>("Details"); }
            // Assigning a list only hands it to SetChildren under the same key the getter reads;
            // nothing here totals the lines or updates Amount, IndustryAmt or SumCRetailSubAmt, so
            // any header figures that must match the new lines have to be set separately.
            set { SetChildren("Details", value); }
        }
    }
}
