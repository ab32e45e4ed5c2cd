/*
 * Serves the about information for the current install as one anonymous object. It holds a fixed
 * build string, the database schema version from the organization's System_Version_SQL setting,
 * the connected database name, and the folder above the web application root.
 */
using System.IO;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Sys
{
    public class AboutController : ListPageController<Entity>
    { 
        #region 接口方法

        //获取软件版本号
        [HttpGet]
        public object GetAboutInfo()
        {
            SysSetting setting = SysSettingBiz.Proxy.LoadByKey("System_Version_SQL", Sess.User.OrganNo);
            string verValue = setting == null ? "" : setting.Value;

            // Drops everything up to the first dot; with no dot IndexOf returns -1, so the whole
            // value stays, e.g. "X.2.5" gives "2.5".
            string sqlVersion = verValue.Substring(verValue.IndexOf(".") + 1);
            //获取连接的数据库
            string conn = DataBiz<MiscBiz>.Proxy.GetDbName();
            //软件的安装目录
            DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath("~"));
            string physPath = di.Parent.FullName;
            //物理路径

            dynamic model = new
            {
                ver1 = "V21.39.9.20230228",
                ver2 = sqlVersion,
                ver3 = conn,
                ver4 = physPath
            };
            return model;
        }

        #endregion

    }
}
