/*
 * Models a purchase plan sheet and its branch rows. The join string reads creator, approver and
 * salesman names from Operator as b, c and d, and the type name from SysSheetTemplate as z. It
 * builds bn.BranchNames with STUFF and FOR XML PATH: for branches A and B it builds ",A,B", and
 * STUFF drops the first comma to give "A,B". It also takes the current stage as m from active
 * approval templates that match StageId and Type. StageName shows 已审批 once ApproveFlag is 1 and
 * m's stage name before that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购计划单主表
    /// </summary>
    [DescAttribute("采购计划单主表"), TableAttribute("PurchasePaln")]
    [JoinTablesAttribute(
                    @" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Operator d on d.Id = a.SalesMan 
                   left join SysSheetTemplate z on z.SheetType = a.Type   
                   left join (
	                    select  a.Id AS SheetId,STUFF((select ',' + BranchName from
                            (
		                        select a.SheetId,b.Name AS BranchName
		                        from PurchasePalnBranch a 
		                        left join Branch b on b.Id=a.BranchId 
		                    ) t 
		                    where SheetId = a.Id  for xml path('')),1,1,'') as BranchNames 
	                    from PurchasePaln a  group by a.Id 
                   )  bn on a.Id=bn.SheetId   
                   left join (
                        select mf.SeqNum,max(mf.SeqName) StageName,mt.SheetType,max(mb.BranchId) BranchId,mt.StatusFlag 
                               from MultipleApproveFlow mf 
                               left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                               left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                               group by mf.SeqNum,mt.SheetType,mt.StatusFlag 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type 
                ")]
    [OrderBy(" a.OperDate desc ")]
    public class PurchasePaln : Entity
    {
        #region 字段
        /// <summary>
        /// 编号
        /// </summary>
        [PK]
        [DescAttribute("单据编号")]
        public string Id { get; set; }


        /// <summary>
        /// 类型
        /// </summary>
        [DescAttribute("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [DescAttribute("单据类型"), Derive("z.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DescAttribute("单据转换状态")]
        public string ChangeStatus { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DescAttribute("单据转换状态"),CalcAttribute]
        public string ChangeStatusName
        {
            // Recomputed from ChangeStatus on every read and never stored on its own.
            get
            {
                // This is the default for every value other than "1", including null, empty and
                // "0".
                string _returnValue="未转单据";
                // An exact, case-sensitive string comparison, so values such as " 1" or "01" still
                // give 未转单据.
                if(this.ChangeStatus=="1")
                {
                    _returnValue = "已转单据";
                }
                // Always one of two texts, 未转单据 or 已转单据.
                return _returnValue;
            }
            // Any assigned value is discarded, so reads always reflect ChangeStatus and setting
            // this property does not change it.
            set
            {
            }
        }

        /// <summary>
        /// 业务员
        /// </summary>
        [DescAttribute("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [DescAttribute("业务员"), Derive("d.Name")]
        public string SalesManName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [DescAttribute("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("b.Name")]
        [DescAttribute("制单人")]
        public string OperName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [DescAttribute("制单机构")]
        public string OperBranchId { get; set; }


        /// <summary>
        /// 单据金额
        /// </summary>
        [DescAttribute("单据金额")]
        public double Amount { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [DescAttribute("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Derive("c.Name")]
        [DescAttribute("审核人")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [DescAttribute("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [DescAttribute("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DescAttribute("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>  
        [DescAttribute("多级审批")]
        public string StageId { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [DescAttribute("多级审批"), Derive("case when(a.ApproveFlag=1) then '已审批' else m.StageName end")]
        public string StageName { get; set; }
        #endregion

        #region 虚拟字段

        /// <summary>
        /// 采购仓
        /// </summary>
        [CalcAttribute]
        [DescAttribute("采购仓")]
        public string BranchIds { get; set; }

        /// <summary>
        /// 采购仓名称
        /// </summary>
        [DescAttribute("采购仓名称"), Derive("bn.BranchNames")]
        public string BranchNames { get; set; }

        #endregion

        #region 单据明细
        /// <summary>
        /// 单据详情
        /// </summary>
        [OneToMany("SheetId")]
        public List<PurchasePalnEntry> Details
        {
            // Reads PurchasePalnEntry children under the key "Details"; OneToMany("SheetId") links
            // each entry's SheetId to this sheet's Id.
            get { return base.GetChildren<PurchasePalnEntry>("Details"); }
            // Passes the assigned list to SetChildren under the same "Details" key, so code that
            // fills a new sheet can attach its entries here.
            set { base.SetChildren("Details", value); }
        }
        #endregion
    }

    /// <summary>
    /// 采购计划单机构区域表
    /// </summary>
    [DescAttribute("采购计划单主表"), TableAttribute("PurchasePalnBranch")]
    [JoinTablesAttribute(
                        @" left join Branch b on a.BranchId=b.Id")]
    public class PurchasePalnBranch : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 机构编号
        /// </summary>
        [DescAttribute("机构编号")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [DescAttribute("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

    }
}
