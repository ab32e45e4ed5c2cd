/*
 * Deletes and loads rows of the VoucherSheetNo table: by a single sheet number, by a
 * semicolon-separated list of numbers, or by a CreateDate range.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;


namespace PelmeRa.Dal.Account
{
    public  class VoucherSheetNoDao : BaseDao
    {
        /// <summary>
        /// 根据单号删除
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public bool IsDeleteVoucherSheetNo(string sheetNo)
        {
            string sql = @"delete from VoucherSheetNo where SheetNo=@SheetNo";
            // True when at least one row was deleted; a null sheetNo is matched as an empty
            // string.
            return Context.Execute(sql.ToString(), new SqlParameter[] { new SqlParameter("@SheetNo", sheetNo ?? string.Empty) }) > 0;
        }

        /// <summary>
        /// 条件加载VoucherSheetNo
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable LoadVoucherSheetNo(string beginDate,string endDate)
        {
            // BETWEEN includes both ends, and the dates go in as strings for the server to
            // convert.
            string strSQl = "SELECT * FROM VoucherSheetNo WHERE CreateDate BETWEEN @BeginDate AND @EndDate";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@BeginDate", beginDate ?? string.Empty),
                new SqlParameter("@EndDate", endDate ?? string.Empty)
            };
            return DbUtil.ConvertTable(Context.GetRecordReader(strSQl, parameters));
        }

        public int deleteVoucherbyId(string id)
        {
            // A null or empty id skips the query and returns 0; otherwise the count of affected
            // rows is returned.
            int ret = 0;
            try
            {
                if (!string.IsNullOrEmpty(id))
                {
                    string[] strId = id.Split(';');
                    // 1=2 matches nothing, so each non-empty id adds an OR term. For example, A;;B
                    // gives WHERE 1=2 OR SheetNo='A' OR SheetNo='B', and a list made only of
                    // separators deletes nothing.
                    string strSQl = "DELETE VoucherSheetNo WHERE 1=2 ";
                    foreach (string sid in strId)
                    {
                        if (!string.IsNullOrEmpty(sid))
                        {
                            strSQl += " OR SheetNo='" + sid.Replace("'", "''") + "' ";
                        }
                    }
                    ret = Context.Execute(strSQl);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }
    }
}
