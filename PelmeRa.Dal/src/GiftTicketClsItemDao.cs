/*
 * Replaces the product list of a gift-ticket class in one batch: a delete of all its
 * GiftTicketClsItem rows, then one insert per list entry. A null or empty list therefore just
 * clears the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Dal
{
    public class GiftTicketClsItemDao : BaseDao
    {
        /// <summary>
        /// 保存提货券商品
        /// </summary>
        /// <param name="list"></param>
        public void SaveList(string giftTicketClsId, List<GiftTicketClsItem> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("delete from GiftTicketClsItem where GiftTicketClsId='{0}';", EscapeSql(giftTicketClsId));
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    sb.AppendFormat("insert into GiftTicketClsItem(GiftTicketClsId,ItemId,Barcode) values('{0}','{1}','{2}');",
                    EscapeSql(giftTicketClsId), EscapeSql(list[i].ItemId), EscapeSql(list[i].Barcode));
                }
            }
            Context.Execute(sb.ToString());
        }

        /// <summary>
        /// Doubles single quotes so each value fits inside the quoted literals of the batch.
        /// Convert.ToString turns a null into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
