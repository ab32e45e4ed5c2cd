/*
 * Prices one sales line against item promotions returned by stored procedures, and also reads
 * whole-store promotions. GetPromotionItem starts from the line at its selling price and applies
 * model "4" and then model "1" whenever each is priced above zero and not higher. Model "1" may
 * cover only a limited quantity, which splits the line. The result is then weighed against model
 * "5", where every nth unit has its own price, and entries still without an Id may take model "2"
 * or else "3". Each lookup goes through GetPromotionModel. The method returns priced slices, or
 * null when nothing applied.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Promotion;
using System.Data;
using System.Linq;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    /// <summary>商品促销的业务逻辑类。</summary>
    public class PromotionItemBiz : EntityBiz<PromotionItemBiz, PelmeRa.Model.PromotionM>
    {
        #region 获取商品满减、买赠、折扣促销
        public virtual List<PromotionItem> GetPromotionItem(string branchId, string vipId, string itemId, Double qty, Double sellPrice)
        {
            //原价
            List<PromotionItem> plist = new List<PromotionItem>();
            // plist holds the priced slices of the line. An empty Id marks a slice that no
            // promotion has touched yet, and the later checks rely on that.
            PromotionItem pitem = new PromotionItem();
            pitem.ItemId = itemId;
            pitem.PromotionPrice = sellPrice;
            pitem.ItemQuantity = qty;
            plist.Add(pitem);
            PromotionItem promotionModel = new PromotionItem();
            promotionModel = GetPromotionModel(branchId, vipId, itemId, qty, "1");//满减
            PromotionItem vipModel1 = new PromotionItem();
            vipModel1 = GetPromotionModel(branchId, vipId, itemId, qty, "4");//VIP折扣2
            //满减促销和VIP折扣促销决择（选最低优惠）  
            if (vipModel1 != null && vipModel1.PromotionPrice <= plist.First().PromotionPrice && vipModel1.PromotionPrice > 0)
            {
                // Reached when model "4" costs more than zero and no more than the selling price.
                // A tie still replaces the price, flag and Id.
                plist.First().VipDiscountFlag = vipModel1.VipDiscountFlag;
                plist.First().PromotionPrice = vipModel1.PromotionPrice;
                plist.First().Id = vipModel1.Id;
            }
            // Model "1" is compared with the first entry after any model "4" change, so it must
            // match or beat the VIP price, not just sellPrice.
            if (promotionModel != null && promotionModel.PromotionPrice <= plist.First().PromotionPrice && promotionModel.PromotionPrice > 0)
            {
                // Only LimitQty units get the model "1" price; the rest keep the current price.
                // Example: qty 10, current price 20, model price 15 and LimitQty 4 give a new
                // entry of 4 at 15 and leave the first entry with 6 at 20.
                if (promotionModel.LimitQty < Math.Abs(qty))
                {
                    PromotionItem promotionItem = new PromotionItem();
                    promotionItem.ItemId = itemId;
                    promotionItem.ItemQuantity = Math.Sign(qty) * promotionModel.LimitQty;
                    promotionItem.PromotionPrice = promotionModel.PromotionPrice;
                    promotionItem.Id = promotionModel.Id;
                    plist.Add(promotionItem);
                    // Math.Abs means a negative (return) quantity is split by size, and both
                    // slices keep the sign of qty.
                    plist.First().ItemQuantity = Math.Sign(qty) * (Math.Abs(qty) - promotionModel.LimitQty);
                }
                else
                {
                    plist.First().PromotionPrice = promotionModel.PromotionPrice;
                    plist.First().VipDiscountFlag = promotionModel.VipDiscountFlag;
                    plist.First().Id = promotionModel.Id;
                }
                // After the reverse, the promoted slice, or the only entry, comes first, and the
                // remainder, if any, comes last.
                plist.Reverse();
            }

            // This is the total that model "5" must not exceed in order to replace the slices.
            // With the example above it is 4 × 15 + 6 × 20 = 180.
            Double promotionTotalAmt = 0;
            foreach (var item in plist)
            {
                promotionTotalAmt += item.PromotionPrice * item.ItemQuantity;
            }

            //买赠促销较小值（选最大优惠）
            Double buySendPrice = 0;
            PromotionItem buySendModel = new PromotionItem();
            buySendModel = GetPromotionModel(branchId, vipId, itemId, qty, "5");
            if (buySendModel != null && !String.IsNullOrEmpty(buySendModel.Id))
            {
                Double shresholdAmt = Convert.ToDouble(buySendModel.ShresholdAmt);
                Double promotionPrice = Convert.ToDouble(buySendModel.PromotionPrice);
                // Defaults promotionModel so its VipDiscountFlag can be read below even when model
                // "1" found nothing.
                promotionModel = promotionModel ?? new PromotionItem();
                // Prices units 1 to qty one by one. A unit whose position is a multiple of
                // ShresholdAmt, as judged by BaseUtil.Dequal with 4 passed, gets the model "5"
                // price; every other unit gets sellPrice. Example: qty 5, ShresholdAmt 3,
                // sellPrice 20 and model price 0 give 20+20+0+20+20 = 80. A zero or negative qty
                // runs no iterations.
                for (var i = 1; i <= qty; i++)
                {
                    if (BaseUtil.Dequal(i % shresholdAmt, 0, 4))
                    {
                        buySendPrice += promotionPrice;
                    }
                    else
                    {
                        buySendPrice += sellPrice;
                    }
                }
                if (promotionTotalAmt >= buySendPrice)
                {
                    // Model "5" is no dearer than the earlier slices, so they are discarded and
                    // the line is rebuilt from scratch.
                    plist.Clear();
                    PromotionItem pitem1 = new PromotionItem();
                    pitem1.ItemId = itemId;
                    pitem1.PromotionPrice = sellPrice;
                    pitem1.ItemQuantity = qty;
                    plist.Add(pitem1);
                    // The first entry collects all multiple-of-threshold units and starts at zero.
                    // If qty is below ShresholdAmt, it stays at zero quantity and sellPrice with
                    // no Id.
                    plist.First().ItemQuantity = 0;
                    for (var i = 1; i <= qty; i++)
                    {
                        if (BaseUtil.Dequal(i % shresholdAmt, 0, 4))
                        {
                            plist.First().ItemQuantity += 1;
                            plist.First().PromotionPrice = promotionPrice;
                            plist.First().VipDiscountFlag = promotionModel.VipDiscountFlag;
                            plist.First().Id = buySendModel.Id;
                        }
                        else
                        {
                            // Every other unit gets a new entry of its own at sellPrice, still
                            // tagged with the model "5" Id. With qty 5 and threshold 3, the list
                            // ends as one entry at the model price plus four entries at 20.
                            PromotionItem pitem3 = new PromotionItem();
                            pitem3.ItemId = itemId;
                            pitem3.ItemQuantity += 1;
                            pitem3.PromotionPrice = sellPrice;
                            pitem3.VipDiscountFlag = promotionModel.VipDiscountFlag;
                            pitem3.Id = buySendModel.Id;
                            plist.Add(pitem3);
                        }
                    }
                }
                else//当促销方式超过一种时，还要根据买赠金额再来取舍一次
                {
                    // This path runs only when the quantity was split by LimitQty; it looks up
                    // buy-and-get-free again for the remaining quantity in the last entry.
                    PromotionItem restItem = plist.Last();
                    // A remainder that is not positive, such as on a return line, skips this step.
                    if (plist.Count>1&&restItem.ItemQuantity>0)
                    {
                        Double tmpQty = restItem.ItemQuantity;
                        // This lookup passes only the remainder's quantity, so the procedure sees
                        // tmpQty instead of qty.
                        buySendModel = GetPromotionModel(branchId, vipId, itemId, tmpQty, "5");
                        if (buySendModel != null)
                        {
                            Double tmpShresholdAmt = Convert.ToDouble(buySendModel.ShresholdAmt);
                            Convert.ToDouble(buySendModel.PromotionPrice);
                            // The remainder entry is reset to zero and refilled only with the
                            // multiple-of-threshold units. If tmpQty is below the threshold, it
                            // keeps zero quantity with its old price and Id.
                            restItem.ItemQuantity = 0;
                            // Rebuilds the remainder entry the same way as above, but counted over
                            // tmpQty only.
                            for (var i = 1; i <= tmpQty; i++)
                            {
                                if (BaseUtil.Dequal(i % tmpShresholdAmt, 0, 4))
                                {
                                    restItem.ItemQuantity += 1;
                                    restItem.PromotionPrice = promotionPrice;
                                    restItem.VipDiscountFlag = promotionModel.VipDiscountFlag;
                                    restItem.Id = buySendModel.Id;
                                }
                                else
                                {
                                    PromotionItem pitem3 = new PromotionItem();
                                    pitem3.ItemId = itemId;
                                    pitem3.ItemQuantity += 1;
                                    pitem3.PromotionPrice = sellPrice;
                                    pitem3.VipDiscountFlag = promotionModel.VipDiscountFlag;
                                    pitem3.Id = buySendModel.Id;
                                    plist.Add(pitem3);
                                }
                            }
                        }
                    }
                }
            }

            // Each slice still without an Id tries model "2" and, only if that fails, model "3".
            // Each must be priced above zero and no higher than the slice. Both lookups pass the
            // whole line's qty and run once per such slice.
            foreach (PromotionItem item in plist)
            {
                //判断是否有折扣类的促销
                if (String.IsNullOrEmpty(item.Id))
                {
                    PromotionItem promotionModel1 = new PromotionItem();
                    promotionModel1 = GetPromotionModel(branchId, vipId, itemId, qty, "2");
                    if (promotionModel1 != null && promotionModel1.PromotionPrice <= item.PromotionPrice && promotionModel1.PromotionPrice > 0)
                    {
                        item.PromotionPrice = promotionModel1.PromotionPrice;
                        item.VipDiscountFlag = promotionModel1.VipDiscountFlag;
                        item.Id = promotionModel1.Id;
                    }
                }
                //判断是否有特价类的促销
                if (String.IsNullOrEmpty(item.Id))
                {
                    PromotionItem promotionModel1 = new PromotionItem();
                    promotionModel1 = GetPromotionModel(branchId, vipId, itemId, qty, "3");
                    if (promotionModel1 != null && promotionModel1.PromotionPrice <= item.PromotionPrice && promotionModel1.PromotionPrice > 0)
                    {
                        item.PromotionPrice = promotionModel1.PromotionPrice;
                        item.VipDiscountFlag = promotionModel1.VipDiscountFlag;
                        item.Id = promotionModel1.Id;
                    }
                }
            }
            // A single entry with no Id means no promotion touched the line, and callers are told
            // so by null instead of the list.
            if (plist.Count == 1 && String.IsNullOrEmpty(plist[0].Id))
            {
                return null;
            }
            return plist;
        }

        /// <summary>
        /// Runs the GetPromotionItem procedure for one item and model code, and maps only the first
        /// returned row into a PromotionItem. An empty or null table gives null, and each caller
        /// above checks for null before use.
        /// </summary>
        PromotionItem GetPromotionModel(string branchId, string vipId, string itemId, Double qty, string PModel)
        {
            PromotionItem promotionItem = null;
            GetPromotionItem pargs = new GetPromotionItem();
            pargs.BranchId = branchId;
            pargs.VipId = vipId;
            pargs.ItemId = itemId;
            pargs.ActualQty = qty;
            pargs.PModel = PModel;
            DataTable dt = Session.GetProcDataTable(pargs);
            if (dt != null && dt.Rows.Count > 0)
            {
                promotionItem = new PromotionItem();
                // The table is wrapped in a DataSet to obtain a DataTableReader for
                // Session.ListFromFree.
                DataSet ds = new DataSet { Tables = { dt } };
                var dataReader = ds.CreateDataReader(dt);
                promotionItem = Session.ListFromFree<PromotionItem>(dataReader)[0];
            }
            return promotionItem;
        }
        #endregion


        #region 获取全场促销
        /// <summary>
        /// Reads whole-store promotions for a model code. The procedure runs with an empty item id
        /// and zero quantity, and all returned rows are mapped. No rows gives null, not an empty
        /// list.
        /// </summary>
        public virtual List<PromotionItem> Get2PromotionByItem(string branchId, string vipId, string PModel)
        {
            List<PromotionItem> list = null;
            GetPromotionAccount pargs = new GetPromotionAccount();
            pargs.BranchId = branchId;
            pargs.VipId = vipId;
            pargs.ItemId = "";
            pargs.ActualQty = 0;
            pargs.PModel = PModel;
            DataTable dt = Session.GetProcDataTable(pargs);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = new List<PromotionItem>();
                DataSet ds = new DataSet { Tables = { dt } };
                var dataReader = ds.CreateDataReader(dt);
                list = Session.ListFromFree<PromotionItem>(dataReader);
            }
            return list;
        }

        //全场结算促销
        public virtual List<PromotionItem> Get2PromotionBySheet(string branchId, string vipId, string PModel, Double sheetAmt, Double originalAmt)
        {
            // Same lookup as Get2PromotionByItem, but it also passes the sheet amount and the
            // original amount; it returns null again when nothing comes back.
            List<PromotionItem> list = null;
            GetPromotionAccount pargs = new GetPromotionAccount();
            pargs.BranchId = branchId;
            pargs.VipId = vipId;
            pargs.ItemId = "";
            pargs.ActualQty = 0;
            pargs.PModel = PModel;
            pargs.SheetAmt = sheetAmt;
            pargs.OriginalAmt = originalAmt;
            DataTable dt = Session.GetProcDataTable(pargs);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = new List<PromotionItem>();
                DataSet ds = new DataSet { Tables = { dt } };
                var dataReader = ds.CreateDataReader(dt);
                list = Session.ListFromFree<PromotionItem>(dataReader);
            }
            return list;
        }
        #endregion
    }
}
