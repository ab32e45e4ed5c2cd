/*
 * Maintains a supplier's self-purchase items and their applicable branches for one dtype, and
 * answers lookups about them. Save replaces the settings by running the DAO deletion and then
 * inserting every given item and branch through the Session. The other methods forward supplier,
 * dtype, item, barcode or branch keys to DeliveryItemZCDao and return a DataTable or a bool.
 */
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;

namespace PelmeRa.Bll.Purchase
{
    /// <summary>
    /// 自采(直通/直调)供应商商品 业务逻辑
    /// </summary>
    public partial class DeliveryItemZCBiz : EntityBiz<DeliveryItemZCBiz, DeliveryItemZC>
    {
        /// <summary>
        /// 重存供应商某类型的自采商品与适用门店: 先清去原设置, 再存入给定的商品与门店
        /// </summary>
        [Transaction]
        public virtual void Save(List<DeliveryItemZC> items, List<DeliveryItemBranchZC> branches, string supplierId, string dtype)
        {
            // Deleting first makes Save a replacement rather than a merge: settings missing from
            // the lists are lost, and empty lists clear everything for this supplier and dtype.
            // The inserted objects are not stamped with supplierId or dtype here, so callers must
            // fill those in.
            Get<DeliveryItemZCDao>().DeleteItemBranch(supplierId, dtype);
            foreach (DeliveryItemZC item in items)
            {
                // Items are inserted before branches, each exactly as given, with no duplicate
                // checks.
                Session.Insert(item);
            }
            foreach (DeliveryItemBranchZC branch in branches)
            {
                Session.Insert(branch);
            }
        }

        /// <summary>
        /// 清除供应商某类型的自采商品与适用门店
        /// </summary>
        public virtual void DeleteItemBranch(string supplierId, string dtype)
        {
            // Runs the same deletion that Save starts with, without inserting anything afterwards.
            Get<DeliveryItemZCDao>().DeleteItemBranch(supplierId, dtype);
        }

        /// <summary>
        /// 供应商某类型的适用门店
        /// </summary>
        public virtual DataTable GetDeliveryItemBranchBySupplierId(string supplierId, string dtype)
        {
            return DbUtil.ConvertTable(Get<DeliveryItemZCDao>().GetDeliveryItemBranchBySupplierId(supplierId, dtype));
        }

        /// <summary>
        /// 供应商某商品条码的适用门店
        /// </summary>
        public virtual DataTable GetDeliveryItemBranchBySupplierIdAndItemId(string supplierId, string dtype, string itemId, string barcode)
        {
            return DbUtil.ConvertTable(Get<DeliveryItemZCDao>().GetDeliveryItemBranchBySupplierIdAndItemId(supplierId, dtype, itemId, barcode));
        }

        /// <summary>
        /// 供应商某类型设置的流水号
        /// </summary>
        public virtual DataTable GetDeliveryItemFlowId(string supplierId, string dtype)
        {
            return DbUtil.ConvertTable(Get<DeliveryItemZCDao>().GetDeliveryItemFlowId(supplierId, dtype));
        }

        /// <summary>
        /// 商品是否属于供应商的此类自采商品
        /// </summary>
        public virtual bool CheckItemSupplier(string itemId, string supplierId, string dtype)
        {
            return Get<DeliveryItemZCDao>().CheckItemSupplier(itemId, supplierId, dtype);
        }

        /// <summary>
        /// 门店的此商品是否为直调商品
        /// </summary>
        public virtual bool CheckBranchItemIdByZC(string branchId, string itemId)
        {
            return Get<DeliveryItemZCDao>().CheckBranchItemIdByZC(branchId, itemId);
        }
    }
}
