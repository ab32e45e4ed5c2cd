/*
 * Serves item brand data: id lists, existence checks, a delete check, batch insert and DataTable
 * queries for tree and item views. Entity reads go through Session with an SQL filter. Other reads
 * go through ItemBrandDao, and DbUtil.ConvertTable turns their results into DataTables.
 * CheckDelete runs the same CheckDelete procedure used for bulletin types, with Type "ItemBrand".
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品品牌
    /// </summary>
    public class ItemBrandBiz : EntityBiz<ItemBrandBiz, ItemBrand>
    {
        /// <summary>
        /// 获取所有商品品牌编码
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAllItemBrandIds()
        {
            var result = new List<string>();
            using (var reader = Get<ItemBrandDao>().GetAllItemBrandIds())
            {
                while (reader.Read())
                {
                    // Only the first column is read, with its padding trimmed. The using block
                    // disposes the reader after the loop.
                    result.Add(reader[0].ToString().Trim());
                }
            }
            return result;
        }
        /// <summary>
        /// 检查是否可以删除.
        /// </summary>
        /// <param name="key">编码</param>
        /// <param name="msg">无法删除的原因</param>
        /// <returns></returns>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "ItemBrand";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // Only -1 blocks deletion. Any other return value gives true, with msg left empty.
            if (cd.RetParm == -1)
            {
                msg = "商品品牌编码[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否存在该品牌编码.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            ItemBrand itemBrand = Session.SearchBy<ItemBrand>("Id", id);
            return itemBrand != null && BaseUtil.VarToStr(itemBrand.Id) != "";
        }

        /// <summary>
        /// 是否存在该品牌名称.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            ItemBrand itemBrand = Session.SearchBy<ItemBrand>("Name", name);
            // True when a brand with this name exists under a different Id, compared
            // case-insensitively, so saving a brand under its own name passes.
            return itemBrand != null && BaseUtil.VarToStr(itemBrand.Id) != "" &&
                BaseUtil.VarToStr(itemBrand.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }
         /// 批量插入
        /// <summary>
        /// 插入品牌
        /// </summary>
        [LanteTec.Bll.Transaction]
        public virtual void Insert2(List<PelmeRa.Model.ItemBrand> obj)
        {
            // Each brand goes through the Insert override in list order. An exception stops the
            // loop at that element.
            foreach (PelmeRa.Model.ItemBrand oj in obj)
            {
                Insert(oj);
            }
        }
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="obj"></param>
        public override void Insert(PelmeRa.Model.ItemBrand obj)
        {
            base.Insert(obj);
        }
        /// <summary>
        /// 根据ID查询数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual List<ItemBrand> SearchById(string id)
        {
            List<ItemBrand> list = null;
            try
            {
                EntityParams eon = new EntityParams();
                // GetSQLValue turns the id into an SQL literal. The list holds every brand whose
                // Id matches it.
                eon.SqlFilter = " 1=1 and a.Id=" + SqlUtil.GetSQLValue(id);
                list = Session.ListByParams<ItemBrand>(eon);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }
        //商品品牌录入界面使用
        public virtual List<ItemBrand> SearchByPrId(string id, string brandid) 
        {
            List<ItemBrand> list = null;
             try
            {
                // id is used only in this check. When the DAO finds no row for id and brandid, the
                // method returns null rather than an empty list. Otherwise brands are listed by
                // brandid alone.
                if (DbUtil.ConvertTable(Get<ItemBrandDao>().GetItemBrandIdByPrId(id, brandid)).Rows.Count == 0)
                {
                    return list;
                }
                EntityParams eon = new EntityParams();                
                eon.SqlFilter = " 1=1 and a.Id=" + SqlUtil.GetSQLValue(brandid);
                list = Session.ListByParams<ItemBrand>(eon);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }
        /// <summary>
        /// 节点展开事件
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual DataTable ListForTreeAsyn(string where = "")
        {
            // An empty where is passed to the DAO as is.
            return DbUtil.ConvertTable(Get<ItemBrandDao>().ListForTreeAsyn(where));
        }

        /// <summary>
        /// 通过商品获取品牌
        /// </summary>
        /// <param name="ids">选择商品ID串</param>
        /// <returns></returns>
        public virtual DataTable GetItemBrandByIds(string ids)
        {
            // ids reaches the DAO unchanged, as one string of item ids.
            return DbUtil.ConvertTable(Get<ItemBrandDao>().GetItemBrandByIds(ids));
        }
    }
}
