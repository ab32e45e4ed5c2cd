/*
 * Maps Distribution allocation-sheet headers keyed by Id, newest OperDate first, plus two plain
 * classes carried on their detail lines. The joins supply names: b gives the sheet type, c and e
 * the branches, and d and h the creator and approver. The subquery m supplies the approval stage:
 * an enabled flow (StatusFlag '1') whose SeqNum equals StageId and whose SheetType equals Type.
 * Its branch must be the center's ParentId when the center's Property is '9', otherwise the center
 * itself. StageName shows '已审核' once ApproveFlag is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanteTec.Model;
using LanteTec;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配送中心分货单主表实体
    /// </summary>
    [Desc("配送分货单主表")]
    [Table("Distribution")]
    [UserFilter("a.DCBranchId")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.DCBranchId 
                   left join Operator d on d.Id = a.OperId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Branch e on e.Id = a.OperBranchId 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' 
                       and m.SeqNum = a.StageId and m.SheetType = a.Type 
                       and m.BranchId = ( 
                               select case when Property = '9' then ParentId else Id end 
                               from Branch 
                               where Id = a.DCBranchId 
                              ) 
                    ")]
    [OrderBy(" a.OperDate desc ")]
    public class Distribution : Entity
    {
        #region 实体属性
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
        /// 配送中心编码
        /// </summary>
        [Desc("配送中心编码")]        
        public string DCBranchId { get; set; }

        /// <summary>
        /// 配送中心名称
        /// </summary>
        [Desc("配送中心")]
        [Derive("c.Name")]
        public string DCBranchName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("d.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构编码
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        [Derive("e.Name")]
        public string OperBranchName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// Filled from h.Name, the Operator whose Id equals ApproveOper. Because this is a left
        /// join, a sheet with no approver still returns a row, just without this name.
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
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 审核阶段名称
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [Desc("打印次数")]
        public int PrintCount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 配送机构
        /// </summary>
        [Desc("配送机构")]
        [Calc]
        public string BranchIds { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<DistributionEntry> Details
        {
            // OneToMany("SheetId") links the DistributionEntry rows whose SheetId equals this
            // sheet's Id.
            get { return GetChildren<DistributionEntry>("Details"); }
            // Unlike ComboItem and DCBranchRelation, this list can be replaced. It is stored under
            // the same "Details" key that the getter reads.
            set { SetChildren("Details", value); }
        }

        #endregion
    }

    /// <summary>
    /// A plain class, not derived from Entity and with no Table attribute. DistributionEntry keeps
    /// a list of these in its Calc member branchDetail, each pairing a sheet with a branch by id
    /// and name.
    /// </summary>
    public class DistributionBranch
    {
        public double FlowId { get; set; }
        public string SheetId { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }

    }

    /// <summary>
    /// Also plain and unmapped. DistributionEntry.branchQtyDetail holds these, each adding an item
    /// and four quantities to the sheet and branch fields that DistributionBranch carries.
    /// </summary>
    public class DistributionBranchEntry
    {
        public double FlowId { get; set; }
        public string SheetId { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }

        public string ItemId { get; set; }
        public double DistributionQty { get; set; }
        /// <summary>
        /// A plain property with no Derive, unlike DistributionEntry.StockQty, which is read from
        /// the Stock row for the sheet's distribution center and item.
        /// </summary>
        public double StockQty { get; set; }
        public double InTransferQty { get; set; }
        public double InDeliveryQty { get; set; }

    }
}
