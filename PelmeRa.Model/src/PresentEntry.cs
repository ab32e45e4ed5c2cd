/*
 * Describes the header of a gift receipt sheet stored in the PresentEntry table. It has stored
 * columns plus name columns derived in SQL from the JoinTables aliases, with alias a as the header
 * row. BranchId is the receiving warehouse and also serves as the UserFilter column and the branch
 * used to find the approval step in m. RedStateName maps RedState '0' to '未红冲' and '1' to '已红冲',
 * and any other value, including null, falls to the ELSE branch and shows '红冲'. Line items are
 * PresentEntryEntry rows reached through Details by SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // The joins match the pre-return header, minus the terminating operator, return reason and
    // return-state lookups, and TypeName again comes from SysSheetTemplate by SheetType. In m the
    // branch whose template applies is a.BranchId, or its ParentId when that branch's Property is
    // '9'. StageName, derived below, reads '已审核' once ApproveFlag is 1, and otherwise m's step
    // name, which is null when no active template step matches StageId and Type. RedSheetId is a
    // plain column that no join here reads. Rows sort newest OperDate first.
    [Table("PresentEntry")]
    [Desc("赠送入库单主表")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.SalesMan 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type
                   left join Dict:SaleWay x on x.Id = a.SaleWay 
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
    public class PresentEntry : Entity
    {
        #region Model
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
        /// 单据类型
        /// </summary>
        [Derive("z.SheetName")]
        [Desc("单据类型")]
        public string TypeName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 收货仓
        /// </summary>
        [Derive("e.Name")]
        [Desc("收货仓")]
        public string BranchName { get; set; }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [Derive("d.Name")]
        [Desc("供应商")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Derive("x.Name")]
        [Desc("经销方式")]
        public string SaleWayName { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        [Desc("税额")]
        public double TaxAmt { get; set; }

        /// <summary>
        /// 付款日期
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }

        /// <summary>
        /// 创建人编码
        /// </summary>
        [Desc("创建人编码")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("b.Name")]
        [Desc("制单人")]
        public string OperName { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Derive("f.Name")]
        [Desc("审核人")]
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
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        [Desc("多级审核")]
        public string StageName { get; set; }

        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Derive("ds.Name")]
        [Desc("单据摘要")]
        public string DocumentSummaryName { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        public string RedState { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        [Desc("红冲状态")]
        public string RedStateName { get; set; }

        /// <summary>
        /// 红冲单据
        /// </summary>
        [Desc("红冲单据")]
        public string RedSheetId { get; set; }
        #endregion

        // SheetId is the column named for linking PresentEntryEntry rows to this header's Id.
        [OneToMany("SheetId")]
        public List<PresentEntryEntry> Details
        {
            // The GetChildren key is the property name, as in the other headers, and without a
            // setter the list property cannot be reassigned.
            get { return GetChildren<PresentEntryEntry>("Details"); }
        }
    }
}
