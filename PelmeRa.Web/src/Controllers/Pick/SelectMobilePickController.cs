/*
 * Backs a mobile-number picker. OnSqlFilter reads four query fields, adds the session user's
 * OrganNo and OperBranchId, and encodes them as a string. OnGetData decodes that string and passes
 * it with the pager info to GetMobilePickData.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model.SMS;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SelectMobilePickController : PickController<MobileHelp>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            // A key absent from the query leaves its field as an empty string rather than null.
            string Id = "", Name = "", Mobile = "", TypeId = "";

            if (queryParam != null)
            {
                // The cast requires a JObject, and keys other than the four below are ignored.
                foreach (var item in ((JObject)queryParam))
                {
                    if (item.Key == "TypeId")
                        TypeId = item.Value.ToString();

                    if (item.Key == "Id")
                        Id = item.Value.ToString();

                    if (item.Key == "Name")
                        Name = item.Value.ToString();

                    if (item.Key == "Mobile")
                        Mobile = item.Value.ToString();
                }
            }

            MobileHelpPrarm ps = new MobileHelpPrarm
            {
                Id = Id,
                Name = Name,
                Mobile = Mobile,
                TypeId = TypeId,
                OrganNo = Sess.User.OrganNo,
                OperBranchId = Sess.User.OperBranchId
            };

            return StrUtil.EncodeParams(ps);
        }

        protected override object OnGetData(EntityParams ps)
        {
            // The decoded object must be a MobileHelpPrarm, or the as cast yields null.
            var param = StrUtil.DecodeParams(ps.SqlFilter, typeof(MobileHelpPrarm)) as MobileHelpPrarm;

            return DataBiz<MiscBiz>.Proxy.GetMobilePickData(ps.PagerInfo, param);
        }
    }
}
