/*
 * Serves the customer price page: its tree lists customer grades from ListForTree, and its grid
 * lists item prices. Selecting a tree node adds a clause on a.CustomerGradeId, and the search
 * fields build a condition string. OnGetData switches alias a to t before asking
 * CustomerGradePriceBiz for the paged list for the current user.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 客户价格定义控制器
    /// </summary>
    public class CustomerGradePriceController : TreePageController<CustomerGradePrice>
    {
        protected override string GetFuncId()
        {
            return "0512";
        }
        /// <summary>
        /// 获取树对象的数据。
        /// </summary>
        /// <param name="obj">JS客户态对象，对应control的signal指定的页面对象；</param>
        public override DataTable GetTreeData(object obj)
        {
            return PelmeRa.Bll.EntityBiz<CustomerGradePriceBiz, CustomerGradePrice>.Proxy.ListForTree();
        }

        /// <summary>
        /// 通过树节点过滤SQL；返回过滤该节点下的记录SQL，用于树对象查询事件。
        /// </summary>
        protected override string OnTreeFilter(object obj)
        {
            string filter = "";
            // Only the "id" key of the node object is used. Its value from GetSQLValue is trimmed
            // and appended after " and ", so an object without "id" yields an empty filter.
            foreach (var pair in (JObject)obj)
            {
                if (pair.Key == "id")
                {
                    string gradeId = SqlUtil.GetSQLValue(pair.Value);
                    filter = " and a.CustomerGradeId = " + gradeId.Trim();
                }
            }
            return filter;
        }

        protected override string OnSqlFilter(object obj)
        {
            // Starting from " 1=1 " gives each helper a base condition to append to, and a null
            // object leaves only this always-true condition.
            string q = " 1=1 ";
            if (obj != null)
            {
                foreach (var pair in (JObject)obj)
                {
                    if (pair.Key == "CustomerGradeId")
                    {
                        SqlUtil.AndQSame(ref q, "a.CustomerGradeId", BaseUtil.VarToStr(pair.Value));
                    }
                    else if (pair.Key == "ItemId")
                    {
                        SqlUtil.AndQSame(ref q, "a.ItemId", BaseUtil.VarToStr(pair.Value));
                    }
                    else if (pair.Key == "Barcode")
                    {
                        // Barcode goes through AndQDoubleLike, while the two id fields use
                        // AndQSame; any other key is ignored.
                        SqlUtil.AndQDoubleLike(ref q, "a.Barcode", BaseUtil.VarToStr(pair.Value));
                    }
                }
                return q;
            }
            return q;
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Every "a." in the filter becomes "t.", so a.ItemId built above is issued as
            // t.ItemId.
            string q = ps.SqlFilter.Replace("a.", "t.");
            return PelmeRa.Bll.EntityBiz<CustomerGradePriceBiz, CustomerGradePrice>.Proxy.ListAllByCustomerGradePrice(ps.PagerInfo, q, Sess.User.ID);
        }
    }
}
