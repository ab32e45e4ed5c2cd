using System.Linq.Expressions;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using LanteTec.Bll;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRaWCF.Common;
using PelmeRa.Model;
using PelmeRa.Model.Auth;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Auth;
using PelmeRa.Bll.Config;
using PelmeRa.Model.Config;
using PelmeRa.Web.Models;
using PelmeRa.Bll.Adjust;
using PelmeRa.Bll.Sale;

namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<Item>
    {
    }
}
