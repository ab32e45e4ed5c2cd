/*
 * Serves the unit pick list with no extra filtering and lets the client add a unit by name.
 */
using ZalvoRa.Core;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Microsoft.CSharp.RuntimeBinder;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class UnitPickController : PickController<Unit>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            var sqlFilter = " 1=1 ";

            return sqlFilter;
        }

        [HttpPost]
        public void Create(UnitCreateModel model)
        {
            // The trimmed name is checked first, so an existing unit means nothing is inserted; a
            // new unit takes its Id from GetMaxId as text and its name as sent.
            if (!UnitBiz.Proxy.ExistName(model.UnitName.Trim())){
                Unit entity = new Unit();
                entity.Id = (UnitBiz.Proxy.GetMaxId()).ToString();
                entity.Name = model.UnitName;
                UnitBiz.Proxy.Insert(entity);
            }
        }
    }

    public class UnitCreateModel
    {
        public string UnitName { set; get; }
    }
}
