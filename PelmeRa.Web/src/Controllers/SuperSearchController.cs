/*
 * Backs a global search box. A key that looks like a sheet number is looked up as a sheet, and any
 * other key as an item by id or barcode. Each hit becomes a SuperSearchItemModel whose Key is the
 * encrypted, URL-encoded id. Search reads the session user and branch; for two branch property
 * values, item results are gated by a power check and narrowed to the branch's item ids.
 * CanBrowseSheet separately maps a sheet type to a function id and checks the user's browse right
 * on it.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using VellaVio.Web;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers
{
    public class SuperSearchController : BasePageController
    {
        private const string DesKey = "DES_KEY_PLACEHOLDER";

        [HttpGet]
        public bool CanBrowseSheet(string sheetType)
        {
            string funcId = EntityBiz<SysFuncBiz, SysFunc>.Proxy.GetFuncIdByBizType(sheetType);

            // A sheet type with no mapped function id yields no browse right.
            if (String.IsNullOrEmpty(funcId))
            {
                return false;
            }

            // The answer is the CanBrowse flag of the power item for that function id.
            return GetPowerItemByFuncId(funcId).CanBrowse;
        }

        public SuperSearchResponse Search(string key)
        {
            SuperSearchResponse response = new SuperSearchResponse();

            //检查查询字符串中是否含有“'”，有则进行特殊符号处理
            if (key.Contains('\''))
            {
                // Doubling single quotes keeps the key inside the SQL string literals built below,
                // e.g. O'Neil becomes O''Neil.
                key = key.Replace("'", "''");
            }

            //单据 [查询关键字，以RT开头，或为：“字母+字母+数值” 的字符串]
            //商品 [查询关键字，不是“单据”的字符串]
            if (this.IsSearchingSheet(key))
            {
                string currentUserId = Sess.User.ID;
                // Sheets are matched for the current user, and each row supplies SheetId,
                // SheetName and SheetURL.
                DataTable dt = DataBiz<SheetBiz>.Proxy.GetSearchSheets(key, currentUserId);
                foreach (DataRow dr in dt.Rows)
                {
                    string id = dr["SheetId"].ToString();
                    string name = dr["SheetName"].ToString();
                    // Encrypting the id with DesKey and then URL-encoding it lets the key travel
                    // in a query string.
                    string encryptId = HttpContext.Current.Server.UrlEncode(StreamUtil.Encrypt(id, DesKey));
                    string url = dr["SheetURL"].ToString();
                    response.Data.Add(new SuperSearchItemModel { Id = id, Name = String.Format("[{0}]{1}", id, name), Key = encryptId, Url = url, Type = "Sheet" });
                }
            }
            else
            {
                //区分总部仓库的商品
                if (Sess.User.OperBranchProperty == "6" || Sess.User.OperBranchProperty == "8")
                {
                    //要加权限处理，由于总部不允许显示进销存的商品
                    if (WebArchGlobal.ConfigPower && this.GetPowerItemByFuncId("01003").CanBrowse)
                    {
                        //所有商品 通过商品条码或商品编号进行搜索
                        EntityParams eparams = new EntityParams();
                        // The same key fills both placeholders, so a row matches when either its
                        // id or its barcode contains the key.
                        string filter = string.Format(" a.id like '%{0}%' or a.Barcode like '%{1}%' ", key, key);
                        eparams.SqlFilter = eparams.SqlFilter + filter.ToString();

                        var result = EntityBiz<ItemBiz, Item>.Proxy.ListByParams(eparams);

                        List<string> ids = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdsByBranch(Sess.User.OperBranchId);

                        // When the branch has item ids, only matches whose id equals a trimmed
                        // branch id are listed, in branch-list order. An empty list falls back to
                        // listing every match.
                        if (ids.Count > 0)
                        {
                            foreach (var item in ids)
                            {
                                Item one = new Item();
                                // The new Item is replaced at once. FirstOrDefault yields null
                                // when a branch id is not among the results, and the check below
                                // skips that case. A branch id listed twice adds its item twice.
                                one = result.Where(a => a.Id == item.Trim()).FirstOrDefault();

                                if (one != null && !string.IsNullOrEmpty(one.Id))
                                {
                                    string id = one.Id;
                                    string name = one.Name;
                                    string encryptId = HttpContext.Current.Server.UrlEncode(StreamUtil.Encrypt(id, DesKey));

                                    response.Data.Add(new SuperSearchItemModel { Id = id, Name = String.Format("[{0}]{1}", id, name), Key = encryptId, Url = "./Base/ItemInfo.aspx", Type = "Item" });
                                }

                            }
                        }
                        else
                        {
                            foreach (var item in result)
                            {
                                string id = item.Id;
                                string name = item.Name;
                                string encryptId = HttpContext.Current.Server.UrlEncode(StreamUtil.Encrypt(id, DesKey));

                                response.Data.Add(new SuperSearchItemModel { Id = id, Name = String.Format("[{0}]{1}", id, name), Key = encryptId, Url = "./Base/ItemInfo.aspx", Type = "Item" });
                            }
                        }
                    }
                }
                else
                {
                    // 通过商品条码或商品编号进行搜索
                    EntityParams eparams = new EntityParams();
                    // Unlike the branch path, this also matches items whose extra barcodes in
                    // ItemBarcode contain the key.
                    string filter = string.Format(" a.id like '%{0}%' or a.Barcode LIKE '%{1}%' or a.Id IN (SELECT ItemId FROM ItemBarcode WHERE Barcode LIKE '%{1}%') ", key, key);
                    eparams.SqlFilter = eparams.SqlFilter + filter.ToString();

                    var result = EntityBiz<ItemBiz, Item>.Proxy.ListByParams(eparams);

                    foreach (var item in result)
                    {
                        string id = item.Id;
                        string name = item.Name;
                        string encryptId = HttpContext.Current.Server.UrlEncode(StreamUtil.Encrypt(id, DesKey));

                        response.Data.Add(new SuperSearchItemModel { Id = id, Name = String.Format("[{0}]{1}", id, name), Key = encryptId, Url = "./Base/ItemInfo.aspx", Type = "Item" });
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// A key counts as a sheet when it starts with "rt" in any case, or is 16 chars with two
        /// leading letters. In both cases every char from index 2 on must be numeric
        /// (Char.IsNumber, so Unicode digits count). E.g. "RT1002" is true, "RTA1" is false, "rt"
        /// is true because the loop never runs, and "" is false.
        /// </summary>
        private bool IsSearchingSheet(string key)
        {
            bool res = false;
            //以RT开头
            if (key.ToLower().StartsWith("rt"))
            {
                res = true;
            }
            //又为：“字母+字母+数值” 的字符串
            else if (key.Length == 16 && Char.IsLetter(key, 0) && Char.IsLetter(key, 1))
            {
                res = true;
            }

            for (int i = 2; i < key.Length; i++)
            {
                res = res && Char.IsNumber(key[i]);
            }

            return res;
        }
    }
}
