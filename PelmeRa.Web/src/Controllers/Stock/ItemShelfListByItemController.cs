/*
 * Serves a page that lists item-shelf records filtered by shelf, barcode, item and branch, with a
 * shelf tree from ItemShelfBiz.ListForTree beside the list. OnSqlFilter packs the query fields
 * into one comma-separated string, and OnGetData splits ps.SqlFilter by the same positions. It
 * passes the parts, with the current user's ID and the pager info, to
 * ItemShelfBiz.ListAllByItemShelf, so both methods must agree on field order.
 */
using System;
using System.Data;
using System.Web;
using System.Drawing.Imaging;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using BelneFen;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Stock
{
    public class ItemShelfListByItemController : TreePageController<ItemShelf>
    {
        #region 基本定义

        protected override string GetFuncId()
        {
            return "0814";
        }

        /// <summary>
        /// 获取权限设置
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            PowerItem pi = base.GetLoadPower();
            // Records are only viewed here: the inherited permissions are kept, but insertion is
            // turned off.
            pi.CanInsert = false;
            return pi;
        }

        #endregion

        #region 树，过滤

        /// <summary>
        /// 树
        /// </summary>
        public override DataTable GetTreeData(object obj)
        {
            return ItemShelfBiz.Proxy.ListForTree();
        }

        /// <summary>
        /// OnTreeFilter
        /// </summary>
        protected override string OnTreeFilter(object obj)
        {
            string sValue = "";
            // Returns the value of an "Id" key when the object has one, otherwise an empty string;
            // the cast assumes obj is a JObject.
            foreach (var t in (JObject)obj) {
                if (t.Key == "Id")
                    sValue = ((dynamic)obj).Id;
            }
            return sValue;
        }

        /// <summary>
        /// 过滤查询
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string result = "";
            if (obj != null)
            {
                string ItemShelfId = "";
                string Barcode = "";
                string ItemId = "";
                string BranchId = "";
                foreach (var t in (JObject)obj)
                {
                    if (t.Key == "ItemShelfId")
                        ItemShelfId = BaseUtil.VarToStr(t.Value, "");
                    else if (t.Key == "Barcode")
                        Barcode = BaseUtil.VarToStr(t.Value, "");
                    else if (t.Key == "ItemId")
                        ItemId = BaseUtil.VarToStr(t.Value, "");
                    else if (t.Key == "BranchId")
                        BranchId = BaseUtil.VarToStr(t.Value, "");
                }
                // Fields keep fixed positions, empty when absent, and the trailing comma adds a
                // fifth empty field; e.g. ItemShelfId S1, ItemId I9, BranchId B2 gives
                // "S1,,I9,B2,", which splits into S1, "", I9, B2, "".
                result = ItemShelfId + "," + Barcode + "," + ItemId + "," + BranchId + ",";
            }
            else 
            {
                // With no filter object the same five empty positions are produced, so the
                // positional form still holds.
                result = ",,,,";
            }

            return result;
        }

        #endregion

        #region 获取数据

        /// <summary>
        /// 获取数据(查询)
        /// </summary>
        protected override object OnGetData(EntityParams ps)
        {
            DataTable data;
            // A string with commas is read by position: 0 shelf, 1 barcode, 2 item, 3 branch, 4 a
            // fallback shelf id.
            string[] arr = ps.SqlFilter.Split(',');
            if (arr.Length > 1)
            {
                string ItemShelfId = "";
                string SellItemShelfId = BaseUtil.VarToStr(arr[4], "").Trim();
                string Id = BaseUtil.VarToStr(arr[0], "").Trim();
                string Barcode = BaseUtil.VarToStr(arr[1], "").Trim();
                string ItemId = BaseUtil.VarToStr(arr[2], "").Trim();
                string BranchId = BaseUtil.VarToStr(arr[3], "").Trim();
                // The shelf id at position 0 wins; position 4 is used only when position 0 is
                // blank after trimming.
                if (string.IsNullOrEmpty(Id))
                {
                    ItemShelfId = SellItemShelfId;
                }
                else
                {
                    ItemShelfId = Id;
                }
                data = ItemShelfBiz.Proxy.ListAllByItemShelf(ps.PagerInfo, Sess.User.ID, ItemShelfId, Barcode, ItemId, BranchId); // 过滤查询
            }
            else
            {
                // With no comma, the whole filter string is taken as the shelf id and the other
                // filters are left empty.
                data = ItemShelfBiz.Proxy.ListAllByItemShelf(ps.PagerInfo, Sess.User.ID, arr[0], "", "", ""); // 过滤查询
            }

            return data;
        }

        #endregion


    }
}
