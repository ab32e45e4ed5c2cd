using System.Web;
using ElleRio.Api;
using System.Web.Http;
using MireLio.BLL.Shop;
using ElleRio.Pos;
using ElleRio.PosReport;
using ElleRio.PosSales;


namespace PelmeRa.Web.PosApi.Controllers
{
    public class ShoubeiController : BaseApiController
    {

    }
}
