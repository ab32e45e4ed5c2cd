/*
 * Maintains which branches a supplier delivers to. Relation rows are listed by SupplierId or by
 * BranchId through Session.ListBy. Checked inserts, deleting all of a supplier's relations and
 * building the branch id string are left to SupplierBranchRelationDao.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll
{
    /// <summary>供应商配送门店的业务逻辑类。</summary>
    public class SupplierBranchRelationBiz : EntityBiz<SupplierBranchRelationBiz, PelmeRa.Model.SupplierBranchRelation>
    {
        public virtual List<PelmeRa.Model.SupplierBranchRelation> ListEntityBy(string supplierId)
        {
            return Session.ListBy<PelmeRa.Model.SupplierBranchRelation>("SupplierId", supplierId);
        }
        public virtual List<PelmeRa.Model.SupplierBranchRelation> ListEntityByBranchId(string branchId)
        {
            return Session.ListBy<PelmeRa.Model.SupplierBranchRelation>("BranchId", branchId);
        }
        /// <summary>
        /// The whole BranchIds list goes to the DAO in one call, and the DAO decides which ids are
        /// inserted or skipped.
        /// </summary>
        public virtual void CheckSupplierBranchRelationAndInsert(string supplierId, List<string> BranchIds)
        {
            Get<SupplierBranchRelationDao>().CheckSupplierBranchRelationAndInsert(supplierId, BranchIds);
        }
        public virtual void DeleteAllSupplierBranchRelationBySupplierId(string supplierId)
        {
            Get<SupplierBranchRelationDao>().DeleteAllSupplierBranchRelationBySupplierId(supplierId);
        }
        /// <summary>
        /// 获取供应商的门店
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public virtual string GetSupplierBranchRelationBranchIds(string supplierId)
        {
            // Returns the DAO's single string for the supplier; the DAO sets its format.
            return Get<SupplierBranchRelationDao>().GetSupplierBranchRelationBranchIds(supplierId);
        }
    }

}
