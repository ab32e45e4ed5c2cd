/*
 * Declares a Web API controller based on BaseApiController that has no actions of its own.
 */
using System.Web;
using ElleRio.Api;
using System.Web.Http;
using MireLio.BLL.Shop;


namespace PelmeRa.Web.PosApi.Controllers
{
    public class ShoubeiController : BaseApiController
    {

    }
}
