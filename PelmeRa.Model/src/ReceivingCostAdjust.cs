/*
 * Header row of a purchase cost adjustment sheet, read from table ReceivingCostAdjust under alias
 * a, carrying UserFilterAttribute on a.BranchId and an order clause of OperDate descending. The
 * join adds branch, supplier, creator (d) and approver (f) names, plus the current approval stage
 * from the multiple-approve flow, template and branch tables. That stage row must have StatusFlag
 * '1', SeqNum equal to StageId, the same SheetType, and a branch equal to the sheet branch's
 * ParentId when that branch has Property '9', otherwise the branch itself; a Property '9' branch
 * with ParentId P uses P's stages. Line items hang off Details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
    /// 采购成本调整主表
    /// </summary>
    [DescAttribute("采购成本调整主表")]
	[TableAttribute("ReceivingCostAdjust")]
    [UserFilterAttribute("a.BranchId")]
    [JoinTablesAttribute(" left join Branch b on a.BranchID = b.Id \r\n                   left join Supplier c on a.SupplierId=c.Id\r\n                   left join Operator d on a.OperId=d.Id\r\n                   left join Operator f on a.ApproveOper=f.Id \r\n                left join (\r\n                        select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                            from MultipleApproveFlow mf \r\n                left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                        ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.SheetType and m.BranchId = ( \r\n                                                                                                                    select case when Property = '9' then ParentId else Id end \r\n                                                                                                                        from Branch \r\n                                                                                                                        where Id = a.BranchId \r\n                                                                                                                    )\r\n                   \r\n                    ")]
    [OrderByAttribute(" a.OperDate desc ")]
    public class ReceivingCostAdjust : LanteTec.Model.Entity
    {
        #region 单据编号 [Id]
        /// <summary>
        /// 单据编号
        /// </summary>
        [PKAttribute]
        [DescAttribute("单据编号")]
        public string Id { get; set; }
        #endregion

        #region 单据类型标识
        /// <summary>
	    /// 单据类型标识
	    /// </summary>
        [DescAttribute("单据类型")]			
		public string SheetType {get; set;}
        #endregion

        #region 机构编码
        /// <summary>
        /// 机构编码
        /// </summary>
        [DescAttribute("机构编码")]
        public string BranchId { get; set; }
        #endregion
        #region 机构
        /// <summary>
        /// 机构
        /// </summary>
        [DeriveAttribute("b.Name")]
        [DescAttribute("机构名称")]
        public string BranchName { get; set; }

        #endregion
        #region 供应商编码
        /// <summary>
        /// 供应商编码
        /// </summary>
        [DescAttribute("供应商编码")]
        public string SupplierId { get; set; }
        #endregion
        #region 供应商
        /// <summary>
        /// 供应商
        /// </summary>
        [DeriveAttribute("c.Name")]
        [DescAttribute("供应商")]
        public string SupplierName { get; set; }
        #endregion
        #region 供应商经营方式
        /// <summary>
	    /// 供应商经营方式
	    /// </summary>
        [DescAttribute("供应商经营方式")]
        public string SellWay { get; set; }
        #endregion
        #region 外部单号
        /// <summary>
        /// 外部单号
        /// </summary>
        [DescAttribute("验收入库单号")]
        public string VoucherId { get; set; }
        #endregion
        #region 单据金额
        /// <summary>
	    /// 单据金额
	    /// </summary>
        [DescAttribute("单据金额")]			
		public double SheetAmt {get; set;}
        #endregion
        
        #region 制单人
        /// <summary>
        /// 制单人
        /// </summary>
        [DescAttribute("制单人")]
        public string OperId { get; set; }
        #endregion
        #region 操作员
        /// <summary>
        /// 操作员
        /// </summary>
        [DeriveAttribute("d.Name")]
        [DescAttribute("制单人")]
        public string OperName { get; set; }

        #endregion
        #region 审核人
        /// <summary>
        /// 审核人
        /// </summary>
        [DeriveAttribute("f.Name")]
        [DescAttribute("审核人")]
        public string ApproveOperName { get; set; }
        #endregion
        #region 制单日期
        /// <summary>
        /// 制单时间
        /// </summary>
        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }
        #endregion
        #region 制单人所在机构
        // Branch of the sheet's creator. The stage lookup in the join above is keyed by
        // a.BranchId, not by this value, whereas SupplierDelivery keys the same lookup by its
        // OperBranchId; keep the difference in mind when copying join text between the two.
        [DescAttribute("制单人所属机构")]
        public string OperBranchId { get; set; }
        #endregion
        #region 审核人
        /// <summary>
        /// 操作员ID
        /// </summary>
        [DescAttribute("审核人")]
        public string ApproveOper { get; set; }
        #endregion
        #region 审核日期
        /// <summary>
        /// 操作时间
        /// </summary>
        [DescAttribute("审核日期")]
        public DateTime ApproveDate { get; set; }
        #endregion
        #region 审核标志
        /// <summary>
        /// 审核标志
        /// </summary>
        [DescAttribute("审核标志")]
        [CharBoolAttribute]
        public bool ApproveFlag { get; set; }
        #endregion
        #region 多级审核标志
        /// <summary>
	    /// 多级审核标志
	    /// </summary>
        [DescAttribute("多级审核标志")]			
		public string StageId {get; set;}
        #endregion
        #region 多级审核
        /// <summary>
	    /// 多级审核
	    /// </summary>
        [DeriveAttribute("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        [DescAttribute("多级审核")]
        public string StageName { get; set; }
        #endregion
        #region 备注
        /// <summary>
	    /// 备注
	    /// </summary>
        [DescAttribute("备注")]			
		public string Memo {get; set;}
        #endregion
        /// <summary>
        ///关联表
        /// </summary>
        [OneToManyAttribute("SheetId")]
        public List<PelmeRa.Model.ReceivingCostAdjustEntry> Details
        {
            // Getter and setter share the key "Details"; OneToManyAttribute names SheetId, a
            // column of ReceivingCostAdjustEntry, as the link to this header.
            get
            {
                // Returns the list the base Entity holds under "Details", typed as
                // ReceivingCostAdjustEntry.
                return GetChildren<PelmeRa.Model.ReceivingCostAdjustEntry>("Details");
            }
            // Unlike SupplierDelivery.Details, this property can be assigned, so a caller can hand
            // a whole list of entries to the base Entity.
            set
            {
                // Stores the list under the same "Details" key the getter reads; renaming one key
                // without the other breaks the round trip.
                SetChildren("Details", value);
            }
        }
    }
}
