/*
 * Resolves a typed keyword into the item a sheet line should pick, writing the chosen key back
 * into obj.QueryParam.Id and returning a PagedList whose flags and TotalCount tell the caller how
 * it matched. It first checks for a short-circuit: a BranchId union key, a child barcode tied to a
 * parent, or a batch-managed item for PD/PQ sheets. Otherwise it queries GetItemIdBarcode with the
 * promotion flag, the YH branch manage scope and the sheet type. If that finds nothing and no
 * union key is set, it falls back to ItemPickController.GetListData.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Collections.Generic;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Model;
using LanteTec.Model;
using System.Web.Mvc;
using HssfExcel = NPOI.HSSF.UserModel;
using XssfExcel = NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using PelmeRa.Bll;
using System.Data.SqlClient;
using System.Data.Common;
using System.Net.Http;
using System.Collections;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 单据Page控制类。主要处理需要关联的对象。
    /// </summary>
    /// <typeparam name="T">LanteTec.Model.Entity的子类</typeparam>
    public partial class SheetPageController<T> : ListPageController<T>
        where T : LanteTec.Model.Entity
    {
        /// <summary>
        /// 搜索货品信息。条形码是子货品18要返回父类货品的，所以先处理
        /// 返回结果说明：flag 0:父类货品 1:一条子货品
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual object GetPickData(dynamic obj)
        {
            string keyword = obj.QueryParam.FieldValue;
            if (!string.IsNullOrEmpty(keyword))
            {
                // Doubling single quotes lets the keyword sit inside a SQL string literal, e.g.
                // O'Neil becomes O''Neil.
                keyword = keyword.Replace("'","''");
            }
            PagedList result = new PagedList();

            // A BranchId union key gets an empty PagedList and no lookup is done.
            if (BaseUtil.VarToStr(obj.UnionKey) == "BranchId")
            {
                return result;
            }
            //如果单据类型是盘点单和借货单,要求条码是18位以内的子货品
            DataTable dt = null;
            // Sheet types in which a barcode may name a child item that belongs to a parent item.
            List<string> itemChangeList = new List<string>() { "PI", "GI", "RO", "DS", "DR", "TB", "OO", "IO", "JG", "PD","PQ","BP","SZ","PW" };
            if (obj.Param != null && obj.Param.SheetType != null && itemChangeList.Contains((string)obj.Param.SheetType))
            {
                dt = EntityBiz<ItemBiz, Item>.Proxy.GetChildItemBarcode(keyword);
                // Only exactly one row with a non-blank ParentId sets the flag; zero or several
                // rows fall through to the later checks.
                if (dt != null && dt.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt.Rows[0]["ParentId"].ToString()))
                {
                    //说明这个子货品对应了父类货品
                    result.IsUniqueChildItem = true;
                    return result;

                }
            }
            //如果单据类型是PD、PQ,检查是否批次管理货品
            itemChangeList = new List<string>() { "PD", "PQ" };
            // PD and PQ are also in the first list, so dt may already be filled, and it is only
            // queried again when null or empty.
            if (obj.Param != null && obj.Param.SheetType != null && itemChangeList.Contains((string)obj.Param.SheetType))
            {
                if (dt == null || dt.Rows.Count == 0)
                {
                    dt = EntityBiz<ItemBiz, Item>.Proxy.GetChildItemBarcode(keyword);
                }
                // The item counts as batch-managed only when the single row's BatchMGTFlag is
                // exactly "1".
                if (dt != null && dt.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt.Rows[0]["BatchMGTFlag"].ToString()) && dt.Rows[0]["BatchMGTFlag"].ToString() == "1")
                {
                    //说明这个是批次管理货品
                    result.IsUniqueBatchItem = true;
                    return result;
                }
            }
            string yhPattern = string.Empty; //优惠
            // A YH sheet looked up by anything other than Barcode passes its DC branch's
            // ManageScope as the pattern; in every other case the pattern stays empty.
            if (obj.Param.SheetType == "YH" && BaseUtil.VarToStr(obj.UnionKey) != "Barcode")
            {
                yhPattern = EntityBiz<BranchBiz, Branch>.Proxy.Load(BaseUtil.VarToStr(obj.Param.DCBranchId)).ManageScope;
            }
            // A missing IsPromotionSheet is treated as false.
            bool isPromotionSheet = obj.Param.IsPromotionSheet == null ? false : obj.Param.IsPromotionSheet;
            var itemType = obj.Param.SheetType == null ? "" : BaseUtil.VarToStr(obj.Param.SheetType);

            DataTable entityDt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(keyword, isPromotionSheet, yhPattern, itemType);

            string unionKey = obj.UnionKey;

            // With a union key, only a single matching row sets TotalCount and Id; zero or several
            // rows leave both untouched.
            if (obj.UnionKey != "")
            {
                if (entityDt.Rows.Count == 1)
                {
                    result.TotalCount = 1;
                    if (entityDt.Rows[0]["flag"].ToString() == "1")
                    {
                        //一条子货品
                        obj.QueryParam.Id = GetManyUnitKey(entityDt.Rows[0], unionKey);
                    }
                    else
                    {//一条父类货品
                        // A parent row's key joins its Id and its union-key column with '#', e.g.
                        // Id 1001 and a value of 6901 give "1001#6901".
                        obj.QueryParam.Id = BaseUtil.VarToStr(entityDt.Rows[0]["Id"]) + "#" + BaseUtil.VarToStr(entityDt.Rows[0][unionKey]);
                    }
                }
            }
            else
            {
                if (entityDt.Rows.Count > 0)
                {
                    result.TotalCount = 1;
                    var z1 = from x in entityDt.AsEnumerable()
                             where x["flag"].ToString() == "1"
                             select x;

                    var z2 = from x in entityDt.AsEnumerable()
                             where x["flag"].ToString() == "0"
                             select x;
                    List<DataRow> dList1 = z1.ToList();//一条子货品
                    List<DataRow> dList2 = z2.ToList();//一条父类货品
                    // Child rows (flag 1) take priority: the first child's Barcode becomes the Id,
                    // even when parent rows also matched.
                    if (dList1.Count > 0)
                    {//返回一条子货品
                        obj.QueryParam.Id = dList1[0]["Barcode"];
                    }
                    else
                    {
                        if (dList2.Count > 1)
                        {
                            // Several parent rows report their count, e.g. three parent rows give
                            // a TotalCount of 3.
                            result.TotalCount = dList2.Count;
                        }
                        else
                        {//返回一条父类货品
                            obj.QueryParam.Id = entityDt.Rows[0]["Id"];
                        }
                        obj.QueryParam.Id = entityDt.Rows[0]["Id"];
                    }
                }
                else
                {
                    // With no match, the same obj is passed to the generic item list query, and
                    // its paged result replaces the empty one.
                    result = new ItemPickController().GetListData(obj);//继续查找

                    // DataList may hold either a DataTable or an IList<Item>, so its runtime type
                    // name picks the cast.
                    if (result.DataList.GetType().Name == "DataTable")
                    {
                        DataTable dtData = (DataTable)result.DataList;
                        if (dtData.Rows.Count == 1)
                        {

                            result.TotalCount = 1;
                            obj.QueryParam.Id = dtData.Rows[0]["Id"];
                        }
                    }
                    else
                    {
                        IList<Item> dtData = (IList<Item>)result.DataList;
                        if (dtData.Count == 1)
                        {

                            result.TotalCount = 1;
                            obj.QueryParam.Id = dtData[0].Id;
                        }
                    }
                }
            }

            // The caller reads TotalCount and the Id written into obj.QueryParam above.
            return result;
        }

    }
}
