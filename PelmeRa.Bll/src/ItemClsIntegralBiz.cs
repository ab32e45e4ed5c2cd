/*
 * Category points settings: an existence check by category, a bulk insert inside one transaction,
 * a full listing through the session, and a delete done by the DAO.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll {
	/// <summary>
	///类别积分设置数据操作类
	/// </summary>
    public class ItemClsIntegralBiz : EntityBiz<ItemClsIntegralBiz, ItemClsIntegral> {

        /// <summary>
        /// 是否存在相同的商品类别
        /// </summary>
        /// <param name="id">商品类别</param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            // The id is normalised with VarToStr before the search; a match counts only if the
            // found row also has a non-empty ItemClsId, so no match or a blank id gives false.
            id = BaseUtil.VarToStr(id);
            ItemClsIntegral model = Session.SearchBy<ItemClsIntegral>("ItemClsId", id);
            if (model != null && BaseUtil.VarToStr(model.ItemClsId) != "")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        [Transaction]
        public virtual void InsertMList(List<ItemClsIntegral> IntegralList)
        {
            // Each row goes through Proxy.Insert inside the [Transaction] method; an empty list
            // inserts nothing.
            foreach (ItemClsIntegral model in IntegralList)
            {
                Proxy.Insert(model);
            }
        }

        /// <summary>
        /// 返回商品类别积分
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemClsIntegral> ListAll()
        {

            return Session.ListAll<ItemClsIntegral>();
        }

        /// <summary>
        /// 删除商品类别积分
        /// </summary>
        public virtual void DeleteItemClsInte()
        {
            // Takes no arguments; which rows go is decided by ItemClsIntegralDao.Delete.
            base.Get<ItemClsIntegralDao>().Delete();
        }
    }
}
