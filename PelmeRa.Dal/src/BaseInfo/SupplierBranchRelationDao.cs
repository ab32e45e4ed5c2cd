/*
 * Keeps the supplier-to-branch links in SupplierBranchRelation. One method rewrites a supplier's
 * links in a single batch so they match a given list, one removes them all, and one reads them
 * back as a ';'-joined string sorted by branch id.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 供应商与门店关系数据持久化
    /// </summary>
    public class SupplierBranchRelationDao : BaseDao
    {
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 使供应商的门店关系恰为所给门店: 去掉其它门店, 补上缺少的(空编码略过)
        /// </summary>
        public void CheckSupplierBranchRelationAndInsert(string supplierId, List<string> BranchIds)
        {
            // Ids are trimmed, blanks are dropped and duplicates are removed, so each id gets one
            // parameter and one insert statement.
            List<string> ids = (BranchIds ?? new List<string>()).Select(b => BaseUtil.VarToStr(b).Trim()).Where(b => b != "").Distinct().ToList();
            List<SqlParameter> parameters = new List<SqlParameter> { CreateParameter("@SupplierId", supplierId) };
            string sql = "delete from SupplierBranchRelation where SupplierId=@SupplierId";
            // With an empty list no "not in" filter is added, and the delete removes every link of
            // the supplier.
            if (ids.Count > 0)
                sql += " and BranchId not in (" + string.Join(",", ids.Select((b, i) => "@BranchId" + i)) + ")";
            for (int i = 0; i < ids.Count; i++)
            {
                parameters.Add(CreateParameter("@BranchId" + i, ids[i]));
                // Each insert is guarded by "if not exists", so links that survived the delete are
                // not duplicated. For example, existing links A and B with the list B, C delete A,
                // keep B and add C.
                sql += ";\r\n if not exists(select 1 from SupplierBranchRelation where SupplierId=@SupplierId and BranchId=@BranchId" + i + ")"
                    + " insert into SupplierBranchRelation(SupplierId,BranchId) values(@SupplierId,@BranchId" + i + ")";
            }
            this.Context.Execute(sql, parameters.ToArray());
        }

        public void DeleteAllSupplierBranchRelationBySupplierId(string supplierId)
        {
            this.Context.Execute("delete from SupplierBranchRelation where SupplierId=@SupplierId", CreateParameter("@SupplierId", supplierId));
        }

        /// <summary>
        /// 供应商的门店编码, 以 ";" 连接(与页面拆分用的分隔符一致)
        /// </summary>
        public string GetSupplierBranchRelationBranchIds(string supplierId)
        {
            IDataReader reader = this.Context.GetRecordReader("select BranchId from SupplierBranchRelation where SupplierId=@SupplierId order by BranchId",
                CreateParameter("@SupplierId", supplierId));
            List<string> ids = new List<string>();
            using (reader)
            {
                while (reader.Read())
                    ids.Add(BaseUtil.VarToStr(reader[0]).Trim());
            }
            // A supplier with no links gives an empty string.
            return string.Join(";", ids);
        }
    }
}
