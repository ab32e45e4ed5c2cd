/*
 * Holds a request that ties a MAC address to an applicant operator and a branch. It also carries
 * an approval flag, an authorization type, a memo and a FlowId key field.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    public class SysMacAddrUnionOperator : Entity
    {
        [Desc("所属机构编码")]
        public string OperBranchId { set; get; }
        [Desc("MAC地址")]
        public string MACAddr { set; get; }
        [Desc("申请人")]
        public string OperId { set; get; }
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { set; get; }
        [Desc("授权类型")]
        [CharBool]
        public string AddType { set; get; }
        [Desc("备注")]
        public string Memo { set; get; }
        [Desc("主键")]
        public string FlowId { set; get; }
    }

}
