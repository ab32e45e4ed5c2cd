using System.Linq.Expressions;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using LanteTec.Bll;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<Item>
    {
    }
}
