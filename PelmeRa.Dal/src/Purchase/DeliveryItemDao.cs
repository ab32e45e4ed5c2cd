/*
 * Answers questions about DeliveryItem records for the 'ZP' and 'ZC' types. The checks count
 * matching rows, join to DeliveryItemBranch by supplier where branches matter, and return true
 * when the count is positive. ListForTree supplies the supplier list used as tree nodes.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using System.Data;

namespace PelmeRa.Dal.Purchase
{
	/// <summary>
	/// DeliveryItem数据访问类。
	/// </summary>
	public class DeliveryItemDao : BaseDao
	{

		#region 树形结构代码


		/// <summary>
		/// 得到所有供应商
		/// </summary>
		/// <returns></returns>
		public IDataReader ListForTree(string strSql)
		{
			string mysql = "";

			// Each active supplier becomes a root node with an empty ParentId and count 0. Id 'S01
			// ' with Name Foods shows as [S01]Foods. The caller's strSql is appended directly, so
			// it must continue the WHERE clause, for example starting with " and".
			mysql = @" select
                            a.Id,
                            '['+rtrim(a.Id)+']'+a.Name as Name,                      
                            '' as ParentId,
                            0 as count 
                            from Supplier a where   a.Status = '1' ";

			return Context.GetRecordReader(mysql + strSql);

		}

		#endregion

		/// <summary>
		/// 是否存在同一供应商的商品资料
		/// </summary>
		/// <param name="SupplierId">供应商</param>
		/// <param name="ItemId">商品</param>
		/// <param name="FlowId"></param>
		/// <returns></returns>
		public bool IsExistSupplierItem(string SupplierId, string ItemId, string FlowId)
		{
			//存在修改
			string sql = "select count(SupplierId) from DeliveryItem where Dtype='ZP' and SupplierId=" + SqlUtil.GetSQLValue(SupplierId) + " and ItemId=" + SqlUtil.GetSQLValue(ItemId);
			// When editing, the record's own FlowId is excluded so it does not count as a
			// duplicate of itself; a new record passes an empty FlowId.
			if (!string.IsNullOrEmpty(FlowId))
			{
				sql += " and FlowId<>" + SqlUtil.GetSQLValue(FlowId);
			}
			return BaseUtil.VarToInt(Context.GetScalar(sql)) != 0;
		}

		/// <summary>
		/// 供应商是否已使用
		/// </summary>
		/// <param name="supplierId"></param>
		/// <returns></returns>
		public bool IsUsed(string supplierId)
		{
			string sql = "select count(SupplierId) from DeliveryItem where Dtype='ZP' and  SupplierId=" + SqlUtil.GetSQLValue(supplierId);
			return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
		}
		/// <summary>
		/// 商品是否在供应商与供应商商品或者供应商与商品中同时存在
		/// </summary>
		/// <param name="BranchId"></param>
		/// <param name="SupplierId"></param>
		/// <param name="ItemId"></param>
		/// <returns></returns>
		public bool IsDeliveryItem(string BranchId, string SupplierId, string ItemId)
		{
			// The Dtype test on a in the WHERE clause drops branch rows that have no DeliveryItem,
			// so the left join behaves as an inner join. A '*' branch row covers every branch.
			string sql = "select count(1) from DeliveryItemBranch e left join DeliveryItem a  on a.SupplierId=e.SupplierId\r\nwhere (e.BranchId=" + SqlUtil.GetSQLValue(BranchId) + " or e.BranchId='*') and e.SupplierId=" + SqlUtil.GetSQLValue(SupplierId) + " and ItemId=" + SqlUtil.GetSQLValue(ItemId) + " And a.Dtype='ZP' AND e.Dtype='ZP'";
			return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
		}

		/// <summary>
		/// 判断自采商品是否在适用门店内
		/// </summary>
		/// <param name="ItemId">商品</param>
		/// <param name="BranchId">门店</param>
		/// <returns></returns>
		public virtual bool IsDeliverySelfPurchaseItem(string ItemId, string BranchId)
		{
			// An empty item or branch returns false without querying. Only an exact BranchId match
			// counts here, and unlike IsDeliveryItem, a '*' row is not treated as a wildcard.
			if (!string.IsNullOrEmpty(ItemId) && !string.IsNullOrEmpty(BranchId))
			{
				string strSql = @" select count(1) From DeliveryItem Left join  DeliveryItemBranch
				            on DeliveryItem.SupplierId = DeliveryItemBranch.SupplierId
				            where DeliveryItem.Dtype='ZC' and DeliveryItemBranch.Dtype='ZC' and DeliveryItem.ItemId ='{0}' and DeliveryItemBranch.BranchId='{1}'";
				return BaseUtil.VarToInt(Context.GetScalar(string.Format(strSql, ItemId.Replace("'", "''"), BranchId.Replace("'", "''")))) > 0;
			}
			else
			{
				return false;
			}
		}
	}
}
