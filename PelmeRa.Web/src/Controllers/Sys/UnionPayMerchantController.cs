/*
 * Manages the list page for UnionPayMerchant records and caps how many can be created. When the
 * list page loads, it returns the authorized point count from AuthUtil as total and the existing
 * merchant count as used. The filter builds a SQL condition on the merchant name. Validation runs
 * the same total and used counts again and rejects a new record once the used count has reached
 * the total.
 */
using PelmeRa.Bll.SysManagement;
using System.Web.Mvc;
using LanteTec.Bll;
using ZalvoRa.Core;
using System.Web.Http;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Auth;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Sys
{
    public class UnionPayMerchantController:ListPageController<UnionPayMerchant>
    {

        protected override string GetFuncId()
        {
            return "1223";
        }

        protected override object OnLoadListPage()
        {
            int total = AuthUtil.GetAuthListAnalysis(null).GetSLTAuthCount();
            int used = EntityBiz<UnionPayMerchantBiz, UnionPayMerchant>.Proxy.UnionPayMerchantCount();
            return new
            {
                total = total,
                used = used
            };
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " gives the helper a condition to append to, so the clause stays
            // valid when no name is given.
            string sqlWhere = " 1=1 ";
            // The request's MerchantName is converted to a string before being matched against the
            // a.MerchantName column.
            ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref sqlWhere, "a.MerchantName", ZalvoRa.Core.BaseUtil.VarToStr(obj.MerchantName));
            return sqlWhere;
        }

        protected override ObjResult OnValidate(UnionPayMerchant entity)
        {
            ObjResult ret = new ObjResult();
            // Status stays 0 on the rejection path and becomes 1 only after every check passes.
            ret.Status = 0;
            // Only new records count against the cap, so edits to existing merchants always pass;
            // with total 5, used 5 is rejected and used 4 is allowed.
            if (entity.IsNewEntity)
            {
                int total = AuthUtil.GetAuthListAnalysis(null).GetSLTAuthCount();
                int used = EntityBiz<UnionPayMerchantBiz, UnionPayMerchant>.Proxy.UnionPayMerchantCount();
                if (used >= total) //授权点已用完，不允许增加新点
                {
                    ret.Msg = string.Format("商联通授权点数目不足：允许授权点数{0}，已用授权点数{1}。", total, used);
                    return ret;
                }
            }
            ret.Status = 1;
            return ret;
        }
    }
}
