/*
 * Lists, voids, deletes, checks and bulk-creates gift tickets. Bulk changes take a key string the
 * caller has already built; creation inserts entities one by one in a transaction.
 */
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal.Promotion;
using PelmeRa.Model.Promotion;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 礼券 业务逻辑
    /// </summary>
    public partial class GiftTicketMBiz : EntityBiz<GiftTicketMBiz, GiftTicketM>
    {
        /// <summary>券号与状态(keys 为调用方拼好的券号串)</summary>
        public virtual DataTable GetListByKeys(string keys)
        {
            // DbUtil.ConvertTable turns the Dao result into the returned table.
            return DbUtil.ConvertTable(Get<GiftTicketMDao>().GetListByKeys(keys));
        }

        /// <summary>作废(状态 9)多张礼券(keys 为调用方拼好的 'a','b' 串)</summary>
        public virtual void DestroyList(string keys)
        {
            Get<GiftTicketMDao>().DestroyListD(keys);
        }

        /// <summary>删除多张礼券(keys 为调用方拼好的 'a','b' 串)</summary>
        public virtual void DeleteList(string keys)
        {
            Get<GiftTicketMDao>().DeleteListD(keys);
        }

        /// <summary>券号是否已存在</summary>
        public virtual bool CheckId(string id)
        {
            // Session.Exists checks the primary key.
            return Session.Exists<GiftTicketM>(id);
        }

        /// <summary>批量生成礼券</summary>
        [Transaction]
        public virtual void InsertMList(List<GiftTicketM> list)
        {
            // All inserts share one transaction, so one failing ticket undoes the batch. The list
            // must not be null, because foreach would throw.
            foreach (GiftTicketM m in list)
            {
                Session.Insert(m);
            }
        }
    }
}
