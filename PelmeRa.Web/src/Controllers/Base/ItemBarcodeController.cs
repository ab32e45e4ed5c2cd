/*
 * Manages extra barcodes attached either to an item or to a pending new-item application. A new
 * record takes its ItemId and ItemName from whichever of the two sources holds the request's
 * ItemId. OnValidate then checks the barcode's length and uniqueness before it is saved.
 */
using System;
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
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemBarcodeController : ListPageController<ItemBarcode>
    {

        protected override string GetFuncId()
        {
            return "0109";
        }

        protected override void OnNewEntity(ItemBarcode entity)
        {
            // The Item table is checked first; any id it does not know is loaded as a NewItemApply
            // instead.
            dynamic request = ExtSessions.Request(this);
            String itemId = request.ItemId;
            Item item;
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

        protected override ObjResult OnValidate(ItemBarcode entity)
        {
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            // Barcodes of five characters or fewer are refused; e.g. "12345" fails and "123456"
            // passes this check.
            if (BaseUtil.VarToStr(entity.Barcode).Length <= 5)
            {
                re.Msg = "一品多码不能传称，只能建5位以上的国际条码，保存失败。";
                return re;
            }
            // This setting is read without an organisation number; when it is "0", a barcode found
            // anywhere by IsExistAllBarcode blocks the save.
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Barcode", "").Value == "0")
            {
                if (BaseUtil.VarToInt(EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.IsExistAllBarcode(entity.Barcode)) >
                    0)
                {
                    re.Msg = "条码[" + entity.Barcode + "]已存在，不能保存。";
                    return re;
                }
            }
            // Whatever that setting says, IsExistBarcode is also asked with the record's FlowId
            // and ItemId, and any positive count rejects the save.
            if (BaseUtil.VarToInt(EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.IsExistBarcode(entity.FlowId.ToString(), entity.ItemId, entity.Barcode)) > 0)
            {
                re.Msg = "条码[" + entity.Barcode + "]已存在，不能保存。";
                return re;
            }

            // Finally, the barcode may not equal any multi-package barcode.
            if (EntityBiz<ItemBiz, Item>.Proxy.IsExistsBarCodeUnit(entity.Barcode, ""))
            {
                re.Msg = "条码不能与一品多包装码相同，保存失败。";
                return re;
            }

            re.Status = 1;
            return re;
        }
    }
}
