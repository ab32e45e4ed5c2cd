/*
 * Reports the latest version of a product from ProductVersion as one comma-separated string of
 * version number, force-update flag and side flag.
 */
using System;
using System.Linq;
using Quanerel.Core;
using ElleRio;
using System.Data.SqlClient;
using System.Data;
using ElleRio.Sys;

namespace MireLio.BLL.Upgrade
{
    public class UpgradeServ : BaseServ
    {
        /// <summary>
        /// 获取最新版本更新源
        /// </summary>
        /// <param name="productId">产品名称</param>
        /// <returns></returns>
        public static string GetProductVersion(string productId)
        {
            string result = "";
            try
            {
                // Rows are sorted by VersionNo descending, so the first row holds the highest
                // VersionNo and supplies the version number.
                string sql = "select ProductId, VersionNo,ForceUpdateFlag,SideFlag from ProductVersion where ProductId=" + SqlUtil.GetSQLValue(productId) + " order by VersionNo desc ";
                DataTable dtbl = Db.GetTable(sql);
                if (dtbl != null && dtbl.Rows != null)
                {
                    string verNo = "";
                    string forceFlag = "0";
                    string sideFlag = "0";
                    int number = 0;
                    // The flags are not taken from the first row alone: each becomes "1" if any
                    // row of the product has it set. For rows (3.2, 0, 0) and (3.1, 1, 0) the
                    // result is "3.2,1,0".
                    foreach (DataRow dr in dtbl.Rows)
                    {
                        if (number == 0)
                        {
                            verNo = BaseUtil.VarToStr(dr["VersionNo"]);
                        }
                        if (BaseUtil.VarToStr(dr["ForceUpdateFlag"]) == "1")
                        {
                            forceFlag = "1";
                        }
                        if (BaseUtil.VarToStr(dr["SideFlag"]) == "1")
                        {
                            sideFlag = "1";
                        }
                        number += 1;
                    }
                    // With no rows the result is ",0,0". If GetTable returns null, the result
                    // stays the empty string.
                    result = verNo + "," + forceFlag + "," + sideFlag;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
}
}
