/*
 * Page controller whose only own behaviour is returning its fixed menu function Id; everything
 * else comes from BasePageController.
 */
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using LanteTec.Model;
namespace PelmeRa.Web.Controllers.Account
{
    public class FinanceToolController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
		/// 菜单的功能Id
		/// </summary>
		/// <returns></returns>
        protected override string GetFuncId()
        {
            return "0970";
        }
    }
}
