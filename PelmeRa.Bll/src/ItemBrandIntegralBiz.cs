/*
 * Brand points settings: an existence check by brand, a bulk insert inside one transaction, a full
 * listing through the session, and a delete done by the DAO.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll {
	/// <summary>
	///品牌积分设置数据操作类
	/// </summary>
    public class ItemBrandIntegralBiz : EntityBiz<ItemBrandIntegralBiz, ItemBrandIntegral>
    {

        /// <summary>
        /// 是否存在相同的厂商
        /// </summary>
        /// <param name="id">商品品牌</param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            // The id is normalised with VarToStr before the search; a match counts only if the
            // found row also has a non-empty ItemBrandId, so no match or a blank id gives false.
            id = BaseUtil.VarToStr(id);
            ItemBrandIntegral model = Session.SearchBy<ItemBrandIntegral>("ItemBrandId", id);
            if (model != null && BaseUtil.VarToStr(model.ItemBrandId) != "")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        [Transaction]
        public virtual void InsertMList(List<ItemBrandIntegral> IntegralList)
        {
            // Each row goes through Proxy.Insert inside the [Transaction] method; an empty list
            // inserts nothing.
            foreach (ItemBrandIntegral model in IntegralList)
            {
                Proxy.Insert(model);
            }
        }

        /// <summary>
        /// 返回商品品牌积分
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemBrandIntegral> ListAll()
        {

            return Session.ListAll<ItemBrandIntegral>();
        }

        /// <summary>
        /// 删除商品品牌积分
        /// </summary>
        public virtual void DeleteItemBrandInte()
        {
            // Takes no arguments; which rows go is decided by ItemBrandIntegralDao.Delete.
            base.Get<ItemBrandIntegralDao>().Delete();
        }
    }
}
