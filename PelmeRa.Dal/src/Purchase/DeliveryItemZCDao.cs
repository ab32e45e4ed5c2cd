/*
 * Maintains DeliveryItem and DeliveryItemBranch rows keyed by SupplierId and Dtype. Save runs
 * caller-built SQL, and DeleteItemBranch clears both tables for one supplier and type in a single
 * batch. The Get methods return readers, and the Check methods return true on a positive count.
 * Every string filter goes through EscapeSql and sits inside quotes.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using System.Data;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Purchase
{
    /// <summary>
    /// DeliveryItem数据访问类。
    /// </summary>
    public class DeliveryItemZCDao : BaseDao
    {
        /// <summary>
        /// Doubles single quotes for use inside quoted literals; null stays null and formats as an
        /// empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void Save(string Sql)
        {
            // Executes the SQL as given; the affected-row count is not returned.
            Context.Execute(Sql);
        }

        public void DeleteItemBranch(string SupplierId, string Dtype)
        {

            // Both deletes reuse {0} and {1} and go in one command, so a supplier's items and
            // branch rows for that type are cleared together.
            string strSql = "delete DeliveryItem where SupplierId='{0}' and  Dtype='{1}';delete DeliveryItemBranch where SupplierId='{0}' and  Dtype='{1}';";
            strSql = string.Format(strSql, EscapeSql(SupplierId), EscapeSql(Dtype));

            Context.Execute(strSql);

        }


        /// <summary>
        /// 根据供应商获得适用品项
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public IDataReader GetDeliveryItemBySupplierId(string SupplierId, string Dtype)
        {
            string strSql = string.Format("select * from DeliveryItem where SupplierId='{0}' and Dtype='{1}'", EscapeSql(SupplierId), EscapeSql(Dtype));
            return Context.GetRecordReader(strSql);
        }


        public IDataReader GetDeliveryItemBranchBySupplierId(string SupplierId, string Dtype)
        {
            // The left join keeps branch rows whose BranchId matches no Branch row, such as '*',
            // and gives them a null Name.
            string strSql = string.Format("select a.*,b.Name from DeliveryItemBranch a left join Branch b on a.BranchId=b.Id  where a.SupplierId='{0}' and a.Dtype='{1}'", EscapeSql(SupplierId), EscapeSql(Dtype));
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 检查供应商下面允许添加相同的商品
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="SupplierId"></param>
        /// <param name="Dtype"></param>
        /// <returns></returns>
        public bool CheckItemSupplier(string ItemId, string SupplierId, string Dtype)
        {
            string strSql = @"select count(1) from DeliveryItem where ItemId='{0}' and SupplierId='{1}' and Dtype='{2}'";
            strSql = string.Format(strSql, EscapeSql(ItemId), EscapeSql(SupplierId), EscapeSql(Dtype));
            return BaseUtil.VarToInt(Context.GetScalar(strSql)) > 0;

        }

        /// <summary>
        /// 检查商品是否已经添加到适用门店
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public bool CheckBranchItemIdByZC(string BranchId, string ItemId)
        {
            // Counts only 'ZC' rows. Matching goes through the supplier, so an item is found for a
            // branch when any 'ZC' supplier listing that item also lists the branch.
            string strSql = @"select count(1) FROM DeliveryItemBranch a 
                           LEFT JOIN DeliveryItem b ON a.SupplierId = b.SupplierId 
                           where a.Dtype = 'ZC' AND b.Dtype = 'ZC' AND ItemId='{0}' and BranchId='{1}'";
            strSql = string.Format(strSql, EscapeSql(ItemId), EscapeSql(BranchId));

            return BaseUtil.VarToInt(Context.GetScalar(strSql)) > 0;
        }

        /// <summary>
        /// 检查本供应商是否存在进货价调整
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public bool CheckPriceAdjustSupplier(string SupplierId)
        {
            // True when the supplier has at least one PurchasePriceAdjust row of type 'PV'.
            string strSql = @"select count(1) from PurchasePriceAdjust where SupplierId='{0}' and Type='PV' ";
            strSql = string.Format(strSql, EscapeSql(SupplierId));

            return BaseUtil.VarToInt(Context.GetScalar(strSql)) > 0;
        }

        /// <summary>
        /// 根据FlowId获得数据
        /// </summary>
        /// <returns></returns>
        public IDataReader GetDeliveryItemByFlowId(string FlowId)
        {
            string strSql = string.Format(@"select a.* from DeliveryItem a where a.FlowId='{0}'", EscapeSql(FlowId));
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 根据SupplierId 和 Dtype ItemId Barcode 得到适用门店
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <param name="Dtype"></param>
        /// <returns></returns>
        public IDataReader GetDeliveryItemBranchBySupplierIdAndItemId(string SupplierId, string Dtype, string ItemId, string Barcode)
        {
            // Branch rows are joined to the supplier's items of the same Dtype. When the
            // DeliveryItem barcode is null, the item's own barcode is matched instead. A branch
            // with an empty ManageScope accepts every item; otherwise the item must appear in that
            // scope's entries. Two DeliveryItem rows for one item and barcode return each branch
            // twice.
            string strSql = string.Format(@"select a.*,b.Name from DeliveryItemBranch a 
                                        left join Branch b on a.BranchId=b.Id 
                                        left join DeliveryItem c on a.SupplierId=c.SupplierId  and a.Dtype=c.Dtype
                                        left join Item d on c.ItemId=d.Id 
                                        where a.SupplierId='{0}' and a.Dtype='{1}' and c.ItemId='{2}' and isnull(c.Barcode,d.Barcode)='{3}'
                                        and (isnull(b.ManageScope,'')='' or exists (select 1 from BranchManageScopeEntry where ScopeId=b.ManageScope and ItemId='{2}'))", EscapeSql(SupplierId), EscapeSql(Dtype), EscapeSql(ItemId), EscapeSql(Barcode));
            return Context.GetRecordReader(strSql);
        }


        /// <summary>
        /// 根据SupplierId 和 Dtype ItemId 得到适用门店
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <param name="Dtype"></param>
        /// <returns></returns>
        public IDataReader GetDeliveryItemBranchBySupplierIdAndItemIdNew(string SupplierId, string Dtype, string ItemId)
        {
            // Same as the method above but without the barcode test, so all barcodes of the item
            // match and one branch can appear once per matching DeliveryItem row.
            string strSql = string.Format(@"select a.*,b.Name from DeliveryItemBranch a 
                                        left join Branch b on a.BranchId=b.Id 
                                        left join DeliveryItem c on a.SupplierId=c.SupplierId  and a.Dtype=c.Dtype 
                                        where a.SupplierId='{0}' and a.Dtype='{1}' and c.ItemId='{2}'
                                        and (isnull(b.ManageScope,'')='' or exists (select 1 from BranchManageScopeEntry where ScopeId=b.ManageScope and ItemId='{2}'))", EscapeSql(SupplierId), EscapeSql(Dtype), EscapeSql(ItemId));
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 根据SupplierId和Dtype 获得DeliveryItemFlowId
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <param name="Dtype"></param>
        /// <returns></returns>
        public IDataReader GetDeliveryItemFlowId(string SupplierId, string Dtype)
        {
            // Returns whole DeliveryItem rows for the supplier and type, not only FlowId.
            string strSql = @"select * from DeliveryItem where SupplierId='{0}' and Dtype='" + EscapeSql(Dtype) + "' ";
            strSql = string.Format(strSql, EscapeSql(SupplierId));
            return Context.GetRecordReader(strSql);
        }
    }
}
