/*
 * Loads, for the session user, the setting categories and all of that user's settings, and returns
 * both DataTables paired in the PageModel of a ListPageModel.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Report;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Data;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers
{
    public class SysSettingSearchController : BasePageController
    {
        [HttpPost]
        public object LoadPage()
        {
            ListPageModel model = new ListPageModel();
            // These empty tables are replaced by the proxy results below.
            DataTable s_setCls = new DataTable();
            DataTable s_set = new DataTable();
            //主导航
            s_setCls = EntityBiz<SysSettingClsBiz, SysSettingCls>.Proxy.GetSettingClsByUserId(Sess.User.ID);
            s_set = EntityBiz<SysSettingClsBiz, SysSettingCls>.Proxy.GetSettingSettingAllByUser(Sess.User.ID);
            // The first item holds the categories and the second the settings.
            var control = new ObjectPair<DataTable, DataTable>(s_setCls, s_set);
            model.PageModel = control;

            return model;
        }
    }

}
