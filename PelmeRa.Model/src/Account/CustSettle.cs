/*
 * Maps a customer settlement header to CustSettle, aliased a, joining operator, customer,
 * approver, branch and sheet template for display names. Tax number, account, bank, address and a
 * phone-plus-address string are read through the customer join d at query time rather than stored
 * on the sheet. The approval-stage join matches the one on the customer expense sheet, but it
 * resolves the branch from OperBranchId, which is also the UserFilter column, instead of BranchId.
 * Rows sort newest OperDate first, and settlement lines come through Details.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 客户结算单主表实体类
    /// </summary>
    [Desc("客户结算单主表")]
    [Table("CustSettle")]
    [UserFilter("a.OperBranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Customer d on d.Id = a.CustomerId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Branch e on a.BranchId = e.Id
                   left join SysSheetTemplate z on z.SheetType = a.Type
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
    public class CustSettle : Entity
    {
        /// <summary>
        /// 单据编号PK
        /// </summary>		
        private string _id;
        // Id is the key that each CustSettleEntry stores in SheetId.
        [PK]
        [Desc("单据编号")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 业务类型
        /// </summary>		
        private string _type;
        [Desc("业务类型")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// 业务类型
        /// </summary>		
        [Desc("业务类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>		
        private string _customerid;
        [Desc("客户编码")]
        public string CustomerId
        {
            get { return _customerid; }
            set { _customerid = value; }
        }
        /// <summary>
        /// 机构
        /// </summary>		
        private string _branchid;
        // BranchId is the settlement branch shown as BranchName. The UserFilter and the
        // approval-stage lookup both use OperBranchId instead.
        [Desc("机构")]
        public string BranchId
        {
            get { return _branchid; }
            set { _branchid = value; }
        }

        // ISNULL turns a missing branch into an empty string, whereas the other derived names in
        // this class stay NULL when their left join finds nothing.
        [Desc("结算机构")]
        [Derive("ISNULL(e.Name,'')")]
        public string BranchName { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>		
        [Desc("客户名称")]
        [Derive("d.Name")]
        public string CustomerName { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>		
        private string _payway;
        [Desc("付款方式")]
        public string PayWay
        {
            get { return _payway; }
            set { _payway = value; }
        }
        /// <summary>
        /// 单据金额
        /// </summary>		
        private double _sheetamt;
        // SheetAmt and SheetPayAmt are separate properties. Nothing in this class derives either
        // one from the other or from the lines.
        [Desc("单据金额")]
        public double SheetAmt
        {
            get { return _sheetamt; }
            set { _sheetamt = value; }
        }
        /// <summary>
        /// 制单人
        /// </summary>		
        private string _operid;
        [Desc("制单人")]
        public string OperId
        {
            get { return _operid; }
            set { _operid = value; }
        }
        /// <summary>
        /// 制单人
        /// </summary>		
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>		
        private string _operbranchid;
        // OperBranchId is the UserFilter column and also feeds the approval join. If that branch's
        // Property is '9', the approval template is looked up under its ParentId.
        [Desc("制单机构")]
        public string OperBranchId
        {
            get { return _operbranchid; }
            set { _operbranchid = value; }
        }
        /// <summary>
        /// 制单日期
        /// </summary>		
        private DateTime _operdate;
        [Desc("制单日期")]
        public DateTime OperDate
        {
            get { return _operdate; }
            set { _operdate = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>		
        private string _approveoper;
        [Desc("审核人")]
        public string ApproveOper
        {
            get { return _approveoper; }
            set { _approveoper = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>		
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>		
        private DateTime _approvedate;
        [Desc("审核日期")]
        public DateTime ApproveDate
        {
            get { return _approvedate; }
            set { _approvedate = value; }
        }
        /// <summary>
        /// 审核状态
        /// </summary>		
        private bool _approveflag;
        // Once ApproveFlag is 1, StageName reads 已审核 regardless of what the stage join finds.
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag
        {
            get { return _approveflag; }
            set { _approveflag = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>		
        private string _memo;
        [Desc("备注")]
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }
        [Desc("税号")]
        [Derive("d.TaxNo")]
        public string TaxNo { get; set; }

        [Desc("账号")]
        [Derive("d.AccountNo")]
        public string AccountNo { get; set; }

        [Desc("开户行")]
        [Derive("d.Bank")]
        public string Bank { get; set; }

        [Desc("地址")]
        [Derive("d.Addr")]
        public string Addr { get; set; }

        // StageId must equal a SeqNum in a template with StatusFlag '1' for this sheet's Type and
        // resolved branch; otherwise StageName is NULL until approval.
        [Desc("多级审核")]
        public string StageId
        {
            get;
            set;
        }
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        {
            get;
            set;
        }
        [Desc("红冲状态")]
        public string RedState
        {
            get;
            set;
        }
        // RedState '0' reads 未红冲 and '1' reads 已红冲. Anything else, NULL included, reads 红冲.
        [Desc("红冲状态")]
        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName
        {
            get;
            set;
        }
        [Desc("红冲单据")]
        public string RedSheetId
        {
            get;
            set;
        }
        // Each part is wrapped in isnull before the +, because one NULL operand would turn the
        // whole concatenation NULL. A mobile M with no address gives M.
        [Desc("电话地址")]
        [Derive("isnull(d.Mobile,'')+isnull(d.Addr,'')")]
        public string CustomerTelAddr { get; set; }

        /// <summary>
        /// 本次付款金额
        /// </summary>
        [Desc("本次付款金额")]
        public double SheetPayAmt
        {
            get;
            set;
        }

        [OneToMany("SheetId")]
        public System.Collections.Generic.List<CustSettleEntry> Details
        {
            get
            {
                // Lines are fetched through the base GetChildren under the key Details, linked by
                // the child's SheetId.
                return GetChildren<CustSettleEntry>("Details");
            }
        }
    }
}
