/*
 * Manages multi-package barcode records of an item or of a pending new-item application, each with
 * its own unit and prices. OnLoadPage sends page flags and the parent's prices, OnNewEntity and
 * OnLoadEntity fill the record, OnValidate and OnDeleteValidate gate writes, and OnSaveEntity
 * adjusts values just before saving. Users whose Property is "8" or "6" are handled differently on
 * existing records: IsWrh is turned off and the purchase price comes from a lookup on load. A
 * delete broadcasts "GetItemBarcodeUnit" through FleckServer.
 */
using System;
using System.Linq;
using PelmeRa.Model;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System.Web.Http;
using HttpDelete = System.Web.Http.HttpDeleteAttribute;
using HttpGet = System.Web.Http.HttpGetAttribute;
using HttpPost = System.Web.Http.HttpPostAttribute;

using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.BaseInfo;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemBarcodeUnitController : ListPageController<ItemBarcodeUnit>
    {
        protected override string GetFuncId()
        {
            return "0109";
        }

        protected override object OnLoadPage(ItemBarcodeUnit entity)
        {
            bool allowNegative = false;
            if (!entity.IsNewEntity)
            {
                // The negative flag follows Base_Item_PriceAdjust only for existing records; a new
                // record always gets false.
                allowNegative = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_PriceAdjust", Sess.User.OrganNo).Value == "1";

            }
            bool wrh = true;
            // IsWrh stays true unless an existing record is opened by a user whose Property is "8"
            // or "6".
            if (!entity.IsNewEntity)
            {
                if (Sess.User.Property == "8"
                    || Sess.User.Property == "6")
                {
                    wrh = false;
                }
            }
            string itemId = entity.ItemId;
            Item item;
            if (EntityBiz<ItemBiz, Item>.Proxy.IsExistIdNew(itemId))
            {
                item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);

                return new { IsWrh = wrh, AllowNegativeFlag = allowNegative, RetailPrice = item.RetailPrice, VipPrice = item.VipPrice, VipPrice2 = item.VipPrice2, VipPrice3 = item.VipPrice3, SalesPrice = item.SalesPrice, PurchasePrice = item.PurchasePrice };
            }
            else
            {

                EntityParams pms = new EntityParams();
                // Single quotes in the id are doubled before it is placed in the SQL filter text.
                pms.SqlFilter = string.Format(" a.id='{0}'", BaseUtil.VarToStr(itemId).Replace("'", "''"));
                // First() throws if no application matches the id.
                NewItemApply newItemApply = EntityBiz<NewItemApplyBiz, NewItemApply>.Proxy.ListByParams(pms).First();
                return new
                {
                    IsWrh = wrh,
                    AllowNegativeFlag = false,
                    RetailPrice = newItemApply.RetailPrice,
                    VipPrice = newItemApply.VipPrice,
                    VipPrice2 = newItemApply.VipPrice2,
                    VipPrice3 = newItemApply.VipPrice3,
                    SalesPrice = newItemApply.SalesPrice,
                    PurchasePrice = newItemApply.PurchasePrice
                };
            }
        }

        protected override void OnNewEntity(ItemBarcodeUnit entity)
        {
            dynamic request = ExtSessions.Request(this);
            String itemId = request.ItemId;
            Item item;
            // Same source choice as ItemBarcodeController: the Item table first, otherwise a
            // NewItemApply with that id.
            if (EntityBiz<ItemBiz, Item>.Proxy.IsExistIdNew(itemId))
            {
                item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);

                entity.ItemId = item.Id;
                entity.ItemName = item.Name;
            }
            else
            {
                NewItemApply newItemApply =
                    EntityBiz<NewItemApplyBiz, NewItemApply>.Proxy.Load(itemId);
                entity.ItemId = newItemApply.Id;
                entity.ItemName = newItemApply.Name;
            }
        }

        protected override void OnLoadEntity(ItemBarcodeUnit entity)
        {
            if (!entity.IsNewEntity)
            {
                if (Sess.User.Property == "8"
                || Sess.User.Property == "6")
                {
                    string branchId = Sess.User.OperBranchId;

                    string returnText;
                    // The lookup key joins item id and barcode with "#", e.g.
                    // "1001#6901234567890"; a null result sets the purchase price to 0.
                    ItemProc info = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId,
                                                                                      Sess.User.OperDCBranchId, branchId, null, null, entity.ItemId + "#" + entity.Barcode, "0", 0D,
                                                                                      out returnText, "", "");

                    entity.PurchasePrice = info == null ? 0 : info.ActualPrice;
                }
            }
        }

        protected override ObjResult OnValidate(ItemBarcodeUnit entity)
        {
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            // A barcode equal to the record's own item id is refused before any database lookup.
            if (entity.Barcode == entity.ItemId)
            {
                re.Msg = "多包装条码[" + entity.Barcode + "]不能与商品编码相同。";
                return re;
            }
            // The duplicate check applies only to new records, while IsEqualItem below runs on
            // every save.
            if (entity.IsNewEntity)
            {

                if (BaseUtil.VarToInt(EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.IsExistBarcodeUnit(entity.ItemId, entity.Barcode)) > 0)
                {
                    re.Msg = "多包装条码[" + entity.Barcode + "]已存在，不能保存。";
                    return re;
                }
            }

            if (BaseUtil.VarToInt(EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.IsEqualItem(entity.ItemId, entity.Barcode)) > 0)
            {
                re.Msg = "多包装条码[" + entity.Barcode + "]不能与其他商品编码相同。";
                return re;
            }

            re.Status = 1;
            return re;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult re = new ObjResult { Status = 0, Msg = "" };

            string returnMsg;
            // The business layer decides whether deletion is allowed and supplies the message
            // shown when it is refused.
            if (!EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.CheckDelete(id, out returnMsg))
            {
                re.Msg = returnMsg;

                return re;
            }

            re.Status = 1;
            return re;
        }

        protected override void OnSaveEntity(ItemBarcodeUnit entity)
        {
            if (string.IsNullOrEmpty(entity.BarcodeName))
            {
                // A missing name is built as ItemName(UnitName); e.g. "Cola" and "Box" give
                // "Cola(Box)".
                entity.BarcodeName = entity.ItemName + "(" + entity.UnitName + ")";
            }

            // For users with hidden cost or sales prices, the stored prices of an existing record
            // are reloaded, so the submitted values are not written; new records keep what was
            // posted.
            if (Sess.User.HideCostPriceFlag && !entity.IsNewEntity)
            {
                entity.PurchasePrice = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.Load(entity.FlowId.ToString()).PurchasePrice;
                entity.LastPurchasePrice = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.Load(entity.FlowId.ToString()).LastPurchasePrice;
            }

            if (Sess.User.HideSalesPriceFlag && !entity.IsNewEntity)
            {
                entity.SalesPrice = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.Load(entity.FlowId.ToString()).SalesPrice;
            }
        }

        protected override void OnDeleteAfter(string id)
        {
            FleckServer.SendMsgToAll("GetItemBarcodeUnit");
        }
    }
}
