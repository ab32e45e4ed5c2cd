/*
 * Turns uploaded scale-barcode entries into item shelving rows. GetUploadedEntryList pads each
 * entry with AddLength and checks whether its first two characters match the "Fresh_BarCode_Mark"
 * setting. If they match and the code before the first comma is 13 or 18 characters long,
 * GetItemInfo rewrites it into barcode, weight and, for 18 characters, price. The results are
 * cached in uploadedEntryList, which is filled only while it is empty. Other helpers are lazily
 * created lists, a dictionary and the item loader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;


namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 商品上架
    /// </summary>
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {
        #region Properties

        public string PageTitle { get; set; }

        public List<EditCols> EditColList { get; set; }

        /// <summary>
        /// Reads a fixed layout: a 2-character mark, a 5-character item code, a 5-character weight
        /// and, for 18-character codes, a 5-character price. For example, with mark "22", the code
        /// "2212345012349" yields barcode "12345" and weight "01.234".
        /// </summary>
        public Dictionary<string, string> GetItemInfo(string strItemNo)
        {


            // The item code starts right after the two mark characters, so each later field's
            // offset is the sum of the lengths before it.
            int iBarcodetotalLen = 2;

            int iItemNoLen = 5;
            int iItemWeightLen = 5;
            int iItemPriceLen = 5;


            // These "0" defaults and the empty barcode are what is returned when the mark does not
            // match or no price is parsed.
            string strItemWeight = "0";
            string strItemPrice = "0";
            string strItemBarcode = string.Empty;
            string strMarkNo = string.Empty;
            // Used as the mark only when the "Fresh_BarCode_Mark" setting is missing or empty.
            string strBAR_CODE_Mark = "22";

            //声明字典
            Dictionary<string, string> Dictmsg = new Dictionary<string, string>();

            SysSetting sysSetting = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
            if (sysSetting != null && !string.IsNullOrEmpty(sysSetting.Value))
            {
                strBAR_CODE_Mark = sysSetting.Value.Trim();
            }
            // Input shorter than two characters makes Substring throw here.
            strMarkNo = strItemNo.Substring(0, iBarcodetotalLen);

            if (!string.IsNullOrEmpty(strMarkNo))
            {
                if (strMarkNo == strBAR_CODE_Mark)
                {
                    strItemBarcode = strItemNo.Substring(iBarcodetotalLen, iItemNoLen);
                    strItemWeight = strItemNo.Substring(iBarcodetotalLen + iItemNoLen, iItemWeightLen);
                    // The weight always gets three decimals, so "01234" becomes "01.234".
                    strItemWeight = strItemWeight.Substring(0, 2) + "." + strItemWeight.Substring(2, 3);

                    // Only 18-character codes carry a price, and it is parsed only when
                    // "Fresh_Money_Decimal" is set.
                    if (strItemNo.Length == 18)
                    {
                        //获取系统设置中金额小数位数
                        SysSetting sysSettingMoney = SysSettingBiz.Proxy.Load("Fresh_Money_Decimal");
                        if (sysSettingMoney != null && !string.IsNullOrWhiteSpace(sysSettingMoney.Value))
                        {
                            int Money_Decimal = ZalvoRa.Core.BaseUtil.VarToInt(sysSettingMoney.Value);

                            strItemPrice = strItemNo.Substring(iBarcodetotalLen + iItemNoLen + iItemWeightLen, iItemPriceLen);
                            // The decimal point is inserted Money_Decimal digits from the right.
                            // For example, "221234501234005678" gives price field "00567", which
                            // becomes "005.67" with 2 decimals.
                            strItemPrice = strItemPrice.Substring(0, strItemPrice.Length - Money_Decimal) + "." + strItemPrice.Substring(strItemPrice.Length - Money_Decimal, Money_Decimal);

                        }
                    }
                }

            }
            Dictmsg.Add("ItemBarcode", strItemBarcode);
            Dictmsg.Add("ItemWeight", strItemWeight);
            Dictmsg.Add("ItemPrice", strItemPrice);

            Item item = ItemBiz.Proxy.LoadByBarcode(Dictmsg["ItemBarcode"].Trim());
            // When no item is found, ValuationFlag is "0", or the item has a ParentId, the whole
            // input is returned as the barcode, with weight and price reset to "0".
            if (item == null || item.ValuationFlag == "0" || item.ParentId != null)
            {
                Dictmsg["ItemBarcode"] = strItemNo;
                Dictmsg["ItemWeight"] = "0";
                Dictmsg["ItemPrice"] = "0";

            }

            return Dictmsg;

        }

        #region EntryStatusDict

        /// <summary>
        /// Created on first access, so callers never see null.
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

        #endregion

        /// <summary>
        /// Only the first call that finds the cached list empty processes uploadedEntrys. Later
        /// calls ignore the argument and return the same list.
        /// </summary>
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys )
        {
            if (uploadedEntryList.Count == 0)
            {
                if (uploadedEntrys == null)
                {
                    // Throws only when nothing is cached yet and there is no input.
                    throw new InvalidOperationException("没有读取到上传文档信息");
                }
                foreach (string entry in uploadedEntrys)
                {
                    string tmpEntry = AddLength(entry);
                    SysSetting sysSetting = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
                    // Entries are kept as padded when the setting is missing or the entry is
                    // shorter than two characters.
                    if (sysSetting != null && tmpEntry.Length > 1)
                    {
                        string strMarkNo = tmpEntry.Substring(0, 2);
                        if (sysSetting.Value.Trim() == strMarkNo)
                        {
                            // Only the text before the first comma is checked and parsed, and any
                            // later fields are dropped in the rewritten entry.
                            if (tmpEntry.Split(',')[0].Length == 13 || tmpEntry.Split(',')[0].Length == 18)
                            {
                                System.Collections.Generic.Dictionary<string, string> DictItemInfo = GetItemInfo(tmpEntry.Split(',')[0]);

                                if (tmpEntry.Split(',')[0].Length == 13)
                                {
                                    // "f4" formatting gives four decimals, so weight "01.234"
                                    // becomes "1.2340".
                                    string strEntry = DictItemInfo["ItemBarcode"] + "," + ZalvoRa.Core.BaseUtil.VarToFloat(DictItemInfo["ItemWeight"]).ToString("f4");

                                    uploadedEntryList.Add(strEntry);
                                    continue;
                                }
                                else if (tmpEntry.Split(',')[0].Length == 18)
                                {
                                    string strEntry = DictItemInfo["ItemBarcode"] + "," + ZalvoRa.Core.BaseUtil.VarToFloat(DictItemInfo["ItemWeight"]).ToString("f4") + "," + ZalvoRa.Core.BaseUtil.VarToFloat(DictItemInfo["ItemPrice"]).ToString("f4");
                                    uploadedEntryList.Add(strEntry);
                                    continue;
                                }


                            }
                            // An entry with a matching mark but another code length is kept as
                            // padded.
                            uploadedEntryList.Add(tmpEntry);
                        }
                        else
                        {
                            uploadedEntryList.Add(tmpEntry);
                        }

                    }
                    else
                    {
                        uploadedEntryList.Add(tmpEntry);
                    }
                }
            }
            return uploadedEntryList;
        }

        /// <summary>
        /// 需要刷新
        /// </summary>
        public bool NeedRefreshEntryPkList
        {
            get
            {
                return needRefreshEntryPkList;
            }
            private set
            {
                needRefreshEntryPkList = value;
            }
        }

        /// <summary>
        /// Caches ItemBiz.Proxy on first use.
        /// </summary>
        private ItemBiz ItemLoader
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
        /// Instance-level cache that GetUploadedEntryList fills and returns.
        /// </summary>
        private List<string> uploadedEntryList = new List<string>();
        /// <summary>
        /// Lazily created on first access, like MultipleRowsKeyList below.
        /// </summary>
        private List<string> NotExistingKeyList
        {
            get
            {
                if (_notExistingKeyList == null)
                {
                    _notExistingKeyList = new List<string>();
                }
                return _notExistingKeyList;
            }
        }

        private List<string> MultipleRowsKeyList
        {
            get
            {
                if (_multipleRowsKeyList == null)
                {
                    _multipleRowsKeyList = new List<string>();
                }
                return _multipleRowsKeyList;
            }
        }

        private static string ExistEmptyPkEntryViewStateKey = "ExistEmptyPkEntry";

        /// <summary>
        /// Matches any single period, comma, apostrophe, space or double quote.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex REG_ILLEGAL_REPLACEMENT = new System.Text.RegularExpressions.Regex(@"[.\,' ""]");

        private System.Text.StringBuilder StringBuilderForPreview { get; set; }

        /// <summary>
        /// 导入的参数
        /// </summary>
        public string ImportParam { get; set; }
        #endregion
    }
}
