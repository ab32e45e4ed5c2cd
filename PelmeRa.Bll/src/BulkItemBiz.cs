/*
 * Business rules for bulk items and their component entries. The existence and usage checks go
 * either through the session, the BulkItemDao or a CheckDelete stored procedure, and return
 * booleans or DataTables for callers to act on. Two delete checks exist: CheckItemIsUsed asks the
 * stored procedure, and CheckDelete asks the DAO whether components already have business records.
 * GetBulkItemEntryList maps DAO rows to light BulkItemEntry objects.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll
{
    public class BulkItemBiz : EntityBiz<BulkItemBiz, BulkItem>
    {
        /// <summary>
        /// 检查ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            id = id.VarToStr();

            BulkItem model = Session.SearchBy<BulkItem>("Id", id);

            // A found record only counts when its Id is not empty.
            return model != null && model.Id.VarToStr() != "";
        }
        public virtual DataTable IsExistSheet(string ItemId)
        {
            ItemId = ItemId.VarToStr();
            //验证散装商品单据是否存在
            return DbUtil.ConvertTable(Get<BulkItemDao>().IsExistSheet(ItemId));
        }

        /// <summary>
        /// 判断父件是否已经存在相同的子件
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual bool IsExistItem(string parentId, string ItemId)
        {
            parentId = parentId.VarToStr();
            ItemId = ItemId.VarToStr();

            // True when the DAO returns at least one row for this parent and child pair.
            return DbUtil.ConvertTable(Get<BulkItemDao>().IsExistItem(parentId, ItemId)).Rows.Count > 0;
        }

        public virtual bool IsBulkItem(string ItemId, int type = 0)
        {
            return Get<BulkItemDao>().IsBulkItem(ItemId, type);
        }

        public virtual DataTable CheckBulkItem(string key)
        {
            return DbUtil.ConvertTable(Get<BulkItemDao>().CheckBulkItem(key));
        }

        /// <summary>
        /// Runs the CheckDelete procedure with Type "BulkItem"; RetParm of -1 means the item is in
        /// use, in which case RetMsg carries the procedure's message and the method returns true.
        /// Any other RetParm leaves RetMsg empty and returns false.
        /// </summary>
        public virtual bool CheckItemIsUsed(string key, out string RetMsg)
        {
            CheckDelete proc = new CheckDelete();
            proc.Type = "BulkItem";
            proc.KeyValue = key;
            Session.ExecProc(proc);
            var ret = proc.RetParm;
            RetMsg = "";
            if (ret == -1)
            {
                RetMsg = proc.RetMsg;
            }
            return proc.RetParm == -1;
        }


        /// <summary>
        /// Returns false, with a message naming the key, when the DAO reports that the item's
        /// components have business records; otherwise true with an empty message.
        /// </summary>
        public virtual bool CheckDelete(string key,out string msg)
        {
            bool ret = true;

            msg = string.Empty;
            if (Get<BulkItemDao>().CheckBulkDelete(key))
            {
                msg = "散装商品[" + key + "]的成分已发生业务，不能删除。";
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// ids is passed unchanged to the DAO. Only BulkItemId and ItemId are filled in each entry;
        /// other properties keep their defaults.
        /// </summary>
        public virtual List<BulkItemEntry> GetBulkItemEntryList(string ids)
        {
            DataTable dt = DbUtil.ConvertTable(Get<BulkItemDao>().GetBulkItemEntryList(ids));
            List<BulkItemEntry> lst = new List<BulkItemEntry>();
            foreach (DataRow row in dt.Rows)
            {
                lst.Add(new BulkItemEntry 
                { 
                    BulkItemId=row["BulkItemId"].VarToStr(),
                    ItemId=row["ItemId"].VarToStr()
                });
            }
            return lst;
        }
    }
}
