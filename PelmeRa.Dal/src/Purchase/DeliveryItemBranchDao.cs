/*
 * Reads and writes the DeliveryItemBranch rows that attach branches to delivery-item records. Rows
 * are addressed by DeliveryItemId or by SupplierId and Dtype. The class also lists all branches
 * together with their property name and region.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using System.Data;

namespace PelmeRa.Dal.Purchase
{
	/// <summary>
	/// DeliveryItemBranch数据访问类。
	/// </summary>
	public class DeliveryItemBranchDao : BaseDao
	{
		/// <summary>
		/// Doubles single quotes so values fit inside the quoted literals below; null stays null.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		#region SheetBranchGrant

		/// <summary>
		/// 查询适用门店
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public IDataReader SelectBranch(string Id)
		{
			string str = "select BranchId from DeliveryItemBranch where DeliveryItemId='"+ EscapeSql(Id) + "'";
			return Context.GetRecordReader(str);
		}

		/// <summary>
		/// 根据id删除
		/// </summary>
		/// <param name="FlowId"></param>
		public void delete(double FlowId)
		{

			// Removes every branch row for the record. Calling delete and then
			// InsertSheetBranchGrant once per branch replaces the record's branch set, whereas
			// inserting alone adds rows beside the existing ones.
			Context.Execute("delete from DeliveryItemBranch where DeliveryItemId=" + SqlUtil.GetSQLValue(FlowId));

		}

		public void InsertSheetBranchGrant(double FlowId, string BranchId)
		{
			Context.Execute("insert into DeliveryItemBranch(DeliveryItemId,BranchId)values(" + SqlUtil.GetSQLValue(FlowId) + "," + SqlUtil.GetSQLValue(BranchId) + ")");

		}

		/// <summary>
		/// 根据供应商获得适用分类为采购的门店
		/// </summary>
		/// <param name="SupplierId">供应商Id</param>
		/// <returns></returns>
		public IDataReader GetBranchType(string SupplierId, string Type)
		{
			// Same as GetBranch but restricted to one Dtype.
			string strSql = "select * from DeliveryItemBranch where SupplierId='{0}' and Dtype='{1}'";
			strSql = string.Format(strSql, EscapeSql(SupplierId), EscapeSql(Type));
			return Context.GetRecordReader(strSql);
		}

		/// <summary>
		/// 根据供应商获得分类采购的门店
		/// </summary>
		/// <param name="SupplierId"></param>
		/// <returns></returns>
		public IDataReader GetBranch(string SupplierId)
		{
			string strSql = "select * from DeliveryItemBranch where SupplierId='{0}' ";
			strSql = string.Format(strSql, EscapeSql(SupplierId));
			return Context.GetRecordReader(strSql);
		}
		#endregion
		/// <summary>
		/// 获得所有的门店
		/// </summary>
		/// <returns></returns>
		public IDataReader GetAllBranchByOldData()
		{
			// The comma joins act as inner joins. A branch whose Property has no 'Property' row in
			// DictTable, or whose region is missing, is left out.
			string strSql = @"select Branch.Id as BranchId, Branch.Name as Name, DictTable.OptionId as Property, DictTable.OptionName as PropertyName,  BranchRegion.Name as BranchRegionName  
                            from Branch,
                            DictTable, 
                            BranchRegion  
                            where Branch.Property = DictTable.OptionId   
                            and BranchRegion.Id=Branch.BranchRegion  
                            and DictTable.DictType = 'Property'";
			return Context.GetRecordReader(strSql);
		}
	}
}
