/*
 * Serves an item picker. OnSqlFilter turns the picker's query values and page values into a filter
 * string chosen by sheet type: either a raw SQL fragment or a parameter object encoded with
 * StrUtil.EncodeParams. OnGetData reads ps.SqlFilter and, for many sheet types, decodes it with
 * StrUtil.DecodeParams into one of those same parameter classes before asking ItemBiz for a page
 * of items. For those sheet types the class encoded by OnSqlFilter has to be the class OnGetData
 * decodes. OnValidateUniqueBatchItem short-circuits for one batch-managed child barcode.
 * GetBusinessSetting computes a flag for purchase-style sheets from two system settings and the
 * branch property.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 条码选择控制器类(商品)
    /// </summary>
    public class ItemPickController : PickController<Item>
    {
        /// <summary>
        /// Allowed comparison operators for the retail-price condition. At the check the symbol is
        /// trimmed before lookup, so " &gt;= " passes but "=&gt;" or "like" does not, and the
        /// condition is then dropped.
        /// </summary>
        private static readonly string[] RetailPriceSymbols = { "=", ">", "<", ">=", "<=", "<>", "!=" };

        #region 方法

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null is returned unchanged as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the body of an SQL IN list: all quotes are stripped, the value is split on commas
        /// and each piece is trimmed and re-quoted. For example "B1, B2" becomes 'B1','B2', and ""
        /// becomes ''. The value must not be null; the only caller checks for empty first.
        /// </summary>
        private static string ToSqlInList(string value)
        {
            string[] ids = value.Replace("'", "").Split(',');
            return string.Join(",", ids.Select(id => "'" + id.Trim() + "'").ToArray());
        }

        /// <summary>
        /// Builds the filter string handed on to OnGetData. Sheet types in the long list get an
        /// encoded GetItemByClsParams or SelectItemParams. The gift/scope group gets an encoded
        /// SelectBranchManageScopeItem. Everything else, including an empty sheet type, gets a raw
        /// fragment whose clauses each start with "and", or an empty string when nothing applies.
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Collects tree and search clauses as " and ..." fragments. The encoded branches never
            // return this text; they only reuse the ids gathered alongside it.
            string filter = "";
            string itemClsIdStr = "";
            string itemBrandIdStr = "";
            string sheetType = "";
            string supplierId = "";
            string fieldValue = "";
            string treeType = "";
            string treeValue = "";
            string isHasItem = "0";
            string operDateFrom = "";
            string operDateTo = "";
            string branchId = "";
            string customerId = "";
            string isJustSelectBigUnit = "0";
            string retailPriceSym = "";
            string retailPrice = "";
            string getItemWay = "";
            // param supplies sheet type, branch and customer. When it is null, sheetType stays ""
            // and the method ends in the final raw-filter branch.
            if (param != null)
            {
                sheetType = BaseUtil.VarToStr(param.SheetType);
                branchId = BaseUtil.VarToStr(param.BranchId);
                customerId = BaseUtil.VarToStr(param.CustomerId);
            }
            if (queryParam != null)
            {
                getItemWay = BaseUtil.VarToStr(queryParam.getItemWay);
                // These values are taken as they arrive, not through BaseUtil.VarToStr. Later code
                // therefore compares or tests them for emptiness directly.
                fieldValue = queryParam.FieldValue;
                treeValue = queryParam.TreeValue;
                treeType = queryParam.TreeType;
                isHasItem = queryParam.IsHasItem;
                operDateFrom = queryParam.OperDateFrom;
                operDateTo = queryParam.OperDateTo;
                // Only the exact string "True" maps to "1"; any other value, such as "true" or
                // "False", maps to "0".
                isJustSelectBigUnit = BaseUtil.VarToStr(queryParam.IsJustSelectBigUnit == "True" ? "1" : "0");
                retailPriceSym = BaseUtil.VarToStr(queryParam.EqualTag);
                retailPrice = BaseUtil.VarToStr(queryParam.RetailPrice);
                //根据树节点类型过滤类别、品牌与供应商
                if (!string.IsNullOrEmpty(treeValue))
                {
                    // Tree type "0" means an item class id and "1" a brand id. Any other value,
                    // including "2", is taken as a supplier id. At most one of the three ids is
                    // set, so at most one of the following clauses is added.
                    if (treeType == "0")
                    {
                        itemClsIdStr = treeValue;
                    }
                    else if (treeType == "1")
                    {
                        itemBrandIdStr = treeValue;
                    }
                    else
                    {
                        supplierId = treeValue;
                    }
                    if (!string.IsNullOrEmpty(itemClsIdStr))
                    {
                        // Class ids match by prefix, so treeValue "01" gives " and a.ItemClsId
                        // like '01%'" and also matches "0102". Brand and supplier below use like
                        // without a wildcard, which acts as equality unless the value itself holds
                        // wildcards.
                        filter = filter + " and a.ItemClsId like '" + EscapeSql(itemClsIdStr) + "%'";
                    }
                    if (!string.IsNullOrEmpty(itemBrandIdStr))
                    {
                        filter = filter + " and a.ItemBrandId like '" + EscapeSql(itemBrandIdStr) + "'";
                    }
                    if (!string.IsNullOrEmpty(supplierId))
                    {
                        filter = filter + " and a.SupplierId like '" + EscapeSql(supplierId) + "'";
                    }
                }
            }
            // SI_ItemModel is not in the list below, so this ComboFlag clause stays in the raw
            // filter and reaches the final branch. There the search-text clause may be added
            // before the string is returned.
            if (sheetType == "SI_ItemModel")
            {
                filter = filter + " AND a.ComboFlag = '0' ";
            }
            // For every sheet type in this list, the raw tree clauses built above are left unused.
            // The class, brand and supplier ids travel instead as fields of the encoded parameter
            // object.
            if (sheetType == "PD" || sheetType == "PA" || sheetType == "PQ" || sheetType == "CQ" || sheetType == "CA" || sheetType == "PW" || sheetType == "PT" || sheetType == "OO" || sheetType == "IO" || sheetType == "TR" || sheetType == "PO" || sheetType == "PI" || sheetType == "PF" || sheetType == "PE" || sheetType == "GI" || sheetType == "PY" || sheetType == "RO" || sheetType == "XJ" || sheetType == "SO" || sheetType == "SI" || sheetType == "SR" || sheetType == "RI" || sheetType == "BJ" || sheetType == "PS" || sheetType == "PC" || sheetType == "PB" || sheetType == "PG" || sheetType == "PZ" || sheetType == "DS" || sheetType == "VP" || sheetType == "DI" || sheetType == "DR" || sheetType == "DQ" || sheetType == "DP" || sheetType == "TA" || sheetType == "TB" || sheetType == "ZP" || sheetType == "VD" || sheetType == "LP" || sheetType == "MS" || sheetType == "YP" || sheetType == "PU" || sheetType == "IS" || sheetType == "ST" || sheetType == "PV" || sheetType == "ZC" || sheetType == "BP" || sheetType == "KJ" || sheetType == "YH" || sheetType == "SZ" || sheetType == "BO")
            {
                if (sheetType == "PD")
                {
                    // PD has its own parameter class. Supplier, branch and customer are not copied
                    // here; OnGetData fills the supplier into SheetId later.
                    GetItemByClsParams getItemBycls = new GetItemByClsParams();
                    getItemBycls.SheetType = sheetType;
                    getItemBycls.OperId = Sess.User.ID;
                    getItemBycls.ItemBrandId = itemBrandIdStr;
                    getItemBycls.ItemClsId = itemClsIdStr;
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        // Share.GetValueToSql turns the search text into an SQL fragment according
                        // to getItemWay. That fragment travels in the SQL field of the encoded
                        // object.
                        string sql = Share.GetValueToSql(fieldValue, getItemWay);
                        getItemBycls.SQL = sql;    //取出盘点单的商品IDs放置代码中，用于过滤
                    }
                    return StrUtil.EncodeParams(getItemBycls);
                }
                else
                {
                    SelectItemParams selectItem = new SelectItemParams();
                    selectItem.SupplierId = supplierId;
                    selectItem.SheetType = sheetType;
                    selectItem.OperId = Sess.User.ID;
                    selectItem.OperBranchId = Sess.User.OperBranchId;
                    selectItem.BranchId = branchId;
                    selectItem.ItemBrandId = itemBrandIdStr;
                    selectItem.ItemClsId = itemClsIdStr;
                    // Only these sheet types carry the customer id. For all others CustomerId
                    // keeps the value the SelectItemParams constructor gives it.
                    if (sheetType == "PQ" || sheetType == "CQ" || sheetType == "CA" || sheetType == "PW" || sheetType == "OO" || sheetType == "PV" ||
                        sheetType == "SO" || sheetType == "SI" || sheetType == "SR" || sheetType == "RI" || sheetType == "BJ")
                    { //客户类型
                        selectItem.CustomerId = customerId;
                    }
                    selectItem.IsHasItem = isHasItem;
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        string sql = Share.GetValueToSql(fieldValue, getItemWay);
                        selectItem.SQL = sql;
                    }
                    // The date range on Item.OperDate is added only when both ends are given, and
                    // both are normalised to yyyy-MM-dd first. SQL is reassigned even without a
                    // range, becoming the previous value plus a space.
                    if (sheetType == "PI" || sheetType == "RO")//商品采购入库、采购退货单
                    {
                        string mySQL = "";
                        if (!string.IsNullOrEmpty(operDateFrom) && !string.IsNullOrEmpty(operDateTo))
                        {
                            ZalvoRa.Core.SqlUtil.AndQSmallDate(ref mySQL, "Item.OperDate", BaseUtil.VarToDate(operDateFrom).ToString("yyyy-MM-dd"), BaseUtil.VarToDate(operDateTo).ToString("yyyy-MM-dd"));
                        }
                        selectItem.SQL = selectItem.SQL + " " + mySQL;
                    }
                    // The supplier clause is added only for tree type exactly "2", and only when
                    // the value is not "ALL" in any letter case. Because tree types other than "0"
                    // and "1" set supplierId to treeValue, supplierId here equals treeValue.
                    // Example: treeType "2", treeValue "S01", sheet PI gives "  and
                    // Item.SupplierId like 'S01'".
                    if (!string.IsNullOrEmpty(treeValue) && treeType == "2" && treeValue.ToUpper() != "ALL")//根据供应商获得信息
                    {
                        if (sheetType == "PE" || sheetType == "PI" || sheetType == "PF" || sheetType == "GI")
                        {
                            if (!string.IsNullOrEmpty(supplierId))
                            {
                                // SQL may still be null when no search text was given and the
                                // sheet type is not PI or RO; it is set to "" before the clause is
                                // appended.
                                if (selectItem.SQL == null)
                                {
                                    selectItem.SQL = "";
                                }
                                selectItem.SQL = selectItem.SQL + "  and Item.SupplierId like '" + EscapeSql(supplierId) + "'";
                            }
                        }
                    }
                    return StrUtil.EncodeParams(selectItem);
                }
            }
            else if (sheetType == "GiftTicketClsItem" || sheetType == "GetItemByOperNoGrade" || sheetType == "GetItemByOperNoGradeSX" || sheetType == "Co")
            {
                // For this group the raw filter is rebuilt from scratch into sqlFilter. It either
                // replaces the tree clauses entirely or becomes " 1=1 ", and its text does not
                // start with "and".
                SelectBranchManageScopeItem selectBMItem = new SelectBranchManageScopeItem();
                selectBMItem.SupplierId = supplierId;
                selectBMItem.SheetType = sheetType;
                selectBMItem.OperId = Sess.User.ID;
                selectBMItem.BranchId = branchId;
                selectBMItem.ItemClsId = itemClsIdStr;
                selectBMItem.ItemBrandId = itemBrandIdStr;
                selectBMItem.IsJustSelectBigUnit = isJustSelectBigUnit;
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    //先判断是否为完整条码
                    Item item = ItemBiz.Proxy.Find(fieldValue);
                    // Find treats the search text as a complete item id. A hit gives an exact id
                    // match; otherwise a fuzzy search over id, mnemonic code, name and barcode is
                    // built.
                    if (item != null)//如果是完整条码
                    {
                        filter = " a.Id = '" + EscapeSql(fieldValue) + "'";
                    }
                    else
                    {//不为完整条码的情况
                        // Example: "ab" first gives "a.Id like '%ab%' ". SqlUtil.OrQDoubleLike
                        // then extends the same string through ref with a condition for each
                        // further column. Only the id part goes through EscapeSql here; the raw
                        // search text is passed to OrQDoubleLike.
                        filter = string.Format("a.Id like '%{0}%' ", EscapeSql(fieldValue));
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.MnemonicCode", fieldValue);
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.Name", fieldValue);
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.Barcode", fieldValue);
                    }
                    selectBMItem.sqlFilter = filter;
                }
                else
                {
                    // A neutral base so the retail-price clause below can always be appended with
                    // " and".
                    selectBMItem.sqlFilter = " 1=1 ";
                }
                decimal retailPriceValue;
                // All four checks must pass. Example: symbol ">=" and price "10.5" append " and
                // a.RetailPrice >=10.5". The price is parsed with the invariant culture and
                // NumberStyles.Float, so "10,5" fails the parse and no price clause is added.
                if (!string.IsNullOrEmpty(retailPriceSym) && !string.IsNullOrEmpty(retailPrice)
                    && RetailPriceSymbols.Contains(retailPriceSym.Trim())
                    && decimal.TryParse(retailPrice, NumberStyles.Float, CultureInfo.InvariantCulture, out retailPriceValue))
                {
                    selectBMItem.sqlFilter = selectBMItem.sqlFilter + " and a.RetailPrice " + retailPriceSym + retailPrice;
                }
                return StrUtil.EncodeParams(selectBMItem);
            }
            else
            {
                // Fallback for SI_ItemModel and any unlisted sheet type. The search clause is
                // appended to whatever tree or ComboFlag clauses are already in filter.
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    //先判断是否为完整条码
                    Item item = ItemBiz.Proxy.Find(fieldValue);
                    if (item != null)//如果是完整条码
                    {
                        filter += " and a.Id = '" + EscapeSql(fieldValue) + "'";
                    }
                    else
                    {//不为完整条码的情况
                        // The opening parenthesis here pairs with the one closed below. It keeps
                        // the OR conditions together so they cannot escape the preceding AND
                        // clauses; e.g. "ab" ends as "and (a.Id like '%ab%' or ... )".
                        filter += string.Format("and (a.Id like '%{0}%' ", EscapeSql(fieldValue));
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.MnemonicCode", fieldValue);
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.Name", fieldValue);
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref filter, "a.Barcode", fieldValue);
                        filter += ")";
                    }
                }
            }
            // Returned text is either empty or a run of and-clauses. OnGetData's raw branches can
            // therefore append it directly after their own fixed condition.
            return filter;
        }


        /// <summary>
        /// Fetches a page of items for the picker, selected by sheet type. Branches either decode
        /// ps.SqlFilter into a parameter object and call ListItemByProc or
        /// LGetBranchManageScopeItem, or they prefix a fixed SQL condition to ps.SqlFilter and call
        /// ListByParams. The result is therefore a list or a DataTable, depending on the branch.
        /// </summary>
        protected override object OnGetData(EntityParams ps)
        {
            dynamic queryParam = ps.Param;
            string sheetType = "";
            string supplierId = "";
            string itemId = "";
            string customerId = "";
            string branchId = "";
            string itemClsIdStr = "";
            string vipClsId = "";
            // masterKey holds queryParam.DCBranchId. DS and YH decode it with
            // BaseUtil.DecodeKeyAsStr, while DA loads a branch with it directly and uses it in the
            // delivery-note subquery.
            string masterKey = "";
            string isBulkItem = "";
            string mode = "";
            string voucherId = "";
            string serviceItemFlag = "";
            string optionId = "";
            if (queryParam != null)
            {
                sheetType = BaseUtil.VarToStr(queryParam.SheetType);
                //供应商
                supplierId = BaseUtil.VarToStr(queryParam.SupplierId);
                itemId = BaseUtil.VarToStr(queryParam.ItemId);
                customerId = BaseUtil.VarToStr(queryParam.CustomerId);
                branchId = BaseUtil.VarToStr(queryParam.BranchId);
                itemClsIdStr = BaseUtil.VarToStr(queryParam.ItemClsIdStr);
                vipClsId = BaseUtil.VarToStr(queryParam.VipClsId);
                masterKey = BaseUtil.VarToStr(queryParam.DCBranchId);
                isBulkItem = BaseUtil.VarToStr(queryParam.IsBulkItem);
                mode = BaseUtil.VarToStr(queryParam.Mode);
                voucherId = BaseUtil.VarToStr(queryParam.VoucherId);
                // These two are read without BaseUtil.VarToStr, so they can be null. The later
                // comparisons simply treat null as "not set".
                serviceItemFlag = queryParam.ServesItemFlag;
                optionId = queryParam.OptionId;
            }
            // PD relies on ps.SqlFilter holding an encoded GetItemByClsParams. With any other
            // content the as-cast yields null and the following assignments cannot run.
            if (sheetType == "PD")
            {
                GetItemByClsParams getByCls = StrUtil.DecodeParams(ps.SqlFilter, typeof(GetItemByClsParams)) as GetItemByClsParams;
                if (!string.IsNullOrEmpty(itemClsIdStr))
                {
                    getByCls.ItemClsIdStr = itemClsIdStr;
                }
                if (!string.IsNullOrEmpty(supplierId))
                {
                    // For PD the supplier id from the query is stored in SheetId, not in a
                    // supplier field.
                    getByCls.SheetId = supplierId;
                }
                getByCls.SheetType = sheetType;
                getByCls.OperId = Sess.User.ID;
                return ItemBiz.Proxy.GetItemByItemCls(ps.PagerInfo, getByCls);
            }
            else if (sheetType == "PA" || sheetType == "PQ" || sheetType == "CQ" || sheetType == "CA" || sheetType == "PW" || sheetType == "PT" || sheetType == "OO" ||
                sheetType == "IO" || sheetType == "TR" || sheetType == "PO" || sheetType == "PI" || sheetType == "PF" || sheetType == "PE" || sheetType == "GI" || sheetType == "PY" ||
                sheetType == "RO" || sheetType == "XJ" || sheetType == "SO" || sheetType == "SI" || sheetType == "SR" || sheetType == "RI" || sheetType == "BJ" || sheetType == "PS"
                || sheetType == "PC" || sheetType == "PB" || sheetType == "PG" || sheetType == "PZ" || sheetType == "DS" || sheetType == "VP" || sheetType == "DI" || sheetType == "DR" || sheetType == "DQ"
                || sheetType == "DP" || sheetType == "TA" || sheetType == "TB" || sheetType == "ZP" || sheetType == "VD" || sheetType == "LP" || sheetType == "MS" || sheetType == "YP"
                || sheetType == "PU" || sheetType == "IS" || sheetType == "ST" || sheetType == "PV" || sheetType == "ZC" || sheetType == "BP" || sheetType == "BO")
            {

                // This list matches OnSqlFilter's SelectItemParams list minus PD, KJ, YH and SZ,
                // which have their own branches below.
                SelectItemParams selectItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                selectItem.SheetType = sheetType;
                selectItem.VipClsId = vipClsId;
                // Leading and trailing semicolons are removed from the branch id, so ";B01;"
                // becomes "B01".
                selectItem.BranchId = branchId.Trim(';');
                //进货
                if (sheetType == "PV" || sheetType == "PF" || sheetType == "PO" || sheetType == "PE" || sheetType == "PI" || sheetType == "RO" || sheetType == "GI" || sheetType == "PY" || sheetType == "XJ" || sheetType == "ZC" || sheetType == "ZP")
                {
                    // The supplier from the query is used only when the encoded object has none.
                    // "ALL" in any letter case then becomes "" so no supplier restriction applies.
                    if (string.IsNullOrEmpty(selectItem.SupplierId))
                    {
                        selectItem.SupplierId = supplierId;
                    }
                    if (selectItem.SupplierId.ToUpper() == "ALL")
                    {
                        selectItem.SupplierId = "";
                    }
                }
                // This block runs after the one above and overrides it for these six types. The
                // query supplier is kept only when Purchase_Manage_ItemSup is "1" and a supplier
                // was given; otherwise the supplier is cleared. Example: PO with the setting "0"
                // loses a supplier set a few lines earlier.
                if (sheetType == "PU" || sheetType == "PO" || sheetType == "PI" || sheetType == "RO" || sheetType == "GI" || sheetType == "PY")
                {
                    if (BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value) == "1" && !string.IsNullOrEmpty(supplierId))
                    {
                        selectItem.SupplierId = supplierId;
                    }
                    else
                    {
                        selectItem.SupplierId = "";
                    }
                }
                // DS receives the decoded DCBranchId key as DCBranchName.
                if (sheetType == "DS")
                {
                    selectItem.DCBranchName = BaseUtil.DecodeKeyAsStr(masterKey);
                }
                // ST leaves out items that are ParentItemId of an ItemCombine with
                // CombineSplitFlag '0'. It also leaves out items listed as entries of a combine
                // whose CombineSplitFlag is not '0'.
                if (sheetType == "ST")
                {
                    selectItem.SQL = selectItem.SQL + @" and Item.Id not in (select ParentItemId from ItemCombine where CombineSplitFlag='0') 
                                         and Item.Id not in (select ItemCombineEntry.ItemId from ItemCombineEntry left join ItemCombine 
                                         on(ItemCombine.Id=ItemCombineEntry.CombineID) where CombineSplitFlag!='0') ";
                }
                if (!string.IsNullOrEmpty(mode))
                {
                    selectItem.Mode = mode;
                }
                if (!string.IsNullOrEmpty(optionId))
                {
                    selectItem.OptionId = optionId;
                }
                // Only "1" or "0" add a ServesItemFlag condition; null or any other value leaves
                // service items unfiltered.
                if (serviceItemFlag == "1")
                {
                    selectItem.SQL = selectItem.SQL + " AND Item.ServesItemFlag = '1' ";
                }
                if (serviceItemFlag == "0")
                {
                    selectItem.SQL = selectItem.SQL + " AND Item.ServesItemFlag = '0' ";
                }
                // 原始商品-不为套装-基于单位管理
                if (isBulkItem == "1")
                {
                    selectItem.SQL = selectItem.SQL + " AND Item.BulkItemFlag = '0' AND Item.ValuationFlag = '1' AND Item.GradeItemFlag = '0' ";
                }
                // "9" adds the same flag conditions as "1" and also drops any item that appears on
                // either side of a BulkItemEntry row. "10" applies only that BulkItemEntry
                // exclusion.
                if (isBulkItem == "9")
                {
                    selectItem.SQL = selectItem.SQL + " AND Item.BulkItemFlag = '0' AND Item.ValuationFlag = '1' AND Item.GradeItemFlag = '0' and not exists (select 1  from BulkItemEntry where BulkItemEntry.ItemId=Item.Id or BulkItemEntry.BulkItemId=Item.Id ) ";
                }
                if (isBulkItem == "10")
                {
                    selectItem.SQL = selectItem.SQL + " and not exists (select 1  from BulkItemEntry where BulkItemEntry.ItemId=Item.Id or BulkItemEntry.BulkItemId=Item.Id ) ";
                }
                return ItemBiz.Proxy.ListItemByProc(ps.PagerInfo, selectItem);
            }
            else if (sheetType == "KJ")
            {
                // KJ always takes the supplier from the query. It passes the voucher id through
                // the Mode field when one is given.
                SelectItemParams selectItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                selectItem.SheetType = sheetType;
                selectItem.SupplierId = supplierId;
                if (!string.IsNullOrEmpty(voucherId))
                {
                    selectItem.Mode = voucherId;
                }
                return ItemBiz.Proxy.ListItemByProc(ps.PagerInfo, selectItem);
            }
            else if (sheetType == "YH")
            {
                SelectItemParams selectItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                selectItem.SheetType = sheetType;
                selectItem.VipClsId = vipClsId;
                // YH decodes the DCBranchId key the same way DS does.
                selectItem.DCBranchName = BaseUtil.DecodeKeyAsStr(masterKey);
                return ItemBiz.Proxy.ListItemByProc(ps.PagerInfo, selectItem);
            }
            else if (sheetType == "YA")
            {
                // The raw branches from here on put a fixed condition first and then append
                // ps.SqlFilter unchanged. That works because ps.SqlFilter is empty or starts with
                // an and-clause, as OnSqlFilter's raw output does.
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = "  isnull(a.ParentId,'')='' and Isnull(a.BulkItemFlag,'0') = '0' and a.StockFlag = '1'  ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "ALL")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // ALL keeps only items with an empty or null ParentId.
                ep.SqlFilter = " isnull(a.ParentId,'')=''  ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if(sheetType == "MP")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = " a.ItemStatus IN ('0','3') ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "GetALLPresentItem")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = " 1 = 1 and a.ItemStatus in ('0','1','3') ";
                // The operator's branch is loaded to find its ManageScope; an empty scope means no
                // scope restriction is added.
                Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                if (!string.IsNullOrEmpty(branch.ManageScope))
                {
                    // Restricts to items in the scope plus children of those items. The doubled
                    // braces survive string.Format as the literal token {where}, and
                    // branch.ManageScope is inserted as it stands.
                    ep.SqlFilter += string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope);
                }
                ep.SqlFilter += ps.SqlFilter;
                // FieldValue must not be null here, since its Length is read directly.
                if (ps.FieldValue.Length > 0)
                {
                    ItemBarcodeUnit itemBarcodeUnit = null;
                    // Looks the search text up as a unit barcode for this sheet type, branch,
                    // supplier and customer. A hit yields the item id together with unit-specific
                    // barcode, name and prices.
                    itemBarcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(sheetType, ps.FieldValue, branchId, supplierId, customerId);
                    string proxyItemId = "";
                    if (itemBarcodeUnit != null)
                    {
                        proxyItemId = BaseUtil.VarToStr(itemBarcodeUnit.ItemId);
                    }
                    string itemIdSql = "";
                    // itemIdSql starts empty, so a matched unit yields just " a.Id='X' ", wrapped
                    // as " and ( a.Id='X' )".
                    if (proxyItemId.Trim() != "")
                    {
                        if (itemIdSql.Length > 0)
                        {
                            itemIdSql = itemIdSql + " or ";
                        }
                        itemIdSql = itemIdSql + " a.Id='" + proxyItemId + "' ";
                    }
                    if (itemIdSql.Length > 0)
                    {
                        ep.SqlFilter = ep.SqlFilter + " and (" + itemIdSql + ")";
                    }
                    //对商品条码的价格进行设置
                    if (itemBarcodeUnit != null)
                    {
                        // When a unit barcode matched, only the first returned item is rewritten
                        // with that unit's barcode, price and unit. For the name, a null
                        // BarcodeName keeps the item name, while "" gives name plus unit, e.g.
                        // "Cola(Box)", and any other value replaces the name.
                        List<Item> items = new List<Item>();
                        items = ItemBiz.Proxy.ListByParams(ep);//获取proxyItemId的商品
                        if (items.Count > 0)
                        {
                            items[0].Barcode = itemBarcodeUnit.Barcode;
                            items[0].Name = itemBarcodeUnit.BarcodeName == null ? items[0].Name : itemBarcodeUnit.BarcodeName == "" ? items[0].Name + "(" + itemBarcodeUnit.UnitName + ")" : itemBarcodeUnit.BarcodeName;
                            items[0].PurchasePrice = BaseUtil.VarToFloat(itemBarcodeUnit.PurchasePrice);
                            items[0].UnitId = itemBarcodeUnit.UnitId;
                            items[0].UnitName = itemBarcodeUnit.UnitName;
                            items[0].RetailPrice = itemBarcodeUnit.RetailPrice;
                        }
                        // The list is returned even when empty, so a matched barcode with no
                        // matching item gives an empty result.
                        return items;
                    }
                }
                // Without a unit-barcode match, the search text adds no id clause; only the scope
                // and ps.SqlFilter conditions apply.
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "Status")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // 在经营且不为套装子品 ，组合商品与单规格商品与多规格主品。不包含组合套装已经拆分的子品
                ep.SqlFilter = " a.ItemStatus in ('0','1','3') and isnull(a.ParentId,'')='' and not exists (select 1  from ItemCombineEntry left join ItemCombine on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) where CombineSplitFlag='2' and ItemCombineEntry.ItemId=a.Id) ";
                // Same manage-scope restriction as GetALLPresentItem, based on the operator's
                // branch.
                Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                if (!string.IsNullOrEmpty(branch.ManageScope))
                {
                    ep.SqlFilter += string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope);
                }
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "khStatus")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // 经营中，套装与单规格商品与多规格主品与档口 。不包含套装子品 
                ep.SqlFilter = " a.ItemStatus in ('0','1','3') and (isnull(a.ParentId,'')='' or (isnull(a.ParentId,'')<>'' and a.GradeItemFlag = '1')) ";
                // Same manage-scope restriction, applied after the condition that admits top-level
                // items and child items with GradeItemFlag '1'.
                Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                if (!string.IsNullOrEmpty(branch.ManageScope))
                {
                    ep.SqlFilter += string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope);
                }
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "GradeItem")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // GradeItem returns the given item together with every item whose ParentId is that
                // item.
                ep.SqlFilter = " (a.Id = '" + EscapeSql(itemId) + "' or a.ParentId= '" + EscapeSql(itemId) + "') ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "DA")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = " a.ItemStatus in ('0','1','3') and isnull(a.ParentId,'')=''  ";
                // DA loads the branch from DCBranchId, not from the operator's session branch.
                Branch branch = BranchBiz.Proxy.Load(masterKey);
                if (!string.IsNullOrEmpty(branch.ManageScope))
                {
                    ep.SqlFilter += string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope);
                }
                // Only when both ids are present are items limited to those on delivery notes
                // whose VoucherId is the query's supplier id and whose DCBranchId is masterKey.
                if (!string.IsNullOrWhiteSpace(supplierId) && !string.IsNullOrWhiteSpace(masterKey))
                {
                    ep.SqlFilter += string.Format(" and a.id in (SELECT B.ItemId FROM DeliveryNote A INNER JOIN DeliveryNoteEntry B ON B.SheetId = A.Id WHERE A.VoucherId = '{0}' AND A.DCBranchId = '{1}') ", EscapeSql(supplierId), EscapeSql(masterKey));
                }
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "SZ")
            {
                // SZ decodes GetBulkItemParams and copies its search fields into a new
                // SelectItemParams. In this branch OperBranchId is filled from Sess.User.OrganNo.
                GetBulkItemParams bulkFilter = StrUtil.DecodeParams(ps.SqlFilter, typeof(GetBulkItemParams)) as GetBulkItemParams;
                SelectItemParams selectItem = new SelectItemParams();
                selectItem.SheetType = sheetType;
                selectItem.OperId = Sess.User.ID;
                selectItem.OperBranchId = Sess.User.OrganNo;
                selectItem.ItemId = bulkFilter.ItemId;
                selectItem.MnemonicCode = bulkFilter.MnemonicCode;
                selectItem.Barcode = bulkFilter.Barcode;
                selectItem.ItemName = bulkFilter.ItemName;
                selectItem.ItemBrandId = bulkFilter.ItemBrandId;
                selectItem.ItemClsId = bulkFilter.ItemClsId;
                return ItemBiz.Proxy.ListItemByProc(ps.PagerInfo, selectItem);
            }
            else if (sheetType == "CommissionScheme")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // Same fixed condition as the JG branch: top-level items whose ItemStatus is not
                // '2'.
                ep.SqlFilter = " Isnull(a.ParentId,'') = '' and a.ItemStatus != '2' ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "GiftTicketClsItem")
            {
                SelectBranchManageScopeItem selectBMItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchManageScopeItem)) as SelectBranchManageScopeItem;
                ItemBarcodeUnit barcodeUnit = null;
                // A non-blank barcode is looked up in GetALLPresentItem mode with no branch,
                // supplier or customer. On a hit the item id replaces the barcode and the barcode
                // is cleared, so the scope query matches by id.
                if (selectBMItem.Barcode != null && selectBMItem.Barcode.Trim().Length > 0)
                {
                    barcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice("GetALLPresentItem", selectBMItem.Barcode, "", "", "");
                    if (barcodeUnit != null)
                    { selectBMItem.ItemId = barcodeUnit.ItemId; selectBMItem.Barcode = ""; }
                }
                //根据当前人的权限查找品牌数据
                string branchSql = BaseUtil.VarToStr(queryParam.Brand);
                //根据当前人的权限查找商品类型数据
                string clsSql = BaseUtil.VarToStr(queryParam.Cls);
                // Brand ids from queryParam.Brand take priority, then class ids from
                // queryParam.Cls, then the decoded sqlFilter alone. Only one of these shapes the
                // final condition.
                string custormerClsSql = "";
                if (!string.IsNullOrEmpty(branchSql))
                {
                    // Example: Brand "B1,B2" with no decoded filter gives " a.ItemBrandId in
                    // ('B1','B2')"; with a filter, that filter is followed by " and a.ItemBrandId
                    // in (...) ".
                    branchSql = ToSqlInList(branchSql);
                    if (selectBMItem != null && selectBMItem.sqlFilter != null && selectBMItem.sqlFilter.Trim().Length > 0)
                    {
                        custormerClsSql = selectBMItem.sqlFilter + " and a.ItemBrandId in (" + branchSql + ") ";
                    }
                    else
                    {
                        custormerClsSql = " a.ItemBrandId in (" + branchSql + ")";
                    }
                }
                else if (!string.IsNullOrEmpty(clsSql))
                {
                    // Class ids are matched by prefix and ORed together. Example: "01,02" with no
                    // decoded filter gives " ( a.ItemClsId like '01%' or a.ItemClsId like '02%'
                    // )". The first id opens the parenthesis and the line after the loop closes
                    // it.
                    clsSql = clsSql.Replace("'", "");
                    string[] clsSqlArray = clsSql.Split(',');
                    for (int i = 0; i < clsSqlArray.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (selectBMItem != null && selectBMItem.sqlFilter != null && selectBMItem.sqlFilter.Trim().Length > 0)
                            {
                                custormerClsSql = custormerClsSql + selectBMItem.sqlFilter + " and (a.ItemClsId like '" + clsSqlArray[i] + "%'";
                            }
                            else
                            {
                                custormerClsSql = custormerClsSql + " ( a.ItemClsId like '" + clsSqlArray[i] + "%'";
                            }
                            continue;
                        }
                        custormerClsSql = custormerClsSql + " or a.ItemClsId like '" + clsSqlArray[i] + "%'";
                    }
                    custormerClsSql = custormerClsSql + " )";
                }
                else if (selectBMItem != null && selectBMItem.sqlFilter != null && selectBMItem.sqlFilter.Trim().Length > 0)
                {
                    custormerClsSql = selectBMItem.sqlFilter;
                }
                //可以选择的商品根据当前操作人员管理范围获取
                DataTable giftTicketClsItem = ItemBiz.Proxy.LGetBranchManageScopeItem(ps.PagerInfo, Sess.User.OperBranchId,
                    selectBMItem.ItemId, selectBMItem.Barcode, selectBMItem.ItemName,
                    selectBMItem.MnemonicCode, selectBMItem.ItemBrandId, selectBMItem.ItemClsId, "111111", Sess.User.ID,
                    selectBMItem.SupplierId, custormerClsSql, "GiftTicketClsItem", selectBMItem.IsJustSelectBigUnit);
                //用于处理换码成功后，把条码返回
                if (barcodeUnit != null)
                {
                    // After a barcode swap, the first row gets back the scanned barcode, unit name
                    // and retail price. Unlike GetALLPresentItem, an empty BarcodeName keeps the
                    // row's name without adding the unit.
                    if (giftTicketClsItem != null && giftTicketClsItem.Rows.Count > 0)
                    {
                        giftTicketClsItem.Rows[0]["Barcode"] = barcodeUnit.Barcode;
                        giftTicketClsItem.Rows[0]["Name"] = barcodeUnit.BarcodeName == null ? giftTicketClsItem.Rows[0]["Name"].ToString() : barcodeUnit.BarcodeName.ToString() == "" ? giftTicketClsItem.Rows[0]["Name"].ToString() : barcodeUnit.BarcodeName;
                        giftTicketClsItem.Rows[0]["UnitName"] = barcodeUnit.UnitName;
                        giftTicketClsItem.Rows[0]["RetailPrice"] = barcodeUnit.RetailPrice;
                    }
                    // Both returns hand back the same table; the barcode case only differs by the
                    // row rewrite above.
                    return giftTicketClsItem;
                }
                return giftTicketClsItem;
            }
            else if (sheetType == "GetItemByOperNoGrade")
            {
                // The extra clause is appended to the decoded sqlFilter, which OnSqlFilter always
                // sets, either to a search condition or to " 1=1 ".
                SelectBranchManageScopeItem selectBMItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchManageScopeItem)) as SelectBranchManageScopeItem;

                //可以选择的商品根据当前操作人员管理范围获取
                selectBMItem.sqlFilter = selectBMItem.sqlFilter + " and a.BulkItemFlag = '0' ";
                // Unlike GiftTicketClsItem, this passes an empty string as the sheet name and "0"
                // where the decoded IsJustSelectBigUnit was used.
                return ItemBiz.Proxy.LGetBranchManageScopeItem(ps.PagerInfo, Sess.User.OperBranchId,
                    selectBMItem.ItemId, selectBMItem.Barcode, selectBMItem.ItemName,
                    selectBMItem.MnemonicCode, selectBMItem.ItemBrandId, selectBMItem.ItemClsId, "111111", Sess.User.ID, selectBMItem.SupplierId,
                    selectBMItem.sqlFilter, "", "0");
            }
            else if (sheetType == "GetItemByOperNoGradeSX")
            {
                // Besides excluding grade and bulk items, this drops items that appear as an entry
                // or as the combine id in an ItemCombine with CombineSplitFlag '2'.
                SelectBranchManageScopeItem selectBMItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchManageScopeItem)) as SelectBranchManageScopeItem;

                //可以选择的商品根据当前操作人员管理范围获取
                selectBMItem.sqlFilter = selectBMItem.sqlFilter + @" and a.GradeItemFlag = '0' and a.BulkItemFlag = '0' 
                                      and not exists (select 1  from ItemCombineEntry left join ItemCombine on ItemCombineEntry.CombineId=ItemCombine.ParentItemId  
                                                      where CombineSplitFlag='2' and (ItemCombineEntry.ItemId=a.Id or ItemCombineEntry.CombineId=a.Id)) ";
                return ItemBiz.Proxy.LGetBranchManageScopeItem(ps.PagerInfo, Sess.User.OperBranchId,
                    selectBMItem.ItemId, selectBMItem.Barcode, selectBMItem.ItemName,
                    selectBMItem.MnemonicCode, selectBMItem.ItemBrandId, selectBMItem.ItemClsId, "111111", Sess.User.ID, selectBMItem.SupplierId,
                    selectBMItem.sqlFilter, "", "0");
            }
            else if (sheetType == "Co")
            {
                // Co is the only scope call that passes "" where the others pass "111111", and it
                // passes its own sheet type as the sheet name.
                SelectBranchManageScopeItem selectBMItem = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchManageScopeItem)) as SelectBranchManageScopeItem;

                //可以选择的商品根据当前操作人员管理范围获取
                selectBMItem.sqlFilter = selectBMItem.sqlFilter + " and a.ItemStatus in ('0','1','3') and a.ComboFlag='0' ";
                return ItemBiz.Proxy.LGetBranchManageScopeItem(ps.PagerInfo, Sess.User.OperBranchId,
                    selectBMItem.ItemId, selectBMItem.Barcode, selectBMItem.ItemName,
                    selectBMItem.MnemonicCode, selectBMItem.ItemBrandId, selectBMItem.ItemClsId, "", Sess.User.ID, selectBMItem.SupplierId,
                    selectBMItem.sqlFilter, sheetType, "0");
            }
            else if (sheetType == "ComboItem")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                // ComboItem keeps top-level items with ComboFlag '1' and an ItemStatus in the
                // listed set, before any scope restriction.
                ep.SqlFilter = " a.ItemStatus in ('0','1','3') and Isnull(a.ParentId,'')='' and a.ComboFlag = '1' ";
                Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                if (!string.IsNullOrEmpty(branch.ManageScope))
                {
                    ep.SqlFilter += string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope);
                }
                if (ps.FieldValue.Length > 0)
                {
                    string itemIdSql = "";
                    // Each column whose name appears in FieldName adds one OR term, using
                    // substring checks. Example: FieldName "Id,Barcode" with value "x" gives " and
                    // ( a.Id = 'x'  or  a.Barcode = 'x' )". Mnemonic codes match anywhere inside
                    // the value.
                    if (ps.FieldName.Contains("Id"))
                    {
                        if (itemIdSql.Length > 0)
                        {
                            itemIdSql = itemIdSql + " or ";
                        }
                        itemIdSql = itemIdSql + " a.Id = '" + EscapeSql(ps.FieldValue) + "' ";
                    }
                    if (ps.FieldName.Contains("Barcode"))
                    {
                        if (itemIdSql.Length > 0)
                        {
                            itemIdSql = itemIdSql + " or ";
                        }
                        itemIdSql = itemIdSql + " a.Barcode = '" + EscapeSql(ps.FieldValue) + "' ";
                    }
                    if (ps.FieldName.Contains("MnemonicCode"))
                    {
                        if (itemIdSql.Length > 0)
                        {
                            itemIdSql = itemIdSql + " or ";
                        }
                        itemIdSql = itemIdSql + " a.MnemonicCode like '%" + EscapeSql(ps.FieldValue) + "%' ";
                    }
                    if (itemIdSql.Length > 0)
                    {
                        ep.SqlFilter = ep.SqlFilter + " and (" + itemIdSql + ")";
                    }
                }
                // ps.SqlFilter is appended after the field conditions so its and-clauses still
                // apply.
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else if (sheetType == "JG")
            {
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = " Isnull(a.ParentId,'') = '' and a.ItemStatus != '2' ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
            else
            {
                // Unlisted sheet types, including an empty one, keep items whose ItemStatus is '0'
                // or '3' plus whatever ps.SqlFilter adds.
                EntityParams ep = new EntityParams();
                ep.PagerInfo = ps.PagerInfo;
                ep.SqlFilter = " a.ItemStatus IN ('0','3') ";
                ep.SqlFilter += ps.SqlFilter;
                return ItemBiz.Proxy.ListByParams(ep);
            }
        }

        /// <summary>
        /// For PD and PQ, a barcode that resolves to exactly one child-item row whose BatchMGTFlag
        /// is "1" counts as valid at once. Zero rows, several rows or any other flag value defer to
        /// the base controller's check.
        /// </summary>
        protected override bool OnValidateUniqueBatchItem(EntityParams pm)
        {
            dynamic queryParam = pm.Param;

            string sheetType = "";
            if (queryParam != null)
            {
                sheetType = BaseUtil.VarToStr(queryParam.SheetType);
            }

            List<string> itemTypes = new List<string> { "PD", "PQ" };
            if (sheetType != null && itemTypes.Contains(sheetType))
            {
                DataTable dt = ItemBiz.Proxy.GetChildItemBarcode(pm.FieldValue);
                if ((null != dt) && (dt.Rows.Count == 1))
                {
                    // The flag must equal "1" exactly; a blank or missing value falls through to
                    // the base check.
                    if (!string.IsNullOrWhiteSpace(dt.Rows[0]["BatchMGTFlag"].ToString()) && dt.Rows[0]["BatchMGTFlag"].ToString() == "1")
                    {
                        return true;
                    }
                }
            }
            return base.OnValidateUniqueBatchItem(pm);
        }
        #endregion
        #region 网络请求方法

        /// <summary>
        ///获取单据设置-是否启用商品管理范围l（暂时用于验证自动生成的采购单）
        /// </summary>
        [HttpGet]
        public object GetBusinessSetting(string supplierId, string sheetType, string branchId)
        {
            // The flag starts true and is only cleared for the listed purchase-style sheet types.
            // Those types also need a supplier id; an empty supplier always returns true.
            bool autoPurchaseFlag = true;
            if (sheetType == "PO" || sheetType == "PF" || sheetType == "ZP" || sheetType == "PI" ||
            sheetType == "PE" || sheetType == "GI" || sheetType == "PY" || sheetType == "RO" ||
            sheetType == "XJ" || sheetType == "VD" || sheetType == "ZC" || sheetType == "KJ" ||
            sheetType == "PU")
            {
                //商品管理范围
                if (!string.IsNullOrEmpty(supplierId))
                {
                    // When Purchase_Manage_ItemSup is "1", the flag is cleared for every listed
                    // sheet type.
                    string Purchase_Manage_ItemSup = BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value);
                    if (Purchase_Manage_ItemSup == "1")
                    {
                        autoPurchaseFlag = false;
                    }
                    // Purchase_AutoPurchase_Self clears the flag only for PF and PE and only when
                    // the branch's Property is "7" or "8". Example: PO with ItemSup "0" and Self
                    // "1" stays true.
                    string purchase_AutoPurchase_Self = BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Purchase_AutoPurchase_Self", Sess.User.OrganNo).Value);
                    if (purchase_AutoPurchase_Self == "1")
                    {
                        if (sheetType == "PF" || sheetType == "PE")
                        {
                            // The branch is loaded only in this narrow case, so branchId matters
                            // only for PF and PE with the self setting enabled.
                            Branch branch = BranchBiz.Proxy.Load(branchId);
                            if (branch.Property == "7" || branch.Property == "8")
                            {
                                autoPurchaseFlag = false;
                            }
                        }
                    }
                }
            }
            // The flag is returned wrapped in BusinessSettingResult<bool>, not as a bare boolean.
            return new BusinessSettingResult<bool>(autoPurchaseFlag);
        }

        #endregion
    }
}
