/*
 * Gives the sheet page controller an overridable hook that turns an object into a DataTable.
 */
using LanteTec.Model;
using GalvaVio.Web;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// Page类控制器基类
    /// </summary>
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
        protected virtual DataTable cb_InitializeDataSource(object obj)
        {
            // The base version returns no table, so subclasses must override it to supply data.
            return null;
        }
    }
}
