/*
 * Maps an other income-and-expense sheet header to OtherExpense, aliased a, with the same joins as
 * the customer expense sheet except the customer. Operator, branch, approver, sheet template and
 * Dict:RPFlag fill the derived names. The flattened approval tables give StageName by matching
 * StageId, Type and the sheet's branch, or that branch's ParentId when its Property is '9'. Rows
 * sort newest OperDate first and lines come through Details; unlike the two customer sheets, this
 * class has no RedState or RedSheetId.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 其它收支单主表实体类
    /// </summary>
    [Desc("其它收支单主表")]
    [Table("OtherExpense")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type 
                   left join Dict:RPFlag g on g.Id=a.RPFlag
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
    public class OtherExpense : Entity
    {

        /// <summary>
        /// 单据编号PK
        /// </summary>		
        private string _id;
        // Id is the sheet key; the OneToMany link on Details expects each line's SheetId to hold
        // it.
        [PK]
        [Desc("单据编号")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 单据类型
        /// </summary>		
        private string _type;
        // Type is matched against SysSheetTemplate.SheetType for TypeName and against the approval
        // template's SheetType for StageName, so it drives both lookups.
        [Desc("单据类型")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// 单据类型
        /// </summary>		
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 收付标志
        /// </summary>		
        private int _rpflag;
        // RPFlag is an int joined to Dict:RPFlag by Id. A value with no dictionary entry leaves
        // RPFlagName NULL through the left join.
        [Desc("收付标志")]
        public int RPFlag
        {
            get { return _rpflag; }
            set { _rpflag = value; }
        }
        /// <summary>
        /// 收付标志
        /// </summary>		
        [Desc("收付标志")]
        [Derive("g.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>		
        private string _branchid;
        // BranchId is the UserFilter column and the branch used to find the approval stage. For a
        // branch whose Property is '9', its ParentId is used instead.
        [Desc("机构编码")]
        public string BranchId
        {
            get { return _branchid; }
            set { _branchid = value; }
        }
        /// <summary>
        /// 机构名称
        /// </summary>		
        [Desc("机构名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>		
        private double _sheetamt;
        // SheetAmt is a stored header value; nothing in this class sums it from Details.
        [Desc("单据金额")]
        public double SheetAmt
        {
            get { return _sheetamt; }
            set { _sheetamt = value; }
        }
        /// <summary>
        /// 付款日期
        /// </summary>		
        private DateTime _paydate;
        [Desc("付款日期")]
        public DateTime PayDate
        {
            get { return _paydate; }
            set { _paydate = value; }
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
        // OperBranchId is stored, but both the UserFilter and the approval join here use BranchId
        // rather than this column.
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
        // OperDate drives the default newest-first order.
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
        // Once ApproveFlag is 1, StageName reads 已审核 without regard to the stage join.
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
        // StageId is compared with SeqNum in the approval join. If no stage row matches, StageName
        // is NULL while the sheet is unapproved.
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
        /// <summary>
        /// 其它收支单从表列表
        /// </summary>
        [OneToMany("SheetId")]
        public System.Collections.Generic.List<OtherExpenseEntry> Details
        {
            // Lines are fetched through the base GetChildren under the key Details, matched on the
            // child's SheetId.
            get
            {
                return GetChildren<OtherExpenseEntry>("Details");
            }
        }
    }
}
