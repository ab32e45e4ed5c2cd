using PelmeRa.Model;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
namespace PelmeRa.Web.Controllers.Pick
{
    public partial class BranchPickController : Controllers.Page.PickController<Branch>
    {
    }
}
