using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// CustomerGradePick 的摘要说明
    /// </summary>
    public class CustomerGradePickController : PickController<CustomerGrade>
    {
        /// <summary>
        /// 根据参数生成查询SQL
        /// </summary>
        /// <param name="queryParam">查询条件</param>
        /// <param name="param">请求参数</param>
        /// <returns></returns>
        protected override string OnSqlFilter(object queryParam, object param)
        {
            // A condition true for every row, so every customer grade is listed whatever the query
            // or request parameters.
            return " 1=1 ";
        }
    }
}
