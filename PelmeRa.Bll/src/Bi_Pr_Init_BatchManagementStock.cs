/*
 * Supplies a type, an item id and an operator id to Bi_Pr_Init_BatchManagementStock through public
 * fields, and the class adds no behavior to StoredProc.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 初始化商品批号管理库存
    /// </summary>
    [Proc("Bi_Pr_Init_BatchManagementStock")]
    public class Bi_Pr_Init_BatchManagementStock : StoredProc
    {
        /// <summary>
        /// //商品类型
        /// </summary>
        public string Type;
        public string ItemId;
        public string OperId;
    }
}
