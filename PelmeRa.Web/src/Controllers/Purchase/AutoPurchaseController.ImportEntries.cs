/*
 * Filters and normalizes item entries that are uploaded into a document page, where the page is
 * identified by its title string. IsImportItem decides whether one item may be imported on a given
 * page. It first applies fixed rules on the item's status, flags and parent, then runs optional
 * branch and supplier checks driven by a comma-separated ImportParam. GetUploadedEntryList
 * prepares the raw upload lines: it pads or trims each line with AddLength to match EditColList,
 * and it rewrites fresh-goods scale barcodes through GetItemInfo. EditColList must be set before
 * that call, and the prepared lines are cached in uploadedEntryList for the life of the controller
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 调用自动采购包的导入功能
    /// </summary>
    public partial class AutoPurchaseController : Page.BasePageController
    {
        /// <summary>
        /// Returns whether the item may be imported on the page named by pagetitle. The rejection
        /// rules run in a fixed order and the first match returns false. An item that passes them
        /// all is accepted outright when ImportParam is absent. Otherwise the branch and supplier
        /// checks decide, and isImportable stays false unless one of those checks sets it. BarCode
        /// is not read by this method.
        /// </summary>
        private bool IsImportItem(string ItemId, string BarCode, string pagetitle, string ImportParam)
        {
            bool isImportable = false;
            Item item = ItemBiz.Proxy.Load(ItemId);
            // On fresh-goods price, loss and time-promotion pages, only items whose ValuationFlag
            // is not "0" can pass.
            if ((pagetitle == "生鲜商品调进价单" || pagetitle == "生鲜商品调价单") || ((pagetitle == "生鲜损耗单" || pagetitle == "生鲜时段促销") || pagetitle == "指定商品时段特价" || pagetitle == "指定商品时段折扣"))
            {
                if (item.ValuationFlag == "0")
                {
                    isImportable = false;
                    return isImportable;
                }
            }
            // This stocktake page rejects every item, whatever its data.
            if (pagetitle == "日清商品快速盘点")
            {
                isImportable = false;
                return isImportable;
            }
            // An item with ItemStatus "1" is blocked on purchasing, receiving and price-adjustment
            // pages, but other pages still accept it.
            if ((item.ItemStatus == "1") && ((((((((pagetitle == "采购计划单") || (pagetitle == "智能采购")) || ((pagetitle == "物流模式定义") || (pagetitle == "采购订单"))) || (pagetitle == "采购预退单")) || (pagetitle == "采购退货单")) || (pagetitle == "调进货价单")) || (pagetitle == "促销计划进价单")) || (((pagetitle == "直配订单") || (pagetitle == "验收入库单")) || ((pagetitle == "自采调价单") || (pagetitle == "赠送入库单")))))
            {
                isImportable = false;
                return isImportable;
            }
            // An item with ItemStatus "2" is accepted only on the two stocktake entry pages and is
            // rejected on every other page.
            if (((item.ItemStatus == "2") && (pagetitle != "盘点录入单")) && (pagetitle != "快速盘点单"))
            {
                isImportable = false;
                return isImportable;
            }
            // Items with ServesItemFlag set are rejected on every page.
            if (item.ServesItemFlag)
            {
                isImportable = false;
                return isImportable;
            }
            // SellWay is upper-cased first, so both "b" and "B" match here. Such an item is
            // rejected only when StockFlag is also false and the page is one of those listed.
            if (((item.SellWay.ToUpper() == "B") && !item.StockFlag) && ((pagetitle == "采购订单") || (pagetitle == "智能采购") || (pagetitle == "直配订单") || (pagetitle == "配退申请单") || (pagetitle == "验收入库单") || (pagetitle == "成本调整单") || (pagetitle == "赠送入库单") || (pagetitle == "采购预退单") || (pagetitle == "采购退货单") || (pagetitle == "采购计划单") || (pagetitle == "移仓单") || (pagetitle == "库存调整单") || (pagetitle == "调拨申请单") || (pagetitle == "快速盘点单") || (pagetitle == "盘点录入单") || (pagetitle == "配送单") || (pagetitle == "促销单") || (pagetitle == "预盘单") || (pagetitle == "要货申请单")))
            {
                isImportable = false;
                return isImportable;
            }
            // Any item with a non-empty ParentId is rejected on the listed stock and purchasing
            // pages.
            if (!string.IsNullOrEmpty(item.ParentId) && ((pagetitle == "采购订单") || (pagetitle == "采购计划单") || (pagetitle == "验收入库单") || (pagetitle == "直配订单") || (pagetitle == "赠送入库单") || (pagetitle == "采购预退单") || (pagetitle == "采购退货单") || (pagetitle == "调进货价单") || (pagetitle == "成本调整单") || (pagetitle == "盘点录入单") || (pagetitle == "询价单") || (pagetitle == "快速盘点单") || (pagetitle == "生鲜商品调进价单") || (pagetitle == "生鲜损耗单") || (pagetitle == "预盘单") || (pagetitle == "库存调整单") || (pagetitle == "智能采购") || (pagetitle == "配送单") || (pagetitle == "要货申请单") || (pagetitle == "配退申请单") || (pagetitle == "调拨申请单") || (pagetitle == "调拨出库单")))
            {
                isImportable = false;
                return isImportable;
            }
            // On a cost adjustment page, an item whose purchase price converts to zero or less is
            // rejected.
            if (pagetitle == "成本调整单" && ZalvoRa.Core.BaseUtil.VarToFloat(item.PurchasePrice) <= 0)
            {
                isImportable = false;
                return isImportable;
            }
            // An ImportParam that is null, empty or the literal "undefined" means no context was
            // supplied, so the item is accepted without branch or supplier checks.
            if (ImportParam == null || ImportParam == "" || ImportParam == "undefined")
            {
                isImportable = true;
                return isImportable;
            }
            else
            {
                // ImportParam is read positionally, with field 1 as the branch id and field 2 as
                // the supplier id. A value with fewer than three fields throws
                // IndexOutOfRangeException.
                string[] stringparam = ImportParam.Split(new char[] { ',' });
                // A supplier field that contains ';' is treated as no supplier, and so is the
                // literal string "null".
                string supplierId = stringparam[2].IndexOf(";") > -1 ? "" : stringparam[2];
                if (supplierId == null || supplierId == "null")
                {
                    supplierId = "";
                }
                // The branch field follows the same rule: a value containing ';', or the literal
                // "null", becomes empty.
                string branchId = stringparam[1].IndexOf(";") > -1 ? "" : stringparam[1];
                if (branchId == null || branchId == "null")
                {
                    branchId = "";
                }

                // Only the cost adjustment check below can set this to false. When it is false,
                // all later checks are skipped and the method returns false.
                bool supplierflag = true;
                // On these four pages, a branch whose Property is "6", "7" or "8" limits imports
                // to the item ids returned for the supplier and branch. For any other Property,
                // dtself keeps its zero rows and no limit applies; an empty result also applies no
                // limit.
                if (pagetitle == "采购订单" || pagetitle == "验收入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单")
                {
                    Branch branch = BranchBiz.Proxy.Load(branchId);

                    DataTable dtself = new DataTable();
                    if (branch.Property == "6" || branch.Property == "7" || branch.Property == "8")
                    {
                        dtself = PurchaseOrderBiz.Proxy.GetAutoPurchaseSelf(supplierId, branchId);
                    }
                    if (dtself != null && dtself.Rows.Count > 0)
                    {
                        // Ids are trimmed on both sides before comparing. For example, a row id
                        // "A01 " matches the item id "A01".
                        if (!dtself.AsEnumerable().Select(d => d.Field<string>("Id").Trim()).ToArray().Contains(ZalvoRa.Core.BaseUtil.VarToStr(item.Id.Trim())))
                        {
                            isImportable = false;
                            return isImportable;
                        }
                    }
                }

                // 成本调整单需要验证供应商ID
                if (pagetitle == "成本调整单")
                {
                    // Cost adjustment needs an existing cost entry for the item at the branch.
                    // Otherwise supplierflag is false, every check below is skipped, and isImportable
                    // stays false, so the item is rejected.
                    DataTable itemresult = CostPriceAdjustBiz.Proxy.getItemEntry(item.Id, branchId);
                    if (itemresult != null && itemresult.Rows.Count > 0)
                    {
                        supplierflag = true;
                    }
                    else
                    {
                        supplierflag = false;
                    }
                }
                if (supplierflag)
                {
                    // When the system value Purchase_Manage_ItemSup is "1", the item must be
                    // linked to the supplier before branch scope is checked. The default is "0",
                    // which skips that link check.
                    if (MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1")
                    {
                        // A supplier mismatch rejects the item only when a supplier id was given.
                        // With no supplier, control falls through to the branch scope check.
                        if (!ItemSupBiz.Proxy.IsExistItemSupplier(item.Id, supplierId) && supplierId != "")
                        {
                            //供应商不匹配
                            isImportable = false;
                        }
                        else //供应商跟门店才匹配
                        {
                            if (!string.IsNullOrEmpty(branchId))
                            {
                                // A branch with Property "9" is replaced by its parent, so the
                                // parent's manage scope is the one applied.
                                if (BranchBiz.Proxy.Load(branchId).Property == "9")
                                {
                                    branchId = BranchBiz.Proxy.Load(branchId).ParentId;
                                }

                                // An empty ManageScope on the branch means the branch has no scope
                                // limit, so the item is accepted.
                                string ManageScoped = BranchBiz.Proxy.Load(branchId).ManageScope;
                                if (string.IsNullOrEmpty(ManageScoped))
                                {
                                    isImportable = true;
                                }
                                else
                                {
                                    // The item is accepted only if one of its scope rows has the
                                    // same item id and a scope id equal to the branch's
                                    // ManageScope. Both values are trimmed before comparing.
                                    DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                        // isImportable starts false here, so the item passes only if a
                                        // scope row matches both the item and the branch scope.
                                        // With no rows, it is rejected.
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            if (dr["itemid"].ToString().Trim() == item.Id && dr["id"].ToString().Trim() == ManageScoped)
                                            {
                                                isImportable = true;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        isImportable = false;
                                    }
                                }

                            }
                            else
                            {
                                // No branch was supplied, so the item is accepted without any
                                // scope check.
                                isImportable = true;
                            }//没有门店ID，则默认不判断门店匹配
                        }

                    }
                    else //验证门店是否匹配
                    {
                        if (!string.IsNullOrEmpty(branchId))
                        {
                            if (BranchBiz.Proxy.Load(branchId).Property == "9")
                            {
                                branchId = BranchBiz.Proxy.Load(branchId).ParentId;
                            }

                            string ManageScoped = BranchBiz.Proxy.Load(branchId).ManageScope;
                            if (string.IsNullOrEmpty(ManageScoped))
                            {
                                isImportable = true;
                            }
                            else
                            {
                                DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        if (dr["itemid"].ToString().Trim() == item.Id && dr["id"].ToString().Trim() == ManageScoped)
                                        {
                                            isImportable = true;
                                        }

                                    }
                                }
                                else
                                {
                                    isImportable = false;
                                }
                            }

                        }
                        else
                        {
                            isImportable = true;
                        }//没有门店ID，则默认不判断门店匹配
                    }
                }
            }


            // The result is reached only through the ImportParam path. It stays false if
            // supplierflag was false, or if no scope row matched.
            return isImportable;
        }
        #region 属性
        /// <summary>
        /// Created on first access and reused for the controller instance, so callers never receive
        /// null.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                if (_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }
                return _entryStatusDict;
            }
        }

        /// <summary>
        /// Caches ItemBiz.Proxy on first access so later reads reuse the same instance.
        /// </summary>
        private PelmeRa.Bll.ItemBiz ItemLoader
        {
            get
            {
                if (_itemLoader == null)
                {
                    _itemLoader = ItemBiz.Proxy;
                }
                return _itemLoader;
            }
        }

        /// <summary>
        /// 页面标题
        /// </summary>
        public string PageTitle { get; set; }
        /// <summary>
        /// 初始列定义
        /// </summary>
        public List<EditCols> EditColList { get; set; }
        /// <summary>
        /// 导入参数
        /// </summary>
        public string ImportParam { get; set; }

        /// <summary>
        /// 客户端上传的编码之不存在
        /// </summary>
        private List<string> NotExistingKeyList
        {
            // Lazily created, and collects the uploaded codes that matched no data.
            get
            {
                if (_notExistingKeyList == null)
                {
                    _notExistingKeyList = new List<string>();
                }
                return _notExistingKeyList;
            }
        }

        /// <summary>
        /// 客户端上传的编码有多条数据
        /// </summary>
        private List<string> MultipleRowsKeyList
        {
            // Lazily created, and collects the uploaded codes that matched more than one row.
            get
            {
                if (_multipleRowsKeyList == null)
                {
                    _multipleRowsKeyList = new List<string>();
                }
                return _multipleRowsKeyList;
            }
        }

        /// <summary>
        /// 补足传进来的条目信息
        /// </summary>
        /// <param name="entry">传入的条目信息</param>
        /// <returns>修改后的条目信息</returns>
        private string AddLength(string entry)
        {
            string retval = "";
            //* 条目中可能存在数据以‘,’结尾，以及‘,,’的情况
            //* 这样实际列数小于条目中的列数,需要进行补足
            int cols = EditColList.Count;
            // The target is a comma count equal to EditColList.Count, which gives one more field
            // than there are columns. Commas are counted literally, so quoted text is not treated
            // specially.
            int entrycols = System.Text.RegularExpressions.Regex.Matches(entry, ",").Count;

            // Too few commas are padded at the end. For example, with 3 columns, "a," has 1 comma
            // and gains 2, giving "a,,,".
            if (cols > entrycols)
            {
                retval = entry;
                for (int i = 0; i < cols - entrycols; i++)
                {
                    retval += ",";
                }
            }
            else if (cols == entrycols)
            {
                retval = entry;
            }
            else
            {
                List<string> newentrycols = entry.Split(',').ToList();
                // Extra fields are removed from the end, from index entrycols down to cols + 1.
                // For example, with 3 columns, "a,b,c,d,e" has 4 commas; index 4 is removed,
                // giving "a,b,c,d".
                for (int i = entrycols; i > cols; i--)
                {
                    newentrycols.RemoveAt(i);
                }
                retval = string.Join(",", newentrycols.ToArray());
            }
            return retval;
        }

        private StringBuilder StringBuilderForPreview { get; set; }
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            // The list is built only on the first call. Later calls return the cached list and
            // ignore their argument, even if it holds different lines.
            if (uploadedEntryList.Count == 0)
            {
                foreach (string s in uploadedEntrys)
                {
                    string orgEntry = AddLength(s);
                    // The fresh barcode mark setting is loaded again for each line. When it is
                    // missing, or the line has fewer than two characters, the padded line is kept
                    // as it is.
                    SysSetting sysSetting = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
                    if (sysSetting != null && orgEntry.Length > 1)
                    {
                        string barCodeMark = orgEntry.Substring(0, 2);
                        if (sysSetting.Value.Trim() == barCodeMark)//特殊商品编码--生鲜商品
                        {
                            // Only a first field of 13 or 18 characters is decoded as a scale
                            // barcode. A line with the mark but any other length is kept
                            // unchanged.
                            if (orgEntry.Split(',')[0].Length == 13 || orgEntry.Split(',')[0].Length == 18)
                            {
                                Dictionary<string, string> itemNoDictionary = GetItemInfo(orgEntry.Split(',')[0]);
                                if (orgEntry.Split(',')[0].Length == 13 )//订秤
                                {
                                    
                                    // The rebuilt line keeps only the barcode and the weight,
                                    // formatted to 4 decimals; the other padded fields of the line
                                    // are dropped. For example, a decoded weight "01.250" becomes
                                    // "1.2500".
                                    string strUploadEntry = itemNoDictionary["ItemBarcode"] + "," + BaseUtil.VarToFloat(itemNoDictionary["ItemWeight"]).ToString("f4");                        
                                    uploadedEntryList.Add(strUploadEntry);
                                }else if (orgEntry.Split(',')[0].Length == 18)//条码打印
                                {
                                    // The 18-character form also appends the price to 4 decimals,
                                    // giving barcode, weight and price.
                                    string strUploadEntry = itemNoDictionary["ItemBarcode"] + "," + BaseUtil.VarToFloat(itemNoDictionary["ItemWeight"]).ToString("f4") + "," + BaseUtil.VarToFloat(itemNoDictionary["ItemPrice"]).ToString("f4");                                                      
                                    uploadedEntryList.Add(strUploadEntry);   
                                }
                            }
                            else
                            {
                                uploadedEntryList.Add(orgEntry);
                            }
                        }
                        else
                        {
                            uploadedEntryList.Add(orgEntry);
                        }
                    }
                    else
                    {
                        uploadedEntryList.Add(orgEntry);
                    }
                }
            }

            return uploadedEntryList;
        }
        /// <summary>
        /// 商品编码分解
        /// </summary>
        /// <param name="strItemNo">可能是订秤条码或者条形码商品编码</param>
        /// <returns></returns>
        public Dictionary<String, String> GetItemInfo(String strItemNo)
        {
            int iMark = 2;   //标志符
            int iBarcodePrefix = 5; //商品编码前缀
            int iWeightPrefix = 5;  //重量前缀
            int iPricePrefix = 5;   //价格前缀

            string weight = "0";//kg
            string price = "0";//元

            string itembarcode = string.Empty;
            string barCodeMark = string.Empty;

            // Used only when the Fresh_BarCode_Mark setting is missing or empty.
            string strDefaultMark = "22";

            Dictionary<String, String> itemInfo = new Dictionary<string, string>();
            SysSetting sysSetting = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
            if (sysSetting != null && !string.IsNullOrEmpty(sysSetting.Value))
            {
                strDefaultMark = sysSetting.Value.Trim();
            }

            // A code shorter than two characters makes Substring throw
            // ArgumentOutOfRangeException.
            barCodeMark = strItemNo.Substring(0, iMark);

            if (!string.IsNullOrEmpty(barCodeMark) && barCodeMark == strDefaultMark)
            {
                itembarcode = strItemNo.Substring(iMark, iBarcodePrefix);
                weight = strItemNo.Substring(iMark + iBarcodePrefix, iWeightPrefix);
                // The five weight digits become two whole digits and three decimals. For example,
                // "01250" becomes "01.250".
                weight = weight.Substring(0, 2) + "." + weight.Substring(2, 3);
                if (strItemNo.Length == 18) //18位条码包含价格
                {
                    // Without a non-blank Fresh_Money_Decimal setting, the price stays "0" even
                    // for an 18-character code.
                    SysSetting mondecimalsetting = SysSettingBiz.Proxy.Load("Fresh_Money_Decimal");
                    if (mondecimalsetting != null && !string.IsNullOrWhiteSpace(mondecimalsetting.Value))
                    {
                        int mondecimal = BaseUtil.VarToInt(mondecimalsetting.Value);
                        price = strItemNo.Substring(iMark + iBarcodePrefix + iPricePrefix, iPricePrefix);
                        // The setting gives how many trailing digits are decimals. For example,
                        // "00899" with 2 gives "008.99", and with 3 gives "00.899".
                        price = price.Substring(0, price.Length - mondecimal) + "." + price.Substring(price.Length - mondecimal, mondecimal);
                    }
                }
            }
            itemInfo.Add("ItemBarcode", itembarcode);
            itemInfo.Add("ItemWeight", weight);
            itemInfo.Add("ItemPrice", price);
            //找不到该商品、不是计重商品或有父商品时,还原为原始编码
            Item it = ItemBiz.Proxy.LoadByBarcode(itemInfo["ItemBarcode"].Trim());
            // The decoded code is discarded when the item is not found, is not weighed
            // (ValuationFlag "0"), or has a parent. In that case the full original code is
            // returned with zero weight and price, so the caller's rebuilt line becomes the
            // original code followed by "0.0000".
            if (it == null || it.ValuationFlag == "0" || it.ParentId != null)
            {
                itemInfo["ItemBarcode"] = strItemNo;
                itemInfo["ItemWeight"] = "0";
                itemInfo["ItemPrice"] = "0";
            }

            return itemInfo;
        }

        /// <summary>
        /// 是否需要刷新行编码列表信息
        /// </summary>
        public bool NeedRefreshEntryPkList
        {
            get
            {
                return needRefreshEntryPkList;
            }
            // Only this controller can change the flag; other code can only read it.
            private set
            {
                needRefreshEntryPkList = value;
            }
        }

        #endregion

        /// <summary>
        /// Filled once by GetUploadedEntryList and then reused as its cached result.
        /// </summary>
        private List<string> uploadedEntryList = new List<string>();

        /// <summary>
        /// 去除一些干扰匹配编码的字符
        /// </summary>
        static readonly Regex REG_ILLEGAL_REPLACEMENT = new Regex("[.\\,\' \"]");

        private static String ExistEmptyPkEntryViewStateKey = "ExistEmptyPkEntry";
    }
}
