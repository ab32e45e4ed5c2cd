/*
 * Keeps track of which branches may use a print template. Save_Before replaces a template's
 * grants, IsExistsBranchGrant checks one template and branch pair, and GetDT reads the granted
 * branches for an operator into a DataTable with the local reader copier.
 */
namespace PelmeRa.Bll.SysManagement {
	using System;
	using System.Data;
	using System.Collections.Generic;
	using PelmeRa.Model.SysManagement;
	using PelmeRa.Dal.SysManagement;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 打印模板机构授权 业务逻辑
    /// </summary>
	public class PrintTemplateBranchGrantBiz : EntityBiz<PrintTemplateBranchGrantBiz, PrintTemplateBranchGrant>
    {
		public virtual void Save_Before(string key,List<string> BranchId) {
			// The old grants for the key are removed before any insert, so an empty list leaves
			// the template with none. A null list throws in the foreach after the delete has run,
			// and a repeated branch id is sent to Save_Before twice.
			Get<PrintTemplateBranchGrantDao>().delete(key);
			foreach (string val in BranchId) {
				Get<PrintTemplateBranchGrantDao>().Save_Before(key, val);		
			}
		}
		/// <summary>
		/// 打印模板对应机构是否存在授权
		/// </summary>
		/// <param name="templateId">打印模板TemplateId</param>
		/// <param name="branchId">机构BranchId</param>
		/// <returns></returns>
        public virtual bool IsExistsBranchGrant(string templateId, string branchId) {
			return Get<PrintTemplateBranchGrantDao>().IsExistsBranchGrant(templateId, branchId);
        }
		/// <summary>
		/// 打印模板授权的机构
		/// </summary>
		/// <param name="OperId"></param>
		/// <returns></returns>
		public virtual DataTable GetDT(string OperId) {
            using (IDataReader reader = Get<PrintTemplateBranchGrantDao>().GetDT(OperId)) {
                return ConvertTableFromReader(reader);
            }
        }
        /// <summary>
        /// Copies only the first result set. Columns come from the schema's ColumnName and
        /// DataType, and each row is filled by position. For example, a reader with columns
        /// BranchId and BranchName and three rows yields a 2-column, 3-row table.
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
                // When GetSchemaTable returns null, the table instead holds a single RowsAffected
                // column and one row with reader.RecordsAffected.
                DataColumn dataColumn = new DataColumn("RowsAffected");
                dt.Columns.Add(dataColumn);
                DataRow affectedRow = dt.NewRow();
                affectedRow[0] = reader.RecordsAffected;
                dt.Rows.Add(affectedRow);
            }
            // AcceptChanges marks every added row Unchanged, so the table reports no pending
            // changes.
            dt.AcceptChanges();
            return dt;
        }
    }
}
