/*
 * Inserts new-item applications, adding one extra application row for each colour/size variant
 * before saving the main one. Flow ids come from NewItemApplyDao.GetFlowId and count upward from
 * it, one per variant. Every insert is preceded by a duplicate-code check against ItemBiz.
 */
using System;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// NewItemApply业务逻辑组件。
    /// </summary>
    public class NewItemApplyBiz : EntityBiz<NewItemApplyBiz, NewItemApply>
    {
        /// <summary>
        /// 取得基本属性页获得FlowId
        /// </summary>
        /// <returns>FlowId</returns>
        public virtual string GetFlowId()
        {
            // Returns the DAO's flow id as text; Insert adds 1 to it for each variant, so the
            // value must be numeric.
            return Get<NewItemApplyDao>().GetFlowId();
        }

        public override void Insert(NewItemApply obj)
        {
            // Called through Proxy rather than this. The result must parse as an int, or int.Parse
            // throws on the first variant. Example: "100" gives the variants flow ids "101" and
            // "102", in list order.
            string maxItemid = Proxy.GetFlowId();
            // A null ItemColourSizeList skips the variants, so only the parent application is
            // checked and inserted.
            if (obj.ItemColourSizeList != null)
            {
                foreach (ItemColourSize item in obj.ItemColourSizeList)
                {
                    maxItemid = (int.Parse(maxItemid) + 1).ToString();
                    // Each variant row takes its code, name, barcode and colour and size options
                    // from the variant, and uses the variant name as SubName. Every other field is
                    // copied from the parent application.
                    NewItemApply tobj = new NewItemApply();
                    tobj.FlowId = maxItemid;
                    tobj.Id = item.Id;
                    tobj.Name = item.Name;
                    tobj.Barcode = item.Barcode;
                    tobj.ColourOptionId = item.ColourOptionId;
                    tobj.SizeOptionId = item.SizeOptionId;
                    tobj.Size = obj.Size;
                    tobj.MnemonicCode = obj.MnemonicCode;
                    tobj.SubName = item.Name;
                    tobj.SellWay = obj.SellWay;
                    tobj.UnitId = obj.UnitId;
                    tobj.ItemClsId = obj.ItemClsId;
                    tobj.ItemBrandId = obj.ItemBrandId;
                    tobj.SupplierId = obj.SupplierId;
                    tobj.StockFlag = obj.StockFlag;
                    tobj.ItemStatus = obj.ItemStatus;
                    tobj.MinRetailPrice = obj.MinRetailPrice;
                    tobj.PickUpType = obj.PickUpType;
                    tobj.PurchaseUnit = obj.PurchaseUnit;
                    tobj.PurchaseUnitFactor = obj.PurchaseUnitFactor;
                    tobj.SalesUnit = obj.SalesUnit;
                    tobj.SalesUnitFactor = obj.SalesUnitFactor;
                    tobj.DeliveryUnit = obj.DeliveryUnit;
                    tobj.DeliveryUnitFactor = obj.DeliveryUnitFactor;
                    tobj.RetailSetPriceFlag = obj.RetailSetPriceFlag;
                    tobj.ServesItemFlag = obj.ServesItemFlag;
                    tobj.PurchaseTaxRate = obj.PurchaseTaxRate;
                    tobj.SalesTaxRate = obj.SalesTaxRate;
                    tobj.ShelfLife = obj.ShelfLife;
                    tobj.BranchPriceAdjustFlag = obj.BranchPriceAdjustFlag;
                    tobj.POSDiscountFlag = obj.POSDiscountFlag;
                    tobj.POSBargainingFlag = obj.POSBargainingFlag;
                    tobj.POSPresentFlag = obj.POSPresentFlag;
                    tobj.POSSwapFlag = obj.POSSwapFlag;
                    tobj.POSSwapDays = obj.POSSwapDays;
                    tobj.PoolRate = obj.PoolRate;
                    tobj.IntegralFlag = obj.IntegralFlag;
                    tobj.IntegralScore = obj.IntegralScore;
                    tobj.AssistantCommissionFlag = obj.AssistantCommissionFlag;
                    tobj.AssistantCommissionRate = obj.AssistantCommissionRate;
                    tobj.AssistantCommissionAmt = obj.AssistantCommissionAmt;
                    tobj.ThirdPartyID = obj.ThirdPartyID;
                    tobj.VipPrice = obj.VipPrice;
                    tobj.VipPrice4 = obj.VipPrice4;
                    tobj.VipPrice2 = obj.VipPrice2;
                    tobj.VipPrice3 = obj.VipPrice3;
                    tobj.VipPrice5 = obj.VipPrice5;
                    tobj.PurchasePrice = obj.PurchasePrice;
                    tobj.SalesPrice = obj.SalesPrice;
                    tobj.RetailPrice = obj.RetailPrice;
                    tobj.DeliveryPrice = obj.DeliveryPrice;
                    tobj.GradeItemFlag = obj.GradeItemFlag;
                    tobj.OperDate = obj.OperDate;
                    tobj.OperId = obj.OperId;
                    tobj.ValuationFlag = obj.ValuationFlag;
                    tobj.ProductPlace = obj.ProductPlace;
                    // A clash throws and stops the loop; variants earlier in the list have already
                    // been passed to Session.Insert by then.
                    if (ItemBiz.Proxy.IsExistId(tobj.Id))
                    {
                        throw new Exception("商品编码[" + tobj.Id + "]已经存在,不允许重复。");
                    }
                    this.Session.Insert(tobj);
                }
            }
            // The parent's own code is checked with IsItemId, not IsExistId, and only after all
            // variants have been inserted.
            if (ItemBiz.Proxy.IsItemId(obj.Id))
            {
                throw new Exception("商品编码[" + obj.Id + "]已经存在,不允许重复。");
            }
            base.Insert(obj);
        }

    }
}
