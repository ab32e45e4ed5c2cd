/*
 * Limits the sell-way pick list to Dictionary rows whose DictType is 'SellWay', whatever the
 * request parameters.
 */
using System.Collections.Generic;
using System.Web;

using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SellWayPickController : PickController<Dictionary>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " DictType = 'SellWay' ";
        }
    }
}
