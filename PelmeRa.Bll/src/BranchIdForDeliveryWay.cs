/*
 * Pairs a delivery way id with the branch to look up for the Bi_Pr_Get_BranchIdForDeliveryWay
 * procedure, and both fields are strings that start as null.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Get_BranchIdForDeliveryWay")]
    public class BranchIdForDeliveryWay : StoredProc
    {
        /// <summary>
        /// 配送方式
        /// </summary>
        public string wayid;
        /// <summary>
        /// 要查询默认仓库的门店
        /// </summary>
        public string branchidsearch;
    }
}
