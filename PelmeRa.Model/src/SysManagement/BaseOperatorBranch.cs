/*
 * Maps one row linking an operator code to a branch code, keyed by FlowId. The class-level join to
 * Branch under alias b lets a query return the branch name with each link.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 配送人员权限表 BaseOperatorBranch
    /// </summary>
    [Desc("配送人员权限")]
    [Table("BaseOperatorBranch")]
    [Join("Branch", "b", "b.Id=a.BranchId")]
    public class BaseOperatorBranch : Entity
    {
        [PK]
        [Desc("流水号")]
        public string FlowId { set; get; }
        [Desc("用户编码")]
        public string OperId { set; get; }
        [Desc("机构编码")]
        public string BranchId { set; get; }
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { set; get; }
    }
}
