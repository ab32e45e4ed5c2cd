/*
 * Sends requests for the Home index to the static index.html page.
 */
using Quanerel.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using System.Web.Mvc;
using System.Web.Security;
using System;

namespace PelmeRa.Web.Controllers
{
    public class HomeController : Controller
    {
        // GET: /Home/

        public ActionResult Index()
        {
            Response.Redirect("~/index.html");
            // The redirect is the whole response, so no view result is returned.
            return null;
        }
    }
}
