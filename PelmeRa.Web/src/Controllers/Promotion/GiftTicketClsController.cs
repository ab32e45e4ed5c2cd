/*
 * Manages gift-ticket category records on a sheet page. It sets defaults for a new category and
 * normalizes a loaded one. It validates and saves a category together with either its item, brand
 * and item-category restrictions or its present-item rows. It also answers pick dialogs that look
 * up items, brands and item categories. Save runs OnValidate first, then stamps the operator
 * fields, flattens restriction lists into semicolon-delimited strings, writes the present-item
 * rows, and only then inserts or updates the header and logs. GiftTicketType drives most branches:
 * "0" and "2" keep restrictions and a par value, while "1" keeps present items instead.
 */
using VellaVio.Web;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// The overridden hooks below (OnNewEntity, LoadEntity, OnValidate, OnLoadPage, the pick
    /// methods) plug into the page flow of SheetPageController, which decides when each is called.
    /// </summary>
    public class GiftTicketClsController : SheetPageController<GiftTicketClsInfoM>
    {
        protected override string GetFuncId()
        {
            return "0361";
        }

        protected override void OnNewEntity(GiftTicketClsInfoM entity)
        {
            // Save draws a fresh id again for every new entity, so the id shown on a new page is
            // not necessarily the one stored.
            entity.Id = GiftTicketClsInfoMBiz.Proxy.GetGiftTicketClsId();
            // Type "0" is the type that Save logs as a cash ticket and that OnValidate requires to
            // have a par value of at least 1.
            entity.GiftTicketType = "0";
            entity.PresentItem = "";
            entity.BranchFlag = "0";//默认全部
            entity.IsEnable = true;
            entity.IsDiscountWithOther = false;
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override GiftTicketClsInfoM LoadEntity(string id)
        {
           var m= GiftTicketClsInfoMBiz.Proxy.Load(id);
           if (m.GiftTicketType == "1")
           {
               var dts = GiftTicketClsItemBiz.Proxy.ListByParams(new EntityParams() { FieldName = "GiftTicketClsId", FieldValue = m.Id });
           }
           // An empty or "0" limit flag is shown as "1". Save writes "0" into all three flags for
           // type "1", so loading a present-item category always turns its flags back to "1".
           if (string.IsNullOrWhiteSpace(m.ItemLimitFlag) ||m.ItemLimitFlag=="0")
           {
               m.ItemLimitFlag = "1"; //本商品也参与
           }
           if (string.IsNullOrWhiteSpace(m.ItemBrandLimitFlag) || m.ItemBrandLimitFlag == "0")
           {
               m.ItemBrandLimitFlag = "1"; //本商品也参与
           }
           if (string.IsNullOrWhiteSpace(m.ItemClsLimitFlag) || m.ItemClsLimitFlag == "0")
           {
               m.ItemClsLimitFlag = "1"; //本商品也参与
           }
           if (!string.IsNullOrWhiteSpace(id))
           {
               GiftTicketClsInfoMBiz.Proxy.IsUsed(id);
           }
           // BranchIds is stored like "01;02;". Trim(';') strips the outer separators before
           // splitting, so "01;02;" gives ["01","02"] with no empty id, and the looked-up result
           // is kept in BranchNames.
           if (!string.IsNullOrEmpty(m.BranchIds))
           {
               m.BranchNames = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", m.BranchIds.Trim(';').Split(';'));
           }
           return m;
        }
        /// <summary>
        /// 删除检验
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            // Status is set to 1 only when the category is not referenced. The refusal path
            // returns with just a message.
            var result = new ObjResult();
            if (!string.IsNullOrWhiteSpace(id))
            {
                bool isUsed = GiftTicketClsInfoMBiz.Proxy.IsUsed(id);
                if (isUsed)
                {
                    result.Msg = "礼券类别已经被引用，不能删除!";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(GiftTicketClsInfoM entity)
        {
            // Status 0 means failure, and Save stops on it. Every check returns at the first
            // problem, so the user sees only one message at a time.
            var result = new ObjResult() { Status = 0, Msg = "" };

             // An existing category that is already referenced cannot be changed at all. This is
             // checked before any field rule.
             if (!entity.IsNewEntity)
             {
                 //检查该ID是否是否已被通知单使用
                 if (!string.IsNullOrWhiteSpace(entity.Id))
                 {
                     if (GiftTicketClsInfoMBiz.Proxy.IsUsed(entity.Id))
                     {
                         result.Msg = "礼券类别已经被引用，不能修改保存。";
                         return result;
                     }
                 }
             }
            if (!WebUI.LenValidate(entity.Name, 60))
            {
                result.Msg = "类别名称不能超过30个汉字。";
                return result;
            }

            // Name uniqueness is checked only for new entities, so it is not re-checked when an
            // existing category is edited.
            if (entity.IsNewEntity)
            {
                if (GiftTicketClsInfoMBiz.Proxy.IsExistName(entity.Name))
                {
                    result.Msg = "该礼券类别名称已存在。";
                    return result;
                }
            }
            // This checks the id the page submitted. Save then replaces the id of a new entity
            // with a freshly drawn one.
            if (entity.IsNewEntity && GiftTicketClsInfoMBiz.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "该类别编码已经存在，请重新新增在保存。";
                return result;
            }
            // The cash type needs a par value of at least 1. For example, 0.5 is refused and 1
            // passes.
            if (entity.GiftTicketType == "0" && entity.ParValue < 1)
            {
                result.Msg = "礼券面值必须大于1。";
                return result;
            }
            if (entity.GiftTicketType == "1" && string.IsNullOrEmpty(entity.PresentItem))
            {
                result.Msg = "请选择赠送商品。";
                return result;
            }
            // A memo made only of <p> and </p> tags plus whitespace counts as empty, so "<p> </p>"
            // is refused.
            if (string.IsNullOrEmpty(entity.Memo) || string.IsNullOrWhiteSpace(entity.Memo.Replace("<p>","").Replace("</p>","")))
            {
                result.Msg = "请填写备注信息。";
                return result;
            }
            // The 500 limit is counted on the raw memo, so any markup in it counts toward the
            // length.
            if (entity.Memo.Length > 500)
            {
                result.Msg = "备注信息不能超过500个字符。";
                return result;
            }
            // BranchFlag "1" restricts the category to chosen branches and so needs ids. The
            // default "0" set in OnNewEntity skips this check.
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchIds))
            {
                result.Msg = "请选择允许使用门店。";
                return result;
            }
            if (entity.GiftTicketType == "2")
            {
                // A discount rate must lie strictly between 0 and 1. For example, 0.8 passes while
                // 0 and 1 are both refused.
                if (entity.ParValue.VarToFloat() >= 1 || entity.ParValue.VarToFloat() <= 0)
                {

                    result.Msg = "折扣率必须在0-1之间。";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(GiftTicketClsInfoM entity)
        {
            // The four lists are read by category id and returned under the property names the
            // page binds to, so renaming a property breaks the page binding.
            var dt = GiftTicketClsInfoMBiz.Proxy.GetItemList(entity.Id);
            var dt2 = GiftTicketClsInfoMBiz.Proxy.GetItemBrandList(entity.Id);
            var dt3 = GiftTicketClsInfoMBiz.Proxy.GetItemClsList(entity.Id);
            var dt4 = GiftTicketClsInfoMBiz.Proxy.GetItemsTicketDataList(entity.Id);

            return new { DetailItems = dt, BrandDetails = dt2, ItemClsDetails = dt3, DetailItemsTicket = dt4 };
            
        }
        /// <summary>
        /// 取id拼接
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GetItemIds(List<GiftTicketClsItem> list)
        {
            string ids = string.Empty;
            if (list != null && list.Count() > 0)
            {
                // Ids are trimmed but barcodes are not. For example, items (Id "A ", Barcode
                // "111") and (Id "B", Barcode "222") give "A;B;|111;222", and a null or empty list
                // gives "".
                ids = string.Join(";", list.Select(o => o.Id.Trim())) + ";|" + string.Join(";", list.Select(o => o.Barcode));
            }
            return ids;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="saveModel"></param> 
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public ObjResult Save(GiftTicketClsController.SaveModel saveModel)
        {
            // On a validation failure, the submitted model is returned unchanged in Data, and
            // nothing is written.
            var result = OnValidate(saveModel.entity);

            if (result.Status == 0)
            {
                result.Data = saveModel;
                return result;
            }
           
             
            if (saveModel.entity.IsNewEntity)
            {
                // The id is drawn here, after validation, so the stored id comes from the
                // generator and not from the page.
                saveModel.entity.Id = GiftTicketClsInfoMBiz.Proxy.GetGiftTicketClsId();
            }
            saveModel.entity.OperId = Sess.User.ID;
            saveModel.entity.OperDate = DateTime.Now;
            saveModel.entity.OperBranchId = Sess.User.OperBranchId;
            // The cash and discount types keep their restrictions as flat strings. For example,
            // brands ["B1","B2"] become "B1;B2;", items go through GetItemIds, and an empty or
            // null list becomes "".
            if (saveModel.entity.GiftTicketType == "0" || saveModel.entity.GiftTicketType == "2")
            {
                saveModel.entity.PresentItem = "";
                saveModel.entity.PresentBarcode = "";
                saveModel.entity.ItemIds = this.GetItemIds(saveModel.ItemDetails);
                saveModel.entity.ItemBrandIds = (saveModel.BrandDetails != null && saveModel.BrandDetails.Count > 0) ? string.Join(";", saveModel.BrandDetails.Select(o => o.Id))+";" : "";               
                saveModel.entity.ItemClsIds = (saveModel.ItemClsDetails != null && saveModel.ItemClsDetails.Count > 0) ? string.Join(";", saveModel.ItemClsDetails.Select(o => o.Id)) + ";" : "";
            }
            else
            {
                // The present-item type drops the par value and every restriction: all three limit
                // flags become "0" and their id strings become "". Its presents are kept as item
                // rows instead.
                saveModel.entity.ParValue = 0;
                saveModel.entity.PresentItem = "";
                saveModel.entity.PresentBarcode = "";
                saveModel.entity.IsDiscountWithOther = false;
                saveModel.entity.ItemLimitFlag = "0"; //0/不限制
                saveModel.entity.ItemIds = "";
                saveModel.entity.ItemBrandLimitFlag = "0";
                saveModel.entity.ItemBrandIds = "";
                saveModel.entity.ItemClsLimitFlag = "0";
                saveModel.entity.ItemClsIds = "";
            }
            if (!string.IsNullOrEmpty(saveModel.entity.BranchIds))
            {
                // TrimEnd removes every trailing ';' before exactly one is appended, so "01;02;;"
                // becomes "01;02;".
                saveModel.entity.BranchIds = saveModel.entity.BranchIds.TrimEnd(';') + ";";
            }
            List<GiftTicketClsItem> presentdetails;
           
            // For type "1", each submitted present row without an ItemId gets its Id copied in.
            // These objects are changed in place before SaveList receives them.
            if (saveModel.entity.GiftTicketType == "1")
            {
                presentdetails = saveModel.DetailItemsTicket;
                presentdetails?.ForEach(o =>
                {
                    if(string.IsNullOrEmpty(o.ItemId))
                    {
                        o.ItemId = o.Id;
                    }                 
                });
               
            }
            else
            {
                presentdetails = null;
            }

            // The item rows are written with the final id before the header is inserted or
            // updated. Types other than "1" pass null here.
            GiftTicketClsItemBiz.Proxy.SaveList(saveModel.entity.Id, presentdetails);
             

            if (saveModel.entity.IsNewEntity)
            {
                GiftTicketClsInfoMBiz.Proxy.Insert(saveModel.entity);



            }
            else
            {
                GiftTicketClsInfoMBiz.Proxy.Update(saveModel.entity);
            }
            result.Data = saveModel.entity;
            // The log label follows the type: "1" is an item ticket, "2" is a discount ticket, and
            // any other value is logged as a cash ticket.
            OnSaveAfter(saveModel.entity);
            var tip = "现金券";
            if (saveModel.entity.GiftTicketType == "1")
            {
                tip = "商品券";
            }
            else if (saveModel.entity.GiftTicketType == "2")
            {
                tip = "折扣券";
            }
            else if (saveModel.entity.GiftTicketType == "0")
            {
                tip = "现金券";
            }
            Share.Log(tip, "[" + saveModel.entity.Id + "]保存成功。");
            return result;
        }

        /// <summary>
        /// 根据ID查询对应实体
        /// </summary>
        /// <param name="obj"> 同 EntityParams </param>
        /// <returns></returns>
        public override object OnGetDataByIds(object obj)
        {
            // Each piece of Param.Ids, split on ';', is looked up one at a time by writing it into
            // QueryParam.Id and calling OnGetDataById.
            dynamic param = obj;
            var ids = ((string)param.Param.Ids).Split(';');
            System.Type typeInfo = null;
            DataTable dt = new DataTable();
            List<object> lst = new List<object>();
            for (var i = 0; i < ids.Count(); i++)
            {
                //参数替换
                param.QueryParam.Id = ids[i];
                object result = OnGetDataById(param.QueryParam, param.Param);
                // The first result decides the output shape. If it is a DataTable, it becomes the
                // collector; otherwise, every result is appended to the list.
                if (i == 0)
                {
                    typeInfo = result.GetType();
                    if (typeInfo.Name == "DataTable")
                    {
                        dt = (DataTable)result;
                    }
                    else
                    {
                        lst.Add(result);
                    }
                }
                else
                {
                    if (typeInfo != null && typeInfo.Name == "DataTable")
                    {
                        var tempDt = (DataTable)result;
                        if (tempDt != null && tempDt.Rows.Count > 0)
                        {
                            var row = tempDt.Rows[0];
                            // Only the first row of each later table is copied, through ItemArray.
                            // This relies on every item table coming from GetTable with the same
                            // column order.
                            dt.Rows.Add(row.ItemArray);
                        }
                    }
                    else
                    {
                        lst.Add(result);
                    }
                }
            }
            if (typeInfo != null && typeInfo.Name == "DataTable")
            {
                return dt;
            }
            else
            {
                return lst;
            }
        }

        /// <summary>
        /// 取数据
        /// </summary>
        /// <param name="obj">Param/查询语句,QueryParam/记录查询定位对象，格式如EntityParams，该参数根据页面传递参数动态确定</param>
        /// <returns></returns>
        protected override object GetPickData(object obj)
        {
            PagedList res = new PagedList();
            dynamic param = obj;

            string colsField = param.QueryParam.FieldValue;
            // The pickName sent by the page selects the source. Brand and item-category picks are
            // delegated to their own pick controllers, and any other name is treated as an item
            // lookup on the text in QueryParam.FieldValue.
            bool isBrandPick = param.Param.pickName.Value == "ItemBrandPick";
            if (isBrandPick)
            {

                res = new ItemBrandPickController().GetListData(param);
            }
            else
            {
                bool isClsPick = param.Param.pickName.Value == "ItemClsPick";
                if (isClsPick)
                {
                    res = new ItemClsPickController().GetListData(param);
                }
                else
                {
                    // When the typed text matches rows, TotalCount is set to 1 and DataList is
                    // left as a new PagedList holds it. The first row's Id is written into
                    // QueryParam.Id only when no matched row has flag "1".
                    DataTable itemDt = ItemBiz.Proxy.GetItemIdBarcode(colsField, false, "", "");
                    if (itemDt.Rows.Count > 0)
                    {
                        res.TotalCount = 1;
                        if (itemDt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList().Count <= 0)
                        {
                            param.QueryParam.Id = itemDt.Rows[0]["Id"];
                        }
                    }
                    else
                    {
                        // With no direct match, the general item pick runs. Its DataList may be a
                        // DataTable or an IList<Item>, and in either case a single hit has its Id
                        // written back into QueryParam.Id.
                        res = new ItemPickController().GetListData(param);

                        if (res.DataList.GetType().Name == "DataTable")
                        {
                            var tempData = (DataTable)res.DataList;
                            if (tempData.Rows.Count == 1)
                            {
                                param.QueryParam.Id = tempData.Rows[0]["Id"];
                            }
                        }
                        else
                        {
                            var lstResult = (IList<Item>)res.DataList;
                            if (lstResult.Count == 1)
                            {
                                param.QueryParam.Id = lstResult[0].Id;
                            }
                        }
                    }

                }

            }

            return res;
        }

        /// <summary>
        /// 取数据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override object OnGetDataById(object queryParam, object param)
        {
            dynamic query = queryParam;
            dynamic pickParam = param;
            // For brand and item-category picks, a Load that returns null falls through to the
            // final return null.
            string pickName = pickParam.pickName.Value;
            if (pickName == "ItemBrandPick")
            {
                ItemBrand brand = ItemBrandBiz.Proxy.Load(query.Id.Value);
                if (brand != null)
                {
                    return brand;
                }
            }
            else if (pickName == "ItemClsPick")
            {
                ItemCls cls = ItemClsBiz.Proxy.Load(query.Id.Value);
                if (cls != null)
                {
                    return cls;
                }
            }
            else
            {
                string id = query.Id;
                var dt = this.GetTable();
                var newRow = dt.NewRow();
                var item = new Item();
                ItemBarcodeUnit model = null;
                // The id is tried first as the second argument of the barcode-unit price lookup.
                // If that gives nothing, it falls back to loading the item itself. Either way the
                // result is a one-row table, with Id duplicated into ItemId and Name into
                // ItemName, and UnitName left unset.
                model = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(null, id, null, null, null);
                if (model != null)
                {
                    newRow["ItemId"] = model.ItemId;
                    newRow["Id"] = model.ItemId;
                    newRow["ItemName"] = model.BarcodeName;
                    newRow["Name"] = model.BarcodeName;
                    newRow["Barcode"] = model.Barcode;
                    dt.Rows.Add(newRow);
                }
                else
                {
                    item = ItemBiz.Proxy.Load(id);

                    newRow["ItemId"] = item.Id;
                    newRow["Id"] = item.Id;
                    newRow["ItemName"] = item.Name;
                    newRow["Name"] = item.Name;
                    newRow["Barcode"] = item.Barcode;
                    dt.Rows.Add(newRow);
                }
                return dt;

            }


            return null;
        }

        protected DataTable GetTable()
        {
            // The collection initializer adds these columns by name, so each column has the
            // default string type. OnGetDataByIds merges rows between such tables and depends on
            // this same layout.
            var dt = new DataTable()
            {
                Columns = { "ItemId", "ItemName", "Barcode", "UnitName","Id", "Name" }

            };
            return dt;

        }
        /// <summary>
        /// SaveModel is the body posted to Save. For types "0" and "2", only ItemDetails,
        /// BrandDetails and ItemClsDetails are read; for type "1", only DetailItemsTicket is read.
        /// </summary>
        public class SaveModel
        {
            public GiftTicketClsInfoM entity
            {
                get; set;
            }
            public List<GiftTicketClsItem> ItemDetails
            {
                get; set;
            }
            public List<KeyValueObj> BrandDetails
            {
                get; set;
            }
            public List<KeyValueObj> ItemClsDetails
            {
                get; set;
            }

            public List<GiftTicketClsItem> DetailItemsTicket
            {
                get; set;
            }
        }

        /// <summary>
        /// Save reads only Id from these objects when joining brand and item-category ids.
        /// </summary>
        public class KeyValueObj
        {
            public string Id
            {
                get; set;
            }
            public string Name
            {
                get; set;
            }
        }
    }
}
