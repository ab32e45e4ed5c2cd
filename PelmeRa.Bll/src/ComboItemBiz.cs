/*
 * Combo item logic that replaces the base Insert, Update and Delete with ComboItemDao calls, each
 * marked with the Transaction attribute. Delete loads the combo first and throws if it is missing.
 * The remaining methods are lookups that turn DAO results into booleans or a classify id.
 */
using System;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Dal;
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Dal;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll
{
    public class ComboItemBiz : EntityBiz<ComboItemBiz, ComboItem>
    {
        [Transaction]
        public override void Insert(ComboItem item)
        {
            Get<ComboItemDao>().InsertComboItem(item);
        }

        [Transaction]
        public override void Update(ComboItem item)
        {
            Get<ComboItemDao>().UpdateComboItem(item);
        }

        [Transaction]
        public override void Delete(string Id)
        {
            // The load is only an existence check; a missing id raises "没有找到此套餐." before anything
            // is deleted.
            ComboItem item = Proxy.Load(Id);
            if (item == null)
            {
                throw new Exception("没有找到此套餐.");
            }
            Get<ComboItemDao>().DeleteComboItem(Id);
        }

        public virtual bool IsExistsCombo(string comboItemId)
        {
            return Get<ComboItemDao>().IsExistsCombo(comboItemId);
        }


        public virtual bool IsComboItem(string ItemId)
        {
            // True when the DAO reader gives at least one row for the item.
            return DbUtil.ConvertTableFromReader(Get<ComboItemDao>().IsComboItem(ItemId)).Rows.Count > 0;
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when the table is
        /// null or has no rows.
        /// </summary>
        public virtual string IsClassifyItem(string ItemId)
        {
            DataTable dt = DbUtil.ConvertTableFromReader(Get<ComboItemDao>().GetClassifyId(ItemId));
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return "";
        }

        public virtual bool ExistsClassifyItem(string ItemId)
        {
            return Get<ComboItemDao>().ExistsClassifyItem(ItemId);
        }

        /// <summary>
        /// 更新套餐售价
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="RetailPrice"></param>
        public virtual void UpdateComboItemRetailPrice(string ItemId, double RetailPrice)
        {
            Get<ComboItemDao>().UpdateComboItemRetailPrice(ItemId, RetailPrice);
        }
    }
}
