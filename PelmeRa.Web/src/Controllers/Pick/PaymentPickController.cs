/*
 * Builds the SQL filter for picking Payment records from the query text. It uses an exact id match
 * when that id exists, and otherwise a substring search on id or name.
 */
using System;
using System.Web;
using System.Web.Mvc;

using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Pick
{
    public class PaymentPickController : PickController<Payment>
    {
        #region Sql
        /// <summary>
        /// 过滤一下
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Begins with an always-true term so that every later clause can start with "and".
            string s = " 1=1 ";
            string type = "";
            if (queryParam != null)
            {
                type = queryParam.FieldValue;
                if (!string.IsNullOrEmpty(type))
                {
                    // Quotes are doubled before embedding, e.g. O'B becomes O''B; an existing id
                    // narrows the result to that single row.
                    if (PaymentBiz.Proxy.Find(type) != null)
                    {
                        s += " and a.Id = '" + type.Replace("'", "''") + "'";
                    }
                    else
                    {
                        s += string.Format("and (a.Id like '%{0}%' ", type.Replace("'", "''"));
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref s, "a.Name", type);
                        s += ")";
                    }
                }
            }

            return s;

        }
        #endregion
    }
}
