/*
 * Controller for per-branch item prices (BranchItem) under function id "0109". OnLoadPage tells
 * the page whether the "Base_Item_PriceAdjust" setting equals "1". OnNewEntity prefills a new
 * record from the request's ItemId, using the item master if the item exists and otherwise a
 * new-item application. OnValidate rejects a branch, item and FlowId combination that already
 * exists. A successful save or delete sends "GetBranchItem" to every client through FleckServer.
 */
using PelmeRa.Bll;
using BelneFen;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Models;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Global;
using System.Web;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemBranchController : ListPageController<BranchItem>
    {
        protected override string GetFuncId()
        {
            return "0109";
        }

        protected override object OnLoadPage(Model.BranchItem entity)
        {
            // flag is true only when the setting's Value is exactly "1".
            return new
            {
                flag = SysSettingBiz.Proxy.LoadByKey("Base_Item_PriceAdjust",
                                                Sess.User.OrganNo).Value == "1" ? true : false
            };
        }

        protected override void OnNewEntity(BranchItem entity)
        {
            dynamic test = ExtSessions.Request(this);
            string itemid = test.ItemId;
            // An empty or missing ItemId leaves the new entity with its default values.
            if (!string.IsNullOrEmpty(itemid))
            {
                // An existing item also supplies PurchasePrice and ItemStatus; the new-item branch
                // copies neither.
                if (ItemBiz.Proxy.IsExistIdNew(itemid))
                {
                    Item item = ItemBiz.Proxy.Load(itemid);
                    entity.ItemId = item.Id;
                    entity.ItemName = item.Name;
                    entity.PurchasePrice = item.PurchasePrice;
                    entity.SalesPrice = item.SalesPrice;
                    entity.RetailPrice = item.RetailPrice;
                    entity.MinRetailPrice = item.MinRetailPrice;
                    entity.VipPrice = item.VipPrice;
                    entity.VipPrice2 = item.VipPrice2;
                    entity.VipPrice3 = item.VipPrice3;
                    entity.VipPrice4 = item.VipPrice4;
                    entity.VipPrice5 = item.VipPrice5;
                    entity.ItemStatus = item.ItemStatus;
                }
                else
                {
                    // Used when IsExistIdNew does not find the id among existing items.
                    NewItemApply newitem = NewItemApplyBiz.Proxy.Load(itemid);
                    entity.ItemId = newitem.Id;
                    entity.ItemName = newitem.Name;
                    entity.RetailPrice = newitem.RetailPrice;
                    entity.MinRetailPrice = newitem.MinRetailPrice;
                    entity.SalesPrice = newitem.SalesPrice;
                    entity.VipPrice = newitem.VipPrice;
                    entity.VipPrice2 = newitem.VipPrice2;
                    entity.VipPrice3 = newitem.VipPrice3;
                    entity.VipPrice4 = newitem.VipPrice4;
                    entity.VipPrice5 = newitem.VipPrice5;
                }
            }
        }

        protected override PelmeRa.Web.Models.ObjResult OnValidate(BranchItem entity)
        {
            PelmeRa.Web.Models.ObjResult result = new PelmeRa.Web.Models.ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            // Status 0 with a message means rejection; only reaching the end sets Status to 1.
            if (BranchItemBiz.Proxy.IsExistBranchItem(entity.BranchId, entity.ItemId, entity.FlowId))
            {
                result.Msg = "此商品在机构[" + entity.BranchId + "]已存在门店价格。";
                return result;
            }

            result.Status = 1;
            return result;
        }
        protected override void OnSaveAfter(BranchItem entity)
        {
            // Connected clients get the same "GetBranchItem" message after a save as after a
            // delete.
            FleckServer.SendMsgToAll("GetBranchItem");
        }
        protected override void OnDeleteAfter(string id)
        {
            FleckServer.SendMsgToAll("GetBranchItem");
        }
    }
}
