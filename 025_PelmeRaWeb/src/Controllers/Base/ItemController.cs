using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll.DAL;
using PelmeRa.Bll;
using PelmeRa;
using PelmeRa.Model;


namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<PelmeRa.Model.Item>
    {

        private string _ssAutIdType;

        /// <summary>
        /// Always returns the fixed function code that identifies this controller to permissions.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0109";
        }
    }
}
