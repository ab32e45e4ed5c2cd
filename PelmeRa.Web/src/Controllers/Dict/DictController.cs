/*
 * Exposes DictTable records through the shared list-page controller behaviour, and admits only
 * requests that pass RequestAuthorize.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoRa.Core;

using TellaVan.Model;
using PelmeRa.Model;
using PelmeRa.Bll;

using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Dict
{
    [RequestAuthorize]
    public class DictController : ListPageController<DictTable>
    {
    }

}
