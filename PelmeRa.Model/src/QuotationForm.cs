/*
 * Maps a quotation sheet header to the QuotationForm table, with the main row as alias a and each
 * Derive expression reading an alias set up in JoinTables: b, c and f are Operator rows for maker,
 * salesman and approver, d is the customer, and z and ds supply dictionary names. Subquery m finds
 * the approval stage whose SeqNum equals StageId for this sheet type and branch. A branch with
 * Property '9' is looked up by its ParentId, so branch S01 with parent H01 uses H01's template.
 * StageName shows '已审核' once ApproveFlag is 1, else m's stage name, or null with no match.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报价单主表
    /// </summary>
    [Desc("报价单主表")]
    [Table("QuotationForm")]
    [JoinTables(" left join Operator b on b.Id = a.OperId \r\n                   left join Operator c on c.Id = a.SalesMan \r\n                   left join Customer d on d.Id = a.CustomerId \r\n                   left join Branch e on e.Id = a.BranchId \r\n                   left join Operator f on f.Id = a.ApproveOper \r\n                   left join Dict:SheetType z on z.Id = a.Type\r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   left join  (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag from MultipleApproveFlow mf \r\n                                left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                                left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on (m.StatusFlag=1 and m.SeqNum=a.StageId and  m.SheetType=a.Type and   m.BranchId=(select case when Property='9' then ParentId else Id end from Branch where Id=a.BranchId) )")]
    [OrderBy(" a.OperDate desc ")]
    public class QuotationForm : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK, Desc("单据编码")]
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
        [Derive("z.Name")]
        public string TypeName { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 客户编码
        /// </summary>
        [Desc("客户编码")]
        public string CustomerId { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        [Desc("客户")]
        [Derive("d.Name")]
        public string CustomerName { get; set; }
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
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }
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
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("f.Name")]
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
        #region Lazy loading

        /// <summary>
        /// 报价明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<QuotationFormEntry> Details
        {
            // Read-only list of the sheet's lines: [OneToMany("SheetId")] ties each
            // QuotationFormEntry by its SheetId to this Id, and the string passed to GetChildren
            // repeats the property name. Each line in turn joins this header back as alias d to
            // take its BranchId, which selects the branch retail price the line falls back on when
            // its own stored RetailPrice is zero.
            get { return GetChildren<QuotationFormEntry>("Details"); }
        }
        #endregion
    }
}
