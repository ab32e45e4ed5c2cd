using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Delivery;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Controllers.Page;
using System;


namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// CarPick 的摘要说明
    /// </summary>
    public class CarPickController : PickController<Car>
    {
        /// <summary>
        /// 根据参数生成查询SQL
        /// </summary>
        /// <param name="queryParam">查询条件</param>
        /// <param name="param">请求参数</param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starts with 1=1, as the base filter does, because each added condition begins with
            // and.
            string sqlFilter = " 1=1 ";

            //车辆切换调用
            if (param != null)
            {
                //按车辆状态过滤
                string state = param.Static;
                if (!string.IsNullOrEmpty(state))
                {
                    // Quotes are doubled so the state value stays inside the SQL string literal.
                    sqlFilter += " and a.CarState='" + state.Replace("'", "''") + "' ";
                }
            }

            return sqlFilter;
        }
    }
}
