/*
 * Builds the SQL filter for the sheet template pick list from a typed search value and a SheetType
 * mode. A value that names an existing template gives an exact SheetType match. Any other value
 * searches SheetType and SheetName by substring. The mode then either excludes a fixed set of
 * types or admits only a fixed set.
 */
using System;
using System.Linq;
using System.Web;
using System.Transactions;
using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SheetTypePickController : PickController<SysSheetTemplate>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string strSqlFilter = " 1=1 ";
            string sheetType = "";
            if (queryParam != null)
            {
                sheetType = queryParam.FieldValue;
            }
            if (!string.IsNullOrEmpty(sheetType))
            {
                // Find serves as an existence test, so a complete key matches exactly while a
                // fragment falls through to the LIKE branch.
                if (EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.Find(sheetType) != null)
                {
                    strSqlFilter += " and a.SheetType = '" + SqlQuote(sheetType) + "'";
                }
                else
                {
                    strSqlFilter += string.Format("and (a.SheetType like '%{0}%' ", SqlQuote(sheetType));
                    // The name condition goes inside the parenthesis opened above, keeping the
                    // type and name alternatives under one "and".
                    SqlUtil.OrQDoubleLike(ref strSqlFilter, "a.SheetName", sheetType);
                    strSqlFilter += ")";
                }
            }
            if (param != null)
            {
                if (param.SheetType == "MulApprove")
                {
                    strSqlFilter += " AND SheetType not in('RT','HT','DA','PH','PT','RA','RM','ZP','DH','VR') ";
                }
                else
                {
                    // CQ is admitted only when the SysSetting row with Id
                    // 'System_MultiVersion_Type' has Value 'E'.
                    strSqlFilter += " AND (SheetType  in('PI','GI','RO','RT','SI','RI','DS','DI','DR','DP','TB','TR','IO','PQ','PH','PW','OO','SC','DF','VD','CA','JC','JG','PE','SZ','RA','TF') \r\n                                    or (SheetType='CQ' and Exists(select *  from SysSetting {where}  Id='System_MultiVersion_Type' and Value='E')))";
                }
            }
            return strSqlFilter;
        }

        private static string SqlQuote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
