using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa;
using PelmeRa.Model;


namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<PelmeRa.Model.Item>
    {

        // _ssAutIdType is declared once, in ItemController.SupplierAndAutoId.cs beside the property
        // that reads it.

        /// <summary>
        /// Always returns the fixed function code that identifies this controller to permissions.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0109";
        }
    }
}
