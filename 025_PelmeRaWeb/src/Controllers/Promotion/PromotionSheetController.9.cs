using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
    }
}
