using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// SheetNoOutput starts null, so a target sheet number never set stays null. The outgoing and
    /// receiving branches are separate from the operator's branch.
    /// </summary>
    [Proc("Pm_Pr_Auto_SheetTrans")]
    public class SheetTrans : StoredProc
    {

        /// <summary>
        /// 源单号
        /// </summary>
        public string SheetId;
        /// <summary>
        /// 类型
        /// </summary>
        public string SheetType;
        /// <summary>
        /// 发货门店
        /// </summary>
        public string OutBranchId;
        /// <summary>
        /// 收货门店
        /// </summary>
        public string InBranchId;
        /// <summary>
        /// 操作人编码
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作门店编码
        /// </summary>
        public string OperBranchId;
        /// <summary>
        /// 目标单号
        /// </summary>
        public string SheetNoOutput;
    }
}
