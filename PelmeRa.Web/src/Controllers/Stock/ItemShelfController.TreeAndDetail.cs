/*
 * Serves the shelf tree and the shelf detail rows for the stock pages. Tree requests return shelf
 * rows through ItemShelfBiz, either those linked to branches or the children of one parent id.
 * OnTreeFilter turns a selected node id into a SQL condition on branch or uniqueness string.
 * GetDataByIds routes a posted id list: lists containing '#' go to AddDetail, which parses
 * per-item shelf quantities, loads the matching items and fills a table from GetTable. Other lists
 * go to the base OnGetDataByIds, followed by ClearSession.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 货架
    /// </summary>
    public partial class ItemShelfController : PelmeRa.Web.Controllers.Page.TreePageController<ItemShelf>
    {
        public override DataTable GetTreeData(object obj)
        {
            // Lists only shelves that have a non-empty parent and whose id also appears in Branch.
            return EntityBiz<ItemShelfBiz, ItemShelf>.Proxy.ListForTreeByWhere(" and isnull(b.ParentId,'')<>'' and b.id   in(select id from Branch ) ");
        }

        protected override object OnGetData(EntityParams ps)
        {
            string cntsql = string.Empty;
            ps.SqlFilter += cntsql;

            // Returns detail entries (ItemShelfEntry), not shelves, filtered by whatever SqlFilter
            // the params already carry.
            return EntityBiz<ItemShelfEntryBiz, ItemShelfEntry>.Proxy.ListByParams(ps);
        }

        /// <summary>
        /// 获取树
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override DataTable GetTreeData(string id)
        {
            // Selects the direct children of id and excludes the node itself, so a row whose
            // ParentId equals its own ID is not returned as its own child.
            string filter = string.Format(" AND b.ParentId ={0} AND b.ID<>{0} ", SqlUtil.GetSQLValue(id));
           
            return EntityBiz<ItemShelfBiz, ItemShelf>.Proxy.ListForTreeByWhere(filter);
        }


        protected override string OnTreeFilter(dynamic obj)
        {
            string condition = "";
            // Only the presence of an Id key matters; with no Id the condition stays empty and no
            // extra filter is added.
            foreach (var item in (JObject)obj)
            {
                if (item.Key == "Id")
                {
                    string Branchid = obj.Id;
                    // Matches rows whose branch is the node or one of its child branches from
                    // Bi_Fn_Get_ChildBranch, or whose UniquenessStr equals the id, so one node id
                    // can select either a branch subtree or a single record.
                    condition = " and (e.BranchId in(select * from dbo.Bi_Fn_Get_ChildBranch(" + SqlUtil.GetSQLValue(Branchid) + ")) or e.BranchId=" + SqlUtil.GetSQLValue(Branchid) + " or a.UniquenessStr=" + SqlUtil.GetSQLValue(Branchid) + ")";
                }
            }
            return condition;
        }

        /// <summary>
        /// 通过参数获取产品列表
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public object GetDataByIds(dynamic obj)
        {
            ObjResult result = new ObjResult() { Status = 1 };
            string Ids = obj.Param.Ids;
            // IndexOf > 0 needs a '#' after the first character; a list starting with '#' or
            // lacking one takes the other path.
            if (!string.IsNullOrEmpty(Ids) && Ids.IndexOf("#") > 0)
            {
                object outData = AddDetail(obj);
                result.Data = outData;
            }
            else
            {
                object outData = OnGetDataByIds(obj);
                result.Data = outData;
                // ClearSession runs only after the base lookup, never after AddDetail.
                ClearSession();
            }


            return result;
        }

        public object AddDetail(dynamic obj)
        {
            string ids = obj.Param.Ids;
            DataTable dt = GetTable();
            EntityParams ps = new EntityParams();
            // Maps each item id to its total shelf quantity; repeated ids add up.
            Dictionary<string, double> dic = new Dictionary<string, double>();
            if (ids.IndexOf('#') > 0)
            {
                string quotedIds = "";
                foreach (string entry in ids.Split(';'))
                {
                    // Only the text before '#' is the id, and the quantity is the segment after
                    // the first '$' in the part after '#'; for "A1#x$3;A1#y$2" the dictionary ends
                    // with A1 = 5.
                    string[] entryParts = entry.Split('#');
                    quotedIds += "'" + entryParts[0].Replace("'", "''") + "',";
                    double shelfQty = 0;
                    // The quantity stays 0 unless a '$' appears after the first character of the
                    // part after '#'.
                    if (entryParts.Count() > 1 && entryParts[1].IndexOf('$') > 0)
                    {
                        shelfQty = BaseUtil.VarToFloat(entryParts[1].Split('$')[1]);
                    }
                    if (dic.Keys.Contains(entryParts[0]))
                    {
                        dic[entryParts[0]] += shelfQty;
                    }
                    else
                    {
                        dic.Add(entryParts[0], shelfQty);
                    }

                }
                // Drops the trailing comma and wraps the list, giving ('A1','A1'); a repeated id
                // in the IN list does no harm.
                ids = quotedIds.Substring(0, quotedIds.Length - 1);
                ids = "(" + ids + ")";
            }
            else
            {
                string quotedIds = "";
                foreach (var entry in ids.Split(';'))
                {
                    // Without '#', entries are id$qty or a bare id, so "B2$4;C3" gives B2 = 4 and
                    // C3 = 0.
                    string nitem = entry;
                    double shelfQty = 0;
                    if (entry.IndexOf('$') > 0)
                    {
                        shelfQty = BaseUtil.VarToFloat(entry.Split('$')[1]);
                        nitem = entry.Split('$')[0];
                    }
                    if (dic.Keys.Contains(nitem))
                    {
                        dic[nitem] += shelfQty;
                    }
                    else
                    {
                        dic.Add(nitem, shelfQty);
                    }
                    // Single quotes are doubled so each id stays one SQL string literal.
                    quotedIds += "'" + nitem.Replace("'", "''") + "',";
                }
                ids = quotedIds.Substring(0, quotedIds.Length - 1);
                ids = "(" + ids + ")";
            }
            ps.SqlFilter = "a.Id in " + ids + " ";
            List<Item> shelfItems = EntityBiz<ItemBiz, Item>.Proxy.ListByParams(ps);
            for (int i = 0; i < shelfItems.Count; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow["ItemId"] = shelfItems[i].Id;
                newRow["Barcode"] = shelfItems[i].Barcode;
                newRow["ItemName"] = shelfItems[i].Name;
                newRow["UnitId"] = shelfItems[i].UnitId;
                newRow["UnitName"] = shelfItems[i].UnitName;
                newRow["Size"] = shelfItems[i].Size;
                // Section and layer quantities start at zero; only ShelfQty carries the parsed
                // total, looked up by the loaded item's Id, and ids that match no item produce no
                // row.
                newRow["SectionQty"] = 0;
                newRow["LayerQty"] = 0;
                newRow["ShelfQty"] = dic[shelfItems[i].Id];
                newRow["Memo"] = "";
                dt.Rows.Add(newRow);
            }
            return dt;
        }


    }
}
