/*
 * Item business layer that forwards each query to a newly created ItemDAO and adds rules of its
 * own only for barcode units, bulk and fresh-cut checks, and price refresh. For barcode units,
 * SelectItemBarcodeUnit_AdjustInfo looks a unit up by barcode, and GetItemBarcodeUnitInfo gives it
 * a display name, falling back to the main item's name through SelectItem. ItemPackage overwrites
 * an Item's barcode, unit, price and name fields from a unit, so the item can be sold under that
 * barcode. CheckBulkItem and CheckFreshCutItem return true with a message when an item must be
 * refused for a POS sale or a sheet type. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Data;
using MiraRen;
using JalnoVo;
using System.Linq;
using VelleVel;

namespace DorraVik
{
    /// <summary>
    /// Holds no fields; every method builds its own ItemDAO, so nothing is cached and each call
    /// reaches the data layer again.
    /// </summary>
    public class ItemBLL
    {
        /// <summary>
        /// 检索出满足条件的商品档案 重载（存在则查询出所有管理范围=0或者属于本机构的商品）
        /// </summary>
        /// <param name="branchId">门店ID</param>
        public List<Item> SelectItem(string branchId, string itemid = "", string itemBarCode = "", bool IsSearchManagescope = true, bool ContainChildItem = false, bool isSelectDieItem = false, string itemName = "", bool isYsJustByBarcode = false)
        {
            ItemDAO dal = new ItemDAO();
            // All optional arguments are passed through unchanged, so the defaults here (empty
            // strings, scope search on, child and dead items off) are the defaults the DAO sees.
            return dal.SelectItem(branchId, itemid, itemBarCode, IsSearchManagescope, ContainChildItem, isSelectDieItem, itemName, isYsJustByBarcode);
        }


        /// <summary>
        /// 查询商品主条码列表
        /// </summary>
        /// <param name="str">货号</param>
        /// <param name="mnemonicCode_Flag">助记码查询</param>
        /// <param name="RetailMnemonicWeighingGoods_Flag">计重商品查询</param>
        /// <param name="IsShowGrade"></param>
        /// <returns></returns>
        public List<string> SelectItemList(string str, string mnemonicCode_Flag, string RetailMnemonicWeighingGoods_Flag, bool IsShowGrade, string managescope, bool bigItem_To_SmallItem)
        {
            ItemDAO dal = new ItemDAO();
            // Returns the DAO's list of main barcodes as is; the flag arguments are strings and
            // are not checked here.
            return dal.SelectItemList(str, mnemonicCode_Flag, RetailMnemonicWeighingGoods_Flag, IsShowGrade, managescope, bigItem_To_SmallItem);
        }
        /// <summary>
        /// 查询商品多条码
        /// </summary>
        /// <param name="barcodes">商品条码列表</param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        public List<ItemBarcodeUnit> SelectItemBarcodeUnit(string[] barcodes, string branchId)
        {
            ItemDAO dal = new ItemDAO();
            return dal.SelectItemBarcodeUnit(barcodes, branchId);
        }
        /// <summary>
        /// 查询商品多条码
        /// </summary>
        /// <param name="str">商品条码</param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        public ItemBarcodeUnit SelectItemBarcodeUnit(string str, string branchId)
        {
            ItemDAO dal = new ItemDAO();
            return dal.SelectItemBarcodeUnit(str, branchId);
        }





        public List<Item> GetAIItemList(string branchid)
        {
            ItemDAO dal = new ItemDAO();
            return dal.GetAIItemList(branchid);
        }



        public string SelectUnitName(string UnitId)
        {
            ItemDAO dal = new ItemDAO();
            return dal.SelectUnitName(UnitId);
        }

        /// <summary>
        /// 查询民间便民商品
        /// </summary>
        /// <returns></returns>
        public List<EVTATIXItemNewEntry> SelectEVTATIXItem()
        {
            ItemDAO dal = new ItemDAO();
            return dal.SelectEVTATIXItem();
        }

        /// <summary>
        /// 删除民间便民商品
        /// </summary>
        /// <returns></returns>
        public bool DeleteEVTATIXItem(string ItemId)
        {
            ItemDAO dal = new ItemDAO();
            return dal.DeleteEVTATIXItem(ItemId);
        }

        /// <summary>
        /// 查询商品多条码
        /// </summary>
        /// <param name="str">商品条码</param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        public void SelectItemBarcodeUnit_AdjustInfo(ref ItemBarcodeUnit item, string str, string branchId)
        {
            // The caller's item is replaced by the looked-up unit, not merged with it; if the
            // lookup gives null, item ends up null.
            ItemBarcodeUnit itemBarcodeUnit = SelectItemBarcodeUnit(str, branchId);
            GetItemBarcodeUnitInfo(ref item, itemBarcodeUnit, branchId);
        }

        public void GetItemBarcodeUnitInfo(ref ItemBarcodeUnit item, ItemBarcodeUnit itemBarcodeUnit, string branchId)
        {
            // Whatever item held before the call is discarded, and all following steps work on the
            // passed unit.
            item = itemBarcodeUnit;
            if (item != null)
            {
                // A BarCodeName that still has text after Trim is kept as the display name; null,
                // empty or whitespace-only names go to the fallback.
                if (itemBarcodeUnit.BarCodeName != null && itemBarcodeUnit.BarCodeName.Trim() != "")
                {
                    item.BarCodeName = itemBarcodeUnit.BarCodeName;
                }
                else
                {
                    // The fallback uses SelectItem with its defaults, so management-scope
                    // filtering applies; First throws InvalidOperationException if no item with
                    // the unit's Id is found for the branch.
                    Item mainItem = new ItemBLL().SelectItem(branchId, itemBarcodeUnit.Id).First();
                    // Example: main item "Cola" with unit "Box" gives the display name
                    // "Cola(Box)".
                    item.BarCodeName = string.Format("{0}({1})", mainItem.ItemName, itemBarcodeUnit.UnitName);
                }
            }
        }

        /// <summary>
        /// 把副条码的信息塞入到商品主表
        /// </summary>
        /// <param name="item">商品对象</param>
        /// <param name="barcode">副条码</param>
        /// <param name="posBranchId">门店ID</param>
        public void ItemPackage(ref Item item, string barcode, string posBranchId)
        {
            // Convenience overload: if the barcode finds no unit, the lookup returns null and the
            // item is left unchanged.
            ItemBarcodeUnit itemBarcodeUnit = SelectItemBarcodeUnit(barcode, posBranchId);
            ItemPackage(ref item, itemBarcodeUnit);
        }

        /// <summary>
        /// 把副条码的信息塞入到商品主表
        /// </summary>
        /// <param name="item">商品对象</param>
        /// <param name="itemBarcodeUnit">副条码对象</param>
        public void ItemPackage(ref Item item, ItemBarcodeUnit itemBarcodeUnit)
        {
            // A null unit means the barcode is not a secondary barcode, so the item keeps its
            // main-barcode data.
            if (itemBarcodeUnit != null)
            {
                item.BarCode = itemBarcodeUnit.BarCode;
                item.UnitId = itemBarcodeUnit.UnitId;
                item.UnitName = itemBarcodeUnit.UnitName;
                item.RetailPrice = itemBarcodeUnit.RetailPrice;
                item.ViplPrice = itemBarcodeUnit.VipPrice;
                item.MinRetailPrice = itemBarcodeUnit.MinRetailPrice;
                // ItemSize holds the text form of the factor, e.g. a factor of 12 becomes "12",
                // while UnitFactor keeps the number.
                item.ItemSize = itemBarcodeUnit.UnitFactor.ToString();
                item.UnitFactor = itemBarcodeUnit.UnitFactor;
                item.BranchPrice = itemBarcodeUnit.BranchPrice;//给branchprice赋值
                // Runs after RetailPrice is overwritten, so the selling price is the unit's retail
                // price; quantity is reset to one package.
                item.ItemSellprice = item.RetailPrice;
                item.ItemQty = 1;
                // The flag lets later code tell that this item was filled from a secondary
                // barcode.
                item.IsItemBarcodeUnit = true;//副条码为true
                if (itemBarcodeUnit.BarCodeName != null && itemBarcodeUnit.BarCodeName.Trim() != "")
                {
                    item.ItemName = itemBarcodeUnit.BarCodeName;
                }
                else
                {
                    // UnitName was already replaced above, so the suffix is the unit's name:
                    // "Rice" with unit "Bag" becomes "Rice(Bag)". Each call appends again, so
                    // packaging the same item twice gives "Rice(Bag)(Bag)".
                    item.ItemName = string.Format("{0}({1})", item.ItemName, item.UnitName);
                }
            }
        }

        public List<Item> GetItemList(string strWhere, string ItemBrandId, string ItemClsId, string beginPrice, string endPrice, string branchId, int MaxItemSize = 100, int CurrentItemPage = 0, bool isSelectBulkItemFlag = false, bool isSelectChild = true)
        {
            ItemDAO dal = new ItemDAO();
            // Paging is left to the DAO; with the defaults it asks for page 0 with at most 100
            // items.
            return dal.SearchItemInfo(strWhere, ItemBrandId, ItemClsId, beginPrice, endPrice, branchId, MaxItemSize, CurrentItemPage, isSelectBulkItemFlag, isSelectChild);
        }

        public List<Item> GetItemInfoByIds(string Ids, string branchId)
        {
            ItemDAO dal = new ItemDAO();
            return dal.GetItemInfoByIds(Ids, branchId);
        }

        public IEnumerable<Item> ListByCls(string ClsID)
        {
            ItemDAO dal = new ItemDAO();
            return dal.ListByCls(ClsID);
        }

        public IEnumerable<Item> ListByBrand(string BrandID)
        {
            ItemDAO dal = new ItemDAO();
            return dal.ListByBrand(BrandID);
        }



        public List<Item> SearchItemInfoByMnemonicCode(string Code, string mnemonicCode_Flag, string RetailMnemonicWeighingGoods_Flag, bool IsShowGrade, bool IsSelectBarcodeUnit = false)
        {
            return new ItemDAO().SearchItemInfoByMnemonicCode(Code, mnemonicCode_Flag, RetailMnemonicWeighingGoods_Flag, IsShowGrade, IsSelectBarcodeUnit);
        }

        public DataTable GetItemPrice(string ItemId, string BranchId, bool justByid)
        {
            return new ItemDAO().GetItemPrice(ItemId, BranchId, justByid);
        }

        public bool UpdateItemBranchPrice(DataTable dt_PriceAdjust, string BranchId)
        {
            // The price table is passed as given, and the DAO's result tells whether the branch
            // prices were written.
            return new ItemDAO().UpdateItemBranchPrice(dt_PriceAdjust, BranchId);
        }

        public List<Item> ClearOutList()
        {
            ItemDAO dal = new ItemDAO();
            return dal.ClearOutList();
        }

        public double GetVIPPrice(string BranchId, Vip mainVip, Item itemObj)
        {
            // The fourth DAO argument is always passed as 0 here; callers cannot set it through
            // this method.
            return new ItemDAO().GetVIPPrice(BranchId, mainVip, itemObj, 0);
        }

        public string GetItemCls(string Id)
        {
            return new ItemDAO().GetItemCls(Id);
        }

        public List<Item> GetItemListWithPosKitchenPrint(string ScopeId)
        {
            return new ItemDAO().GetItemListWithPosKitchenPrint(ScopeId);
        }

        public string GetBarcodePrintData(string itemIdList, string branchId, string sheetId, string number, Dictionary<string, double> dict, DataTable dtComponent, Dictionary<string, string> PracticeMethod)
        {
            // The print counts, component table and practice-method map reach the DAO unchanged;
            // the print string is built there.
            return new ItemDAO().GetBarcodePrintData(itemIdList, branchId, sheetId, number, dict, dtComponent, PracticeMethod);
        }

        /// <summary>
        /// 批发标签打印机条码
        /// </summary>
        /// <param name="itemIdList">商品ID列表</param>
        /// <param name="branchId">门店ID</param>
        /// <returns>条码数据</returns>
        public DataTable GetSheetBarcodePrintData(string itemIdList, string branchId)
        {
            return new ItemDAO().GetSheetBarcodePrintData(itemIdList, branchId);
        }

        /// <summary>
        /// 批发标签打印机条码
        /// </summary>
        /// <param name="barcodeTable">单据行包含的条码datatable</param>
        /// <param name="dict">打印标签条数</param>
        /// <returns>print str</returns>
        public string GetSheetBarcodePrintStr(DataTable barcodeTable, Dictionary<string, double> dict)
        {
            // The count dictionary is passed as given and the DAO builds the print string from the
            // table's barcodes.
            return new ItemDAO().GetSheetBarcodePrintStr(barcodeTable, dict);
        }

        /// <summary>
        /// 检查散装父商品
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="item"></param>
        /// <param name="message"></param>
        /// <param name="type">1.pos销售 2.前台库存盘点也要验证</param>
        /// <returns></returns>
        public bool CheckBulkItem(string branchId, Item item, out string message, int type, string sheetType = "")
        {
            // The branch is loaded first for every type, because its Property decides which bulk
            // rules apply. A true result means refuse, with message set; false means allow, with
            // an empty message.
            BranchBLL bll = new BranchBLL();
            Branch branch = bll.Load(branchId);
            // POS sale: in branches with Property "7" or "8", bulk items may be sold but not their
            // component items. In any other branch, an item with BulkItemFlag "1" is refused.
            if (type == 1)
            {
                if (branch.Property == "7" || branch.Property == "8")
                {
                    bool isChildItem = new ItemDAO().IsBulkItemEntry(item.Id);
                    if (isChildItem)
                    {
                        message = "该商品为散装商品的成分，此机构不允许销售。";
                        return true;
                    }

                    // The id is wrapped in single quotes, so id 1001 is passed as "'1001'", with
                    // isByBulkItem true; an empty result means no components are bound and the
                    // sale is refused.
                    if (item.BulkItemFlag == "1" && new ItemDAO().GetBulkItemEntryList("'" + item.Id + "'", true).Count == 0)
                    {
                        message = "此散装商品未绑定成分商品，不允许销售。";
                        return true;
                    }
                }
                else
                {
                    if (item.BulkItemFlag == "1")
                    {
                        message = "该商品为散装商品，此机构不允许销售。";
                        return true;
                    }
                }
            }
            else if (type == 2)
            {
                // For sheets (type 2), a bulk item is refused whatever the sheet type or branch
                // is.
                if (item.BulkItemFlag == "1")
                {
                    message = "该商品为散装商品，不支持此单据。";
                    return true;
                }

                string[] stockCheckTypes = { "CQ", "PQ", "PD", "BP" };
                // The sheet-type test comes first, so the component lookup in the DAO runs only
                // for CQ, PQ, PD and BP sheets; components are refused only in "7" or "8"
                // branches.
                if (stockCheckTypes.Contains(sheetType) && new ItemDAO().IsBulkItemEntry(item.Id) && (branch.Property == "7" || branch.Property == "8"))
                {
                    message = "该商品为散装商品的成分，不支持此单据。";
                    return true;
                }
            }
            // Reached when no rule refuses the item, and also for any type other than 1 or 2.
            message = "";
            return false;
        }

        /// <summary>
        /// 获取“散装商品”成分商品的ID
        /// </summary>
        public List<string> GetBulkItemEntry()
        {
            return new ItemDAO().GetBulkItemEntry();
        }

        /// <summary>
        /// 获取散装商品的各种信息
        /// </summary>
        /// <returns></returns>
        public List<BulkItemEntry> GetBulkItemEntryList(string ids, bool isByBulkItem = false)
        {
            return new ItemDAO().GetBulkItemEntryList(ids, isByBulkItem);
        }

        /// <summary>
        /// 检查鲜切分割商品
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="item"></param>
        /// <param name="message"></param>
        /// <param name="type">1.pos销售 2.前台库存要验证</param>
        /// <returns></returns>
        public bool CheckFreshCutItem(string branchId, Item item, out string message, int type, string sheetType = "")
        {
            // POS sale never refuses fresh-cut items here; only the sheet check applies.
            if (type == 1)
            {
                message = "";
                return false;
            }
            else if (type == 2)
            {
                // Contains compares whole strings, so the default empty sheetType never matches
                // and the item is allowed.
                string[] stockCheckTypes = { "CQ", "PQ", "PD", "BP", "CG", "CT", "CQ", "OO" };
                // All child item ids are loaded on every call, before the sheet type is checked,
                // and the list is then searched for item.Id.
                List<string> childItemIds = GetFreshCutItem();
                if (stockCheckTypes.Contains(sheetType) && childItemIds.Contains(item.Id))
                {
                    message = "该商品为生鲜分割子商品，不支持此单据。";
                    return true;
                }
            }
            message = "";
            return false;
        }

        /// <summary>
        /// 获取生鲜分割商品子商品的ID
        /// </summary>
        public List<string> GetFreshCutItem()
        {
            // Returns the DAO's full list of fresh-cut child item ids, with no branch filter.
            return new ItemDAO().GetFreshCutItem();
        }

        /// <summary>
        /// 通过辅条码查找主条码。
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public string GetBarcodeByItemBarcode(string barcode)
        {
            return new ItemDAO().GetBarcodeByItemBarcode(barcode);
        }

        /// <summary>
        /// 查找商品售额和当前所属的商品等级的售价 覆盖
        /// </summary>
        public bool SetItemPriceInfo(ref Item item, string branchId)
        {
            var dt = new ItemDAO().GetItemPriceInfo(item, branchId);
            if (dt != null && dt.Rows.Count > 0)
            {
                item.RetailPrice = Convert.ToDouble(dt.Rows[0]["RetailPrice"].ToString());
                item.ViplPrice = Convert.ToDouble(dt.Rows[0]["VipPrice"].ToString());
                item.ViplPrice2 = Convert.ToDouble(dt.Rows[0]["VipPrice2"].ToString());
                item.ViplPrice3 = Convert.ToDouble(dt.Rows[0]["VipPrice3"].ToString());
                item.ViplPrice4 = Convert.ToDouble(dt.Rows[0]["VipPrice4"].ToString());
                item.ViplPrice5 = Convert.ToDouble(dt.Rows[0]["VipPrice5"].ToString());
                return true;
            }
            else
            {
                // On a null or empty table the item's prices are left untouched, and false tells
                // the caller nothing was refreshed.
                return false;
            }
        }

        /// <summary>
        /// 获取"组合商品"对应的子商品的信息
        /// </summary>
        /// <returns></returns>
        public List<ItemCombineEntry> GetCombineItemEntryList(string ids)
        {
            // ids is passed as a single string, as the DAO expects it.
            return new ItemDAO().GetCombineItemEntryList(ids);
        }

        /// <summary>
        /// 通过商品id得到商品名称
        /// </summary>
        /// <param name="id">商品id</param>
        /// <returns>商品名称</returns>
        public string GetItemNameByItemId(string id)
        {
            return new ItemDAO().GetItemNameByItemId(id);
        }

        /// <summary>
        /// 通过商品id得到积分标志
        /// </summary>
        /// <param name="id">商品id</param>
        /// <returns>积分标志</returns>
        public string GetIntegralFlagByItemId(string id)
        {
            return new ItemDAO().GetIntegralFlagByItemId(id);
        }

        /// <summary>
        /// 通过商品id得到积分
        /// </summary>
        /// <param name="id">商品id</param>
        /// <returns>积分</returns>
        public double GetIntegralScoreByItemId(string id)
        {
            return new ItemDAO().GetIntegralScoreByItemId(id);
        }

        /// <summary>
        /// 获取包装集合
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <returns>返回商品的包装集合</returns>
        public List<ItemTare> GetItemTare(string itemId)
        {

            // Each call queries the DAO again; the returned list is not cached.
            return new ItemDAO().GetItemTare(itemId);
        }


        public DataTable GetItemClsByIds(string itemIds)
        {
            return new ItemDAO().GetItemClsByIds(itemIds);
        }

        /// <summary>
        /// 获取总部管理范围商品
        /// </summary>
        /// <param name="ItemId">组合商品ID</param>
        /// <returns></returns>
        public DataTable GetComboItem(string ItemId)
        {
            return new ItemDAO().GetComboItem(ItemId);
        }


        public string CheckComboItem(string ItemId)
        {
            // The DAO's string result is returned unchanged and is not interpreted here.
            return new ItemDAO().CheckComboItem(ItemId);
        }

        /// <summary>
        /// 获取总部商品组合子表
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public DataTable GetComboItemEntry(string ItemId)
        {
            return new ItemDAO().GetComboItemEntry(ItemId);
        }

        /// <summary>
        /// 商品参照
        /// </summary>
        /// <param name="id">单位ID</param>
        /// <param name="name">单位名称</param>
        /// <returns>获取单位（id 名称）</returns>
        public DataTable GetItemUnit(string id, string name)
        {
            // Both filters are passed as given; the DAO returns the id and name table.
            return new ItemDAO().GetItemUnit(id, name);

        }
        /// <summary>
        /// 获取取货方式列表
        /// </summary>
        /// <param name="value">取货方式</param>
        /// <returns>获取取货方式（id 名称）</returns>
        public DataTable GetPickUpTypeList(string value)
        {
            return new ItemDAO().GetPickUpTypeList(value);

        }
        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <param name="dictType">基础数据类型</param>
        /// <returns>获取基础数据（id 名称）</returns>
        public DataTable GetDictTableList(string dictType)
        {
            // dictType is passed straight to the DAO, which picks the basic-data rows to return.
            return new ItemDAO().GetDictTableList(dictType);

        }


    }
}
