/*
 * Builds SQL filter text for item shelves by passing each field of the dynamic filter object, with
 * its column, to SqlUtil helpers.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Data.SqlClient;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {
        protected override string OnSqlFilter(dynamic obj)
        {
            // This always-true seed keeps the result a valid condition before any helper extends
            // it.
            string tfilter = " 1=1 ";
            // Each value goes through BaseUtil.VarToStr, and tfilter is passed by ref so each call
            // can extend it.
            SqlUtil.AndQDoubleLike(ref tfilter, "e.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQDoubleLike(ref tfilter, "e.Name", BaseUtil.VarToStr(obj.Name));
            SqlUtil.AndQSame(ref tfilter, "e.BranchId", BaseUtil.VarToStr(obj.BranchId));
            SqlUtil.AndQDoubleLike(ref tfilter, "e.Memo", BaseUtil.VarToStr(obj.Memo));
            // ItemId filters on b.Id rather than an e column.
            SqlUtil.AndQSame(ref tfilter, "b.Id", BaseUtil.VarToStr(obj.ItemId));
            SqlUtil.AndQDoubleLike(ref tfilter, "b.Barcode", BaseUtil.VarToStr(obj.Barcode));
            SqlUtil.AndQDoubleLike(ref tfilter, "b.Name", BaseUtil.VarToStr(obj.ItemName));
            return tfilter;
        }
    }
}
