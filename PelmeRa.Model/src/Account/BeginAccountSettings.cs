/*
 * Maps one opening-balance row to the BeginAccountSettings table, aliased a, and joins Branch by
 * BranchId and Vip, Supplier or Customer by the same Id. Each of those three joins also requires a
 * different AccountFlag value, so at most one of v, s and c can match a given row. The derived
 * Name, SupId, CustId and VipId all branch on that same flag. Money is held as double, PaidAmt is
 * read as an absolute value, and the entity has no detail rows.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 期初账款表实体类
    /// </summary>
    [Desc("期初账款表")]
    [Table("BeginAccountSettings")]
    [JoinTables(@"left join Vip v on v.Id = a.Id and a.AccountFlag = '2'
                   left join Supplier s on s.Id = a.Id and a.AccountFlag = '0'
                   left join Customer c on c.Id = a.Id and a.AccountFlag = '1'
                   left join Branch b on a.BranchId = b.Id")]
    public class BeginAccountSettings : Entity
    {
        /// <summary>
        /// 流水号PK
        /// </summary>		
        private int _flowid;
        /// <summary>
        /// FlowId is the key column. Id is only a counterparty code, and the table it refers to
        /// depends on AccountFlag.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public int FlowId
        {
            get { return _flowid; }
            set { _flowid = value; }
        }
        /// <summary>
        /// 编码
        /// </summary>		
        private string _id;
        [Desc("编码")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 账款来源      ：0 供应商，1客户，2贵宾
        /// </summary>		
        private string _accountflag;
        /// <summary>
        /// Only '0', '1' and '2' select a joined name. Any other value, NULL included, leaves Name
        /// and all three per-type ids as empty strings.
        /// </summary>
        [Desc("账款来源")]
        public string AccountFlag
        {
            get { return _accountflag; }
            set { _accountflag = value; }
        }
        /// <summary>
        /// 款项类型名称
        /// </summary>		
        [Desc("款项类型名称")]
        [Derive("case when AccountType = '0' then '应收' when AccountType = '1' then '应付' else '' end")]
        public string AccountTypeName { get; set; }

        /// <summary>
        /// 款项类型      ：0 应收款，1应付款
        /// </summary>		
        private string _accounttype;
        /// <summary>
        /// AccountTypeName turns '0' into 应收 and '1' into 应付. Any other value, including NULL,
        /// falls to the else branch and yields an empty string.
        /// </summary>
        [Desc("款项类型")]
        public string AccountType
        {
            get { return _accounttype; }
            set { _accounttype = value; }
        }
        /// <summary>
        /// 名称
        /// </summary>		
        [Desc("名称")]
        [Derive("case when AccountFlag = '0' then s.Name when AccountFlag = '1' then c.Name when AccountFlag = '2' then v.Name else '' end")]
        public string Name { get; set; }

        /// <summary>
        /// 期初金额
        /// </summary>		
        private double _sheetamt;
        [Desc("期初金额")]
        public double SheetAmt
        {
            get { return _sheetamt; }
            set { _sheetamt = value; }
        }
        /// <summary>
        /// 期初日期
        /// </summary>		
        private DateTime _begindate;
        [Desc("期初日期")]
        public DateTime BeginDate
        {
            get { return _begindate; }
            set { _begindate = value; }
        }
        /// <summary>
        /// 机构编码
        /// </summary>		
        private string _branchid;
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
        [Derive("b.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 已收（付）金额
        /// </summary>		
        [Desc("已收（付）金额")]
        [Derive("ABS(a.PaidAmt)")]
        public double PaidAmt { get; set; }

        /// <summary>
        /// 付款状态
        /// </summary>		
        private string _status;
        /// <summary>
        /// PaidAmt just above is read through ABS, so a stored -50 and a stored 50 both show as 50,
        /// and the sign is not visible on the entity.
        /// </summary>
        [Desc("付款状态")]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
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
        /// <summary>
        /// SupId, CustId and VipId each copy a.Id only when AccountFlag matches their type, and are
        /// '' otherwise. For example, flag '1' with Id C001 gives CustId C001 while SupId and VipId
        /// are empty.
        /// </summary>
        [Calc]
        [Derive("case when AccountFlag = '0' then a.Id else '' end")]
        public string SupId
        {
            get;
            set;
        }
        [Calc]
        [Derive("case when AccountFlag = '1' then a.Id else '' end")]
        public string CustId
        {
            get;
            set;
        }
        [Calc]
        [Derive("case when AccountFlag = '2' then a.Id else '' end")]
        public string VipId
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the three ids above, DenyEdit has no Derive expression, so nothing in this class
        /// sets its value.
        /// </summary>
        [Calc]
        public bool DenyEdit { get; set; }
    }
}
