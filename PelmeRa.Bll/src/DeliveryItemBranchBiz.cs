/*
 * Read-only branch lookups for delivery items. Each method asks DeliveryItemBranchDao for a data
 * reader and turns it into a DataTable with DbUtil.ConvertTableFromReader. The reader is filtered
 * by an id, by supplier, by supplier and type, or not filtered at all.
 */
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using PelmeRa.Model.Purchase;
namespace PelmeRa.Bll
{
    public class DeliveryItemBranchBiz : EntityBiz<DeliveryItemBranchBiz, DeliveryItemBranch>
    {

        public virtual DataTable SelectBranch(string id)
        {
            return DbUtil.ConvertTableFromReader(Get<DeliveryItemBranchDao>().SelectBranch(id));
        }

        public virtual DataTable GetBranchType(string SupplierId, string Type)
        {
            // SupplierId and Type are passed to the DAO unchanged, and the DAO decides how they
            // filter.
            return DbUtil.ConvertTableFromReader(Get<DeliveryItemBranchDao>().GetBranchType(SupplierId, Type));      
        }

        public virtual DataTable GetBranch(string SupplierId)
        {
            return DbUtil.ConvertTableFromReader(Get<DeliveryItemBranchDao>().GetBranch(SupplierId));
        }

        public virtual DataTable GetAllBranchByOldData()
        {
            return DbUtil.ConvertTableFromReader(Get<DeliveryItemBranchDao>().GetAllBranchByOldData());
        }
    }
}
