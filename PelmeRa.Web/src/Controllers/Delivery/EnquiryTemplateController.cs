/*
 * Backs a sheet page for enquiry templates. It builds a SQL filter from Id and Name, stamps new
 * templates with operator, branch and time, and rejects new ones whose code or name is taken.
 * OnGetDataById makes an empty table with GetTable, then GetItemBySheetType looks up each listed
 * item and adds one row per item. Items whose lookup returns a message get no row, and their
 * messages are returned instead.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class EnquiryTemplateController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.Delivery.EnquiryTemplate>
    {

        protected override string GetFuncId()
        {
            return "0785";
        }

        protected override string OnSqlFilter(object obj)
        {
            // The " 1=1 " base keeps the clause valid when no key matches. Only the Id and Name
            // keys add conditions, and any other key is ignored.
            string sqlwhere = " 1=1 ";
            StringBuilder preci = new StringBuilder();
            dynamic filter = obj;
            foreach (var p in (Newtonsoft.Json.Linq.JObject)filter)
            {
                switch (p.Key)
                {
                    case "Id":
                        ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref sqlwhere, "a.Id", p.Value.VarToStr());
                        break;
                    case "Name":
                        ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref sqlwhere, "a.Name", p.Value.VarToStr());
                        break;
                }
            }
            return sqlwhere;
        }

        protected override void OnNewEntity(PelmeRa.Model.Delivery.EnquiryTemplate entity)
        {
            // The time is stored as local-time text.
            entity.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            entity.OperId = Sess.User.ID;
            entity.OperBranchId = Sess.User.OrganNo;
        }

        protected override Models.ObjResult OnValidate(PelmeRa.Model.Delivery.EnquiryTemplate entity)
        {
            Web.Models.ObjResult result = new Web.Models.ObjResult { Status = 1, Msg = "" };
            // The existence check runs only for new templates, so edits always pass with Status 1.
            // "1" means the code clashes and "2" means the name clashes. Any other value passes.
            if (entity.IsNewEntity)
            {
                string t = PelmeRa.Bll.Delivery.EnquiryTemplateBiz.Proxy.IsExistIdName(entity.Id, entity.Name);
                if (t == "1" || t == "2")
                {
                    result.Status = 0;
                    result.Msg = t == "1" ? "模版编码已经存在" : "模版名称已经存在";
                }
                else
                {
                    result.Status = 1;
                }
            }
            return result;
        }

        protected override object OnGetDataById(object queryParam, object param)
        {
            dynamic queryParam1 = queryParam;
            dynamic param1 = param;
            // Id carries the item list, and param must also carry BranchId and CustomerId.
            string id = queryParam1.Id;
            string sheetType = param1.SheetType;
            System.Data.DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        protected Web.Models.ObjResult GetItemBySheetType(System.Data.DataTable dt, string sheetType, string id, object param)
        {
            StringBuilder czinfo = new StringBuilder();
            dynamic param1 = param;
            string branchid = param1.BranchId;
            string customerid = param1.CustomerId;

            // Entries are separated by ';' and take the form "itemId$qty" or just "itemId". For
            // example, "A01$3;B02" yields A01 with unit "3" and B02 with unit "0". A '$' at
            // position 0 is not treated as a separator.
            string[] itemArr = id.Split(';');
            for (int i = 0; i < itemArr.Length; i++)
            {
                string itemId = (itemArr[i].LastIndexOf('$') > 0) ? itemArr[i].Substring(0, itemArr[i].LastIndexOf('$')) : itemArr[i].Trim();
                string unit = (itemArr[i].LastIndexOf('$') > 0) ? itemArr[i].Substring(itemArr[i].LastIndexOf('$') + 1) : "0";
                double Qty = ZalvoRa.Core.BaseUtil.VarToFloat(unit);
                string OtherDtail = "";
                // A non-empty OtherDtail means the item gets no row. Its text is collected into
                // czinfo instead.
                PelmeRa.Model.ItemProc item = PelmeRa.Bll.ItemBiz.Proxy.ItemByProc("YH", Sess.User.ID, Sess.User.OperBranchId, "", null, null, null, itemId, "0", 0, out OtherDtail, "", "");
                if (!string.IsNullOrEmpty(OtherDtail) && OtherDtail != "")
                {
                    czinfo.Append(OtherDtail);
                    continue;
                }
                System.Data.DataRow tr = dt.NewRow();
                tr["ItemId"] = item.Id;
                tr["Barcode"] = item.Barcode;
                tr["Name"] = item.Name;
                tr["DeliveryUnitName"] = item.UnitName;
                tr["DeliveryUnitFactor"] = item.DeliveryUnitFactor;
                tr["DeliveryPrice"] = item.DeliveryPrice;
                tr["RetailPrice"] = item.RetailPrice;
                // This is the margin as a percentage of retail. Retail 10 and delivery 8 give
                // (10-8)/10*100 = "20.00". A zero retail price yields "0.00" instead of dividing
                // by zero.
                tr["RetailPriceRate"] = ZalvoRa.Core.BaseUtil.Dequal(item.RetailPrice, 0) ? "0.00" : ((item.RetailPrice - item.DeliveryPrice) / item.RetailPrice * 100).ToString("f2");
                tr["ProductPlace"] = item.ProductPlace;
                tr["MinActualQty"] = 0;
                tr["MaxActualQty"] = 0;
                tr["Memo"] = item.Memo;
                dt.Rows.Add(tr);
            }
            // Msg joins every skipped item's message with no separator.
            return new Web.Models.ObjResult { Msg = czinfo.ToString(), Data = dt };
        }

        protected System.Data.DataTable GetTable()
        {
            // The columns are untyped, so each holds strings. FlowId is not filled by this
            // controller.
            System.Data.DataTable table = new System.Data.DataTable()
            {
                Columns = {
                    "FlowId",
                    "ItemId",
                    "Barcode",
                    "Name",
                    "DeliveryUnitName",
                    "DeliveryUnitFactor",
                    "DeliveryPrice",
                    "RetailPriceRate",
                    "RetailPrice",
                    "ProductPlace",
                    "MinActualQty",
                    "MaxActualQty",
                    "Memo"               
                }
            };
            return table;
        }


    }
}
