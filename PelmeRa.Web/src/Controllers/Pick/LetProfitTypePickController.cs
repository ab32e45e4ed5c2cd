/*
 * Limits the profit type picker to dictionary rows whose DictType is PromotionWay, and ignores
 * both query parameters.
 */
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    ///  选择控件----让利方式 
    /// <remarks> 通用查询</remarks>
    /// </summary>
    public class LetProfitTypePickController : PickController<Dictionary>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " DictType = 'PromotionWay' ";
        }
    }
}
