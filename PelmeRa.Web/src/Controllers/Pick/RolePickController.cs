/*
 * Picks Role records with the same always-true filter as the league-grade picker, so both
 * parameters are ignored.
 */
using System.Web;
using System.Web.Mvc;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Pick
{
    public class RolePickController : PickController<Role>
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
            // The always-true condition keeps the clause well-formed while adding no restriction.
            return " 1=1 ";


        }
        #endregion

    }
}
