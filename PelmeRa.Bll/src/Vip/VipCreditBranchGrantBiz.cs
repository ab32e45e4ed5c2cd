/*
 * Keeps track of which branches a VIP's credit is granted for. Save_Before replaces a VIP's branch
 * grants with one insert per branch, and IsExistsVipCreditBranchGrant checks one pair. GetDT reads
 * grants for an operator through the local reader copier, and GetVipValidCreditAmt asks the DAO
 * for a VIP's valid credit amount.
 */
namespace PelmeRa.Bll.Vip {
	using System;
	using System.Data;
	using System.Collections.Generic;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员机构授权 业务逻辑
    /// </summary>
	public class VipCreditBranchGrantBiz : EntityBiz<VipCreditBranchGrantBiz, VipCreditBranchGrant>
    {
		public virtual void Save_Before(string key,List<string> BranchId) {
			// Deleting first means an empty list leaves no grants for the key. A null list throws
			// in the foreach after the delete, and a repeated id is sent to Save_Before twice.
			Get<VipCreditBranchGrantDao>().delete(key);
			foreach (string val in BranchId) {
				Get<VipCreditBranchGrantDao>().Save_Before(key, val);		
			}
		}
		/// <summary>
		/// 会员对应机构是否存在授权
		/// </summary>
		/// <param name="vipId">会员VipId</param>
		/// <param name="branchId">机构BranchId</param>
		/// <returns></returns>
        public virtual bool IsExistsVipCreditBranchGrant(string vipId, string branchId) {
			return Get<VipCreditBranchGrantDao>().IsExistsVipCreditBranchGrant(vipId, branchId);
        }
		/// <summary>
		/// 授权会员的机构
		/// </summary>
		/// <param name="OperId"></param>
		/// <returns></returns>
		public virtual DataTable GetDT(string OperId) {
            using (IDataReader reader = Get<VipCreditBranchGrantDao>().GetDT(OperId)) {
                return ConvertTableFromReader(reader);
            }
        }
        /// <summary>
        /// Columns are built from GetSchemaTable's ColumnName and DataType, and values are copied
        /// by ordinal. A reader with two columns and five rows yields a two-column, five-row table;
        /// with no schema, the result is one RowsAffected row instead.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader) {
            DataTable dt = new DataTable();
            dt.Columns.Clear();
            DataTable schemaTable = reader.GetSchemaTable();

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
		/// <summary>
		/// 会员的有效信用额度
		/// </summary>
		/// <param name="VipId"></param>
		/// <param name="defCreditAmt"></param>
		/// <returns></returns>
		public virtual decimal GetVipValidCreditAmt(string VipId,decimal defCreditAmt) {
			// defCreditAmt is passed to the DAO along with the VIP id, and the DAO decides how it
			// affects the result.
			return Get<VipCreditBranchGrantDao>().GetValidCreditAmt(VipId,defCreditAmt);
		}
    }
}
