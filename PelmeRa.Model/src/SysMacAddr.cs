using System;
using ZalvoRa.Core;
using System.Data.SqlClient;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Approved computer per operator. All joins are left joins, so a missing branch or operator
    /// shows as '-' rather than dropping the row.
    /// </summary>
    [Desc("授权电脑"), Table("SysMacAddr"), JoinTables(@" left join Branch b on b.Id = a.OperBranchId
                   left join Operator c on c.Id = a.OperId
                   left join Operator d on d.Id = a.ApproveOper")]
    public class SysMacAddr : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK()]
        public int FlowId { set; get; }
        /// <summary>
        /// 所属机构
        /// </summary>
        [Desc("所属机构编码")]
        public string OperBranchId { set; get; }

        /// <summary>
        /// 所属机构名称
        /// </summary>
        [Desc("所属机构名称"), Derive("isnull(b.Name,'-')")]
        public string BranchName { set; get; }

        /// <summary>
        /// 用户编码
        /// </summary>
        [Desc("用户编码")]
        public string OperId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [Desc("姓名"), Derive("isnull(c.Name,'-')")]
        public string OperName { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        [Desc("申请人"),Calc()]
        public string OperInfo
        { get { return string.Format("[{0}]{1}", OperId, OperName); } set { } }
        /// <summary>
        /// Display text such as "[001]Head office", built from the branch code and the joined name.
        /// It is computed on read, so the setter ignores assigned values.
        /// </summary>
        [Desc("归属机构"),Calc()]
        public string BranchInfo
        { get { return string.Format("[{0}]{1}", OperBranchId, BranchName); } set { } }
         
        /// <summary>
        /// 申请时间
        /// </summary>
        [Desc("申请时间")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 电脑编号
        /// </summary>
        [Desc("电脑编号")]
        public string MACAddr { get; set; }

        /// <summary>
        /// 状态标志
        /// </summary>
        [Desc("启用状态"),CharBool(),Column("ApproveFlag")]
        public bool StatusFlag { set; get; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        [Desc("审核人姓名"),Derive("d.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [Desc("审核时间")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 最后登录时间
        /// </summary>
        [Desc("最后登录时间")]
        public DateTime LastLoginDate { get; set; }
    }
}
