/*
 * Keeps track of which branches a VIP class is granted to. Save_Before replaces all grants of a
 * class, IsExistsVipClsBranchGrant checks one class and branch pair, and GetDT reads grant data
 * for an operator into a DataTable with the local reader copier.
 */
namespace PelmeRa.Bll.Vip {
	using System;
	using System.Data;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员类别对应机构 业务逻辑
    /// </summary>
	public class VipClsBranchGrantBiz : EntityBiz<VipClsBranchGrantBiz, VipClsBranchGrant> {

		/// <summary>
		/// The old grants are deleted first. All new branches then go to the DAO as one string in a
		/// single Save_BeforeNew call, and the DAO decides how that string is split.
		/// </summary>
		public virtual void Save_Before(string key, string BranchsStr = "") {

			// 删除 以前的授权记录
            Get<VipClsBranchGrantDao>().delete(key);

			// 插入新的记录
			Get<VipClsBranchGrantDao>().Save_BeforeNew(key, BranchsStr);
		}
/// <summary>
/// 会员类别对应机构是否存在授权
/// </summary>
/// <param name="vipClsId">会员类别VipClsId</param>
/// <param name="branchId">机构BranchId</param>
/// <returns></returns>
        public virtual bool IsExistsVipClsBranchGrant(string vipClsId, string branchId) {
            return Get<VipClsBranchGrantDao>().IsExistsVipClsBranchGrant(vipClsId,branchId);
        }
		/// <summary>
		///  获得系统会员类别对应会员类别
		/// </summary>
		/// <param name="OperId"></param>
		/// <returns></returns>
		public virtual DataTable GetDT(string OperId) {
            // The using block disposes the reader after the copy, also when the copy throws.
            using (IDataReader reader = Get<VipClsBranchGrantDao>().GetDT(OperId)) {
                return ConvertTableFromReader(reader);
            }
        }
       /// <summary>
       /// datareder->  DataTable 
       /// </summary>
       /// <param name="reader"></param>
       /// <returns></returns>
        public static DataTable ConvertTableFromReader(IDataReader reader) {
            DataTable dt = new DataTable();
            dt.Columns.Clear();
            DataTable schemaTable = reader.GetSchemaTable();

            // With a schema, the first result set is copied column by column and filled by
            // position. Without one, when GetSchemaTable returns null, the table has one
            // RowsAffected column and a single row holding reader.RecordsAffected.
            if (schemaTable != null) {
                for (int i = 0; i < schemaTable.Rows.Count; i++) {
                    DataRow schemaRow = schemaTable.Rows[i];
                    DataColumn dataColumn = new DataColumn((string)schemaRow["ColumnName"], (Type)schemaRow["DataType"]);
                    dt.Columns.Add(dataColumn);
                }

                while (reader.Read()) {
                    DataRow newRow = dt.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++) {
                        newRow[i] = reader.GetValue(i);
                    }
                    dt.Rows.Add(newRow);
                }
            }
            else {
                DataColumn dataColumn = new DataColumn("RowsAffected");
                dt.Columns.Add(dataColumn);
                DataRow affectedRow = dt.NewRow();
                affectedRow[0] = reader.RecordsAffected;
                dt.Rows.Add(affectedRow);
            }
            dt.AcceptChanges();
            return dt;
        }
    }
}
