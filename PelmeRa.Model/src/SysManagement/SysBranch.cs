/*
 * Maps branch rows with their authorization fields. It joins Operator under alias b to show the
 * name of the operator the authorization belongs to.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 机构
    /// </summary>
    [Desc("机构")]
    [Table("Branch")]
    [Join("Operator", "b", "b.id = a.AuthBelongOperId")]
    public class SysBranch : Entity
    {
        [PK]
        public string Id { set; get; }
        public string Name { set; get; }
        public string AuthBelongOperId { set; get; }
        [Derive("b.Name")]
        public string AuthBankOperName { set; get; }
        public string UnionPayFlag { set; get; }
        public string AuthMemo { set; get; }
        /// <summary>
        /// True only when UnionPayFlag, read as text, is exactly "0". For example, "0" gives true
        /// and "1" gives false.
        /// </summary>
        [Desc("授权启用状态")]
        [Calc]
        public bool AuthStatus { get { return BaseUtil.VarToStr(UnionPayFlag) == "0";} }
    }
}
