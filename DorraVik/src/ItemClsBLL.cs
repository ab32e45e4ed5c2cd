/*
 * Passes item-category queries straight to ItemClsDAO and returns its lists, single records or
 * DataTables unchanged. Each call creates a new DAO instance, and this class keeps no state of its
 * own. The one piece of shared state it touches is the static NeedForceRefresh flag on ItemClsDAO,
 * which ForceLoadCache sets to true.
 */
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class ItemClsBLL
    {
        public List<ItemCls> List()
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.List();
        }
        /// <summary>
        /// 出品
        /// </summary>
        /// <returns></returns>
        public DataTable GetItemClsFromFreshGood(string branchNo)
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.GetItemClsFromFreshGood(branchNo);
        }
        /// <summary>
        /// 获取大类列表
        /// </summary>
        /// <returns></returns>
        public List<ItemCls> GetParentList()
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.GetParentList();
        }
        /// <summary>
        /// 获取类别列表
        /// </summary>
        /// <returns></returns>
        public List<ItemCls> GetClsListByParent(string Id)
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.GetClsListByParent(Id);
        }

        /// <summary>
        /// Static because it only sets a flag on the DAO type and needs no instance. It loads
        /// nothing itself and returns at once.
        /// </summary>
        public static void ForceLoadCache()
        {
            MiraRen.ItemClsDAO.NeedForceRefresh = true;
        }
        /// <summary>
        /// 获取类别列表
        /// </summary>
        /// <returns></returns>
        public List<ItemCls> GetClsListByChild(string Id)
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.GetClsListByChild(Id);
        }
        public ItemCls Load(string Id)
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.Load(Id);
        }

        /// <summary>
        /// clsIds is passed through as one string, and any splitting or format rule for it is left
        /// to the DAO.
        /// </summary>
        public DataTable GetClsStockNegativeByClsIds(string clsIds)
        {
            ItemClsDAO dao = new ItemClsDAO();
            return dao.GetClsStockNegativeByClsIds(clsIds);
        }

        public DataTable GetItemCls(string id, string name)
        {
            ItemClsDAO itemCls = new ItemClsDAO();
            return itemCls.GetItemCls(id,name);
        }
    }
}
