/*
 * Maps a customer item price-adjustment sheet header to the CustomerAdjustPrice table, with its
 * line items reached through Details. The JoinTables text fills the derived fields: Operator b
 * gives OperName, Operator c gives ApproveOperName and Customer d gives CustomerName. Subquery m
 * finds the current stage name in an active approval template (StatusFlag '1') by matching three
 * things: StageId against SeqNum, Type against SheetType, and a branch. That branch is the sheet's
 * OperBranchId, or its ParentId when that branch's Property is '9'. StageName shows '已审核' once
 * ApproveFlag is 1, and m's SeqName otherwise. Rows come back newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户商品价格调价单
    /// </summary>
    [Desc("客户商品价格调价单")]
    [Table("CustomerAdjustPrice")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Customer d on d.Id=a.CustomerId
                   left join Operator c on c.Id = a.ApproveOper 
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
    public class CustomerAdjustPrice : Entity
    {
        /// <summary>
        /// 单据编码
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
        /// 客户编码
        /// </summary>
        [Desc("客户编码")]
        public string CustomerId { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        [Derive("d.Name")]
        [Desc("客户名称")]
        public string CustomerName { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人名称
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
        /// 审核人ID
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人名称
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
        /// 多级审核ID
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核名称
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        #region 客户商品价格调价单子表
        /// <summary>
        /// 客户商品价格调价单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<CustomerAdjustPriceEntry> Details
        {
            // Loads the line items through the base class's GetChildren, keyed by the property
            // name "Details". OneToMany("SheetId") links each CustomerAdjustPriceEntry to this
            // header: the entry's SheetId holds this sheet's Id. Renaming the property without
            // changing the string would break that lookup. There is no setter, so callers get
            // whatever list GetChildren returns. For example, a sheet whose Id is S001 should list
            // the entries whose SheetId is S001, each holding its own item, price type, discount
            // and new price.
            get { return GetChildren<CustomerAdjustPriceEntry>("Details"); }
        }
        #endregion
    }
}
