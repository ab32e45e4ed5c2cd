/*
 * Restricts the voucher sheet type pick list to rows whose IsActive column, under the alias a,
 * equals 'Y'.
 */
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Pick
{
    public class VoucherSheetTypePickController : PickController<VoucherSheetType>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1 = 1 and a.IsActive='Y'";
        }
    }
}
