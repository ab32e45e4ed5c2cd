/*
 * Stores branch-item rows singly or as a list, and checks whether a branch already carries an
 * item. The retail-price lookup is left to BranchItemDao.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

namespace PelmeRa.Bll
{
    public class BranchItemBiz : EntityBiz<BranchItemBiz, BranchItem>
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        [Transaction]
        public virtual void Insert2(List<BranchItem> obj)
        {
            // Each element goes through the overridden Insert, which does nothing beyond calling
            // base.Insert.
            foreach (var item in obj)
            {
                Insert(item);
            }
        }
        public override void Insert(BranchItem obj)
        {
            base.Insert(obj);
        }
        /// <summary>
        /// 判断机构商品是否重复
        /// </summary>
        public virtual bool IsExistBranchItem(string branchId, string itemId, double flowId)
        {
            EntityParams param = new EntityParams();
            // Rows for the same branch and item count as duplicates only when their FlowId
            // differs, so the row being edited never matches itself: a flowId of 12 adds a.FlowId
            // <> '12'.
            param.SqlFilter = string.Format(" a.BranchId = '{0}' and  a.ItemId ='{1}' and a.FlowId <> '{2}'", EscapeSql(branchId), EscapeSql(itemId), flowId);
            List<BranchItem> lbi = this.Session.ListByParams<BranchItem>(param);
            if (lbi.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取机构商品零售价
        /// </summary>
        public virtual double GetItemBranchRetailPrice(string itemId, string branchId)
        {
            return Get<BranchItemDao>().GetItemBranchRetailPrice(itemId, branchId);
        }
    }
}
