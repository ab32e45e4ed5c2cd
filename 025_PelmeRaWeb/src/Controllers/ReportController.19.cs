using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Report;
using PelmeRa.Web.Controllers.Page;
using GalvaVio.Web.DataAdapters;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
    }
}
