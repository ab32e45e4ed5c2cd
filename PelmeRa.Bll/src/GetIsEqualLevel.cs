using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// IsEqualLevel starts at 0, the same as the "not same kind" code, so an unwritten result reads
    /// that way.
    /// </summary>
    [Proc("Dm_Pr_Get_IsEqualLevel")]
    public class GetIsEqualLevel : StoredProc
    {
        /// <summary>
        /// 发出调拨的门店
        /// </summary>
        public string BranchId;
        /// <summary>
        /// 接收调拨的门店
        /// </summary>
        public string DestBranchId;
        /// <summary>
        /// -1 上下级（sourcebranch是destbranch的上级）
        /// 0 非同类
        /// 1 同级
        /// </summary>
        public int IsEqualLevel;
    }
}
