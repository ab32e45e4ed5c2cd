/*
 * Handles editing of a supplier's item settings for one Dtype. LoadEntity builds a view entity
 * holding the supplier, its semicolon-joined branch ids and names, and the supplier name.
 * OnLoadPage lists that supplier's items filtered by SupplierId and Dtype. Save first validates
 * the posted rows with CheckData, then turns the branch string into branch records and asks
 * ItemBiz to check the item list. It then stores items and branches together, reads back a FlowId
 * and calls OnSaveAfter. Other actions clear a supplier's settings or return pick and edit data
 * for the client.
 */
using Aspose.Cells;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Purchase;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using BelneFen;
using System.Net.Http.Headers;
using VellaVio.Web;
using Newtonsoft.Json.Linq;
using System.Web.Http;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 商品供应商关系（初始设置）
    /// 多门店共用门店： SupplierId,Dtype: BranchId,多门店为否是否全共用为是,但商品共用门店表记录属于主门店并启用
    /// </summary>
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        /// <summary>
        /// New entities take Dtype from the request session, so later filters on SupplierId and
        /// Dtype match the current context.
        /// </summary>
        protected override void OnNewEntity(DeliveryItemZC entity)
        {
            entity.Dtype = ExtSessions.Request(this).Dtype;
        }

        /// <summary>
        /// Builds a fresh entity instead of returning the stored record: only SupplierId and Dtype
        /// are copied from the record with this id, then branch and supplier details are added.
        /// </summary>
        protected override DeliveryItemZC LoadEntity(string id)
        {
            DeliveryItemZC dic = new DeliveryItemZC();
            dic.SupplierId = DeliveryItemZCBiz.Proxy.Load(id).SupplierId;
            dic.Dtype = DeliveryItemZCBiz.Proxy.Load(id).Dtype;
            DataTable dt = DeliveryItemZCBiz.Proxy.GetDeliveryItemBranchBySupplierId(dic.SupplierId, dic.Dtype);
            string BranchIdCalc = "";
            string BranchNameCalc = "";
            // With no branch rows, BranchIdCalc and BranchNameCalc stay unset on the returned
            // entity.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each value gets a leading ';', so branches "01" and "02" give ";01;02", and
                    // Substring(1) trims that to "01;02", the same format Save later splits on
                    // ';'.
                    BranchIdCalc += (";" + dr["BranchId"].ToString().Trim());
                    BranchNameCalc += (";" + dr["Name"].ToString().Trim());
                }
                dic.BranchIdCalc = BranchIdCalc.Substring(1, BranchIdCalc.Length - 1);
                dic.BranchNameCalc = BranchNameCalc.Substring(1, BranchNameCalc.Length - 1);
            }
            dic.SupplierName = SupplierBiz.Proxy.Load(dic.SupplierId).Name;
            return dic;
        }

        protected override object OnLoadPage(DeliveryItemZC entity)
        {
            EntityParams ep = new EntityParams();
            // EscapeSql doubles single quotes before the values go into the quoted filter
            // literals, e.g. A'B becomes A''B.
            ep.SqlFilter = "a.SupplierId='" + EscapeSql(entity.SupplierId) + "' and a.Dtype='" + EscapeSql(entity.Dtype) + "'";
            var deliveryItems = DeliveryItemZCBiz.Proxy.ListByParams(ep);
            return new PageDetails<DataTable>(EntityUtil.ConvertTableFromEntityList(deliveryItems, null));
        }

        private static string EscapeSql(string value)
        {
            // A null value passes through unchanged as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Stops at the first failing row with Status 0 and a message; Status becomes 1 only when
        /// every row passes.
        /// </summary>
        private ObjResult CheckData(SaveModel saveModel)
        {
            ObjResult result = new ObjResult { Status = 0 };
            bool hasDetail = false;
            List<detailData> detail=saveModel.detail;
            foreach (var detailRow in detail)
            {
                string ItemId = detailRow.ItemId.Trim(),Barcode=detailRow.Barcode.Trim();
                var sameItemRows = detail.Where(o => o.ItemId == ItemId && o.Barcode == Barcode);
                // The count includes the current row, so a value above 1 means another row has the
                // same ItemId and Barcode pair; two rows "A"/"1" give 2 and are rejected.
                if (sameItemRows.Count() > 1)
                {
                    result.Msg = "商品[" + ItemId + "] " + detailRow.ItemName + "重复。";
                    return result;
                }

                // A purchase price is required only when Dtype is "ZC"; other types accept an
                // empty price.
                if (saveModel.entity.Dtype=="ZC"&&string.IsNullOrEmpty(detailRow.PurchasePrice))
                {
                    result.Msg = "商品[" + detailRow.ItemId + "] " + detailRow.ItemName + "进货价不能为空。";
                    return result;
                }
                hasDetail = true;
            }
            // hasDetail is set only once the loop has run, so an empty detail list is rejected here.
            if (!hasDetail)
            {
                result.Msg = "请选择商品。";
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 1、保存设置
        /// </summary>
        /// <param name="saveModel"></param>
        /// <returns></returns>
     
        [System.Web.Http.AcceptVerbs("POST")]
        public ObjResult Save(SaveModel saveModel)
        {
            ObjResult result=CheckData(saveModel);
            // On validation failure the posted entity is sent back as Data along with the message.
            if (result.Status == 0)
            {
                result.Data = saveModel.entity;
                return result;
            }
            //供应商商品设置
            List<DeliveryItemZC> df = new List<DeliveryItemZC>();
            //商品对应门店
            List<DeliveryItemBranchZC> dbc = new List<DeliveryItemBranchZC>();
            //处理前台传回的门店字符串
            foreach (string s in saveModel.entity.BranchIdCalc.Split(';'))
            {
                // Empty pieces are skipped, so "01;;02;" yields only branches 01 and 02.
                if (s != "")
                {
                    DeliveryItemBranchZC dc = new DeliveryItemBranchZC();
                    dc.BranchId = s;
                    dc.SupplierId = saveModel.entity.SupplierId;
                    dc.Dtype = saveModel.entity.Dtype;
                    dbc.Add(dc);
                }
            }
            //删除已经不属于该供应商的商品
            var itemList=saveModel.detail.Select(x => new Item { Id = x.ItemId, Name = x.ItemName }).ToList();
            // A non-empty answer is put into the message and Save returns before
            // DeliveryItemZCBiz.Save is called, so nothing is stored.
            string res=ItemBiz.Proxy.RemoveItemList(itemList,saveModel.entity.Dtype);
            if (res != "")
            {
                result.Msg = "商品" + res+ ",请重新选择商品！";
                result.Status = 0;
                return result;
            }
            foreach(var detItem in saveModel.detail)
            {
                DeliveryItemZC dit = new DeliveryItemZC();
                dit.ItemId=detItem.ItemId;
                dit.SupplierId = saveModel.entity.SupplierId;
                dit.Dtype = saveModel.entity.Dtype;
                // Every saved row gets BranchFlag "1".
                dit.BranchFlag = "1";
                dit.PurchasePrice = detItem.PurchasePrice;
                dit.Barcode = detItem.Barcode;
                df.Add(dit);
            }
            // Items and branch rows are passed together with the SupplierId and Dtype they belong
            // to.
            DeliveryItemZCBiz.Proxy.Save(df, dbc, saveModel.entity.SupplierId, saveModel.entity.Dtype);
            DataTable dtFlowId = DeliveryItemZCBiz.Proxy.GetDeliveryItemFlowId(saveModel.entity.SupplierId, saveModel.entity.Dtype);
            if (dtFlowId != null && dtFlowId.Rows.Count > 0)
            {
                // Only the first row's FlowId is used, converted with BaseUtil.VarToFloat; with no
                // rows the posted FlowId is kept.
                saveModel.entity.FlowId = BaseUtil.VarToFloat(dtFlowId.Rows[0]["FlowId"].ToString().Trim());
            }
            result.Data = saveModel.entity;
            // OnSaveAfter runs after Data is set and the store has completed.
            OnSaveAfter(saveModel.entity);
            return result;
        }

        /// <summary>
        /// 清除设置数据
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <param name="Dtype"></param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public string DelDeliveryItem(string SupplierId, string Dtype)
        {
            // The caller gets "1" once DeleteItemBranch returns, or an empty string if it throws;
            // the exception itself is not passed on.
            string backResult = string.Empty;
            try
            {
                DeliveryItemZCBiz.Proxy.DeleteItemBranch(SupplierId, Dtype);
                backResult = "1";
            }
            catch (Exception)
            {
            }
            return backResult;
        }

        /// <summary>
        /// 返回商品主表(按供应商)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("POST")]
        public object GetDataByIds(dynamic obj)
        {
            obj = OnGetDataByIds(obj);
            // ClearSession runs only after OnGetDataByIds has produced its result.
            ClearSession();
            return obj;
        }

        /// <summary>
        /// 返回商品编辑数据()
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("POST")]
        public object GetEditData(dynamic obj)
        {
            PagedList pagedList = GetPickData(obj);
            // With exactly one match the full record is loaded instead of returning the pick list
            // row.
            if (pagedList.TotalCount == 1)
            {
                List<Entity> entities = new List<Entity>();
                // IsImport is forced to false, either by creating Param or by overwriting the
                // existing flag.
                if (obj.Param == null)
                {
                    JObject param = JObject.Parse("{IsImport:false}");
                    obj.Param = param;
                }
                else
                {
                    obj.Param.IsImport = false;
                }

                object result = OnGetDataById(obj.QueryParam, obj.Param);
                if (result.GetType().Name == "DataTable")  //exlchange控制器会返回table。
                    return result;
                else
                {
                    entities.Add((Entity)result);
                    return entities;
                }
            }
            // Zero or several matches return the pick list rows as they are.
            return pagedList.DataList;
        }

        /// <summary>
        /// 去掉无效的商品：在用的服务化项目已删除和商品设置->商品->商品档案并且设置为不启用及做盘点
        /// </summary>
        private void RemoveUnValidItem(DataTable dt)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                // Walks backward so RemoveAt does not shift rows that are still to be visited.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    string itemId = dt.Rows[i]["Id"].ToString().Trim();
                    string barcode = dt.Rows[i]["Barcode"].ToString().Trim();
                    // Each remaining row costs one ItemBiz load by its Id.
                    var item = ItemBiz.Proxy.Load(itemId);
                    //商品设置->商品->商品档案并且设置为不启用及做盘点
                    if (item.ServesItemFlag || (item.SellWay.ToUpper() == "B" && !item.StockFlag))
                    {
                        // A row is dropped when ServesItemFlag is set, or when SellWay is "B" in
                        // any case and StockFlag is false.
                        dt.Rows.RemoveAt(i);
                    }
                }
            }
        }
    }
}
