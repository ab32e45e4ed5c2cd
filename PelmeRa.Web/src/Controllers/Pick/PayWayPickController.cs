/*
 * Offers payment methods for picking with a filter that always holds, so search text and tree
 * selection never narrow the list.
 */
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 收款方式选择器
    /// </summary>
    public class PayWayPickController : PickController<Payment>
    {
        /// <summary>
        ///  定义查询的选项
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " 1 = 1 ";
        }
    }
}
