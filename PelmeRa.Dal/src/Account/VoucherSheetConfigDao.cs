/*
 * Serves voucher sheet configuration: a store lookup from branches, the active voucher sheet types
 * with their template names, and batch insertion of voucher sheet numbers. The two queries write
 * their SQL into the shared strSql field before running it.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;


namespace PelmeRa.Dal.Account
{
    public class VoucherSheetConfigDao : BaseDao
    {
      
        /// <summary>
        /// Instance field reused by the query methods, so it holds only the most recent query text.
        /// </summary>
        string strSql = string.Empty;
      
        /// <summary>
        /// 获取门店信息
        /// </summary>
        /// <param name="sql">子查询sql语句，已拼接查询条件值</param>
        /// <returns></returns>
        public IDataReader GetStoreInfoFromBranch(string sql)
        {
            // The sql argument is appended right after the join conditions, so it must begin with
            // a space and an AND clause that already contains its values.
            strSql = string.Format(@"select rtrim(b.Id) as Id,b.Name,p.PropertyName,c.BranchRegionName from Branch b , (select OptionId,optionName as PropertyName from DictTable where DictType='Property') as p,(select Id as RegionId,Name as BranchRegionName from BranchRegion) as c where b
.Property=p.OptionId and InOutStockFlag='1' and b.BranchRegion=c.RegionId" + sql);
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 获取单据类型信息
        /// </summary>
        /// <returns></returns>
        public IDataReader GetSheetTypeInfo()
        {
            strSql = string.Format(@"SELECT vt.SheetType,
                                            sst.SheetName
                                    FROM   VoucherSheetType vt
                                            LEFT JOIN SysSheetTemplate sst
                                                ON  vt.SheetType = sst.SheetType
                                    WHERE vt.IsActive='Y' ORDER BY vt.Sequence;");
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 执行插入
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool IsInsertVoucherSheetNo(DataTable dt)
        {
            StringBuilder str = new StringBuilder();
            foreach (DataRow row in dt.Rows)
            {
                // Builds one INSERT per row from the QuanerelSheetNo column, with quotes doubled,
                // and sends them all as a single batch. An empty table runs nothing and returns
                // false.
                str.AppendFormat("insert into VoucherSheetNo(SheetNo) values ('{0}');", row["QuanerelSheetNo"].ToString().Replace("'", "''"));
            }
            return str.ToString().Length > 0 ? Context.Execute(str.ToString()) > 0 : false;
        }
    }
}
