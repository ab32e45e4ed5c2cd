using System.Web.Http;
using MireLio;
using ElleRio.Api;
using MireLio.BLL.Shop;
using Quanerel.Core;
using MireLio.Common;
using ElleRio.Sheet;

namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// 自动捡货单API控制器
    /// </summary>
    public class PickingController : BaseApiController
    {
    }
}
