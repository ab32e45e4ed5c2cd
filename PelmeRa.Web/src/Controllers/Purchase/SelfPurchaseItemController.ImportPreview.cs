/*
 * Builds the HTML preview shown after a batch item upload, and decides whether a single item may
 * be imported into a given page. PreviewUploadedFile renders each uploaded entry once through
 * DecorateEntryForPreview. It then either shows those rows or, when the ImportParam field holds
 * settings, passes the entries to ViewHtml, which matches them against the database and builds
 * selectable rows. ViewHtml fills the shared ErrorItem table and EntryStatusDict dictionary, and
 * PreviewUploadedFile then stores the entry list, ErrorItem and EntryStatusDict in session.
 * IsImportItem separately filters one item by page title, item flags, branch scope and supplier
 * settings.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        /// <summary>
        /// Returns false as soon as any rule rejects the item for the page named by pagetitle. The
        /// rules run in this order: valuation flag, item status, service flag, sell way without
        /// stock, a non-empty ParentId, and a non-positive purchase price on cost adjustment.
        /// BarCode is never read. Only when every rule passes does ImportParam decide the result.
        /// </summary>
        private bool IsImportItem(string ItemId, string BarCode, string pagetitle, string ImportParam)
        {
            bool isok = false;
            Item item = ItemBiz.Proxy.Load(ItemId);
            // For these six page titles, an item whose ValuationFlag is "0" is rejected; other
            // titles skip this rule.
            if (pagetitle == "生鲜商品调进价单" || pagetitle == "生鲜商品调价单" || pagetitle == "生鲜损耗单" || pagetitle == "生鲜时段促销" || pagetitle == "指定商品时段特价" || pagetitle == "指定商品时段折扣")
            {
                if (item.ValuationFlag == "0")
                {
                    isok = false;
                    return isok;
                }
            }
            
            // ItemStatus "1" blocks only the listed titles; for any other page the item goes on to
            // the later checks.
            if (item.ItemStatus == "1")
            {
                if (pagetitle == "采购计划单" || pagetitle == "物流模式定义" || pagetitle == "采购订单" || pagetitle == "采购预退单" || pagetitle == "采购退货单" || 
                    pagetitle == "调进货价单" || pagetitle == "促销计划进价单" || pagetitle == "直配订单" || pagetitle == "验收入库单" || pagetitle == "自采调价单" ||
                    pagetitle =="赠送入库单")
                {
                    isok = false;
                    return isok;
                }
            }
            // ItemStatus "2" works the other way round: only the two titles named here let the
            // item through, and every other page rejects it.
            if (item.ItemStatus == "2" )
            {
                if(pagetitle != "盘点录入单" && pagetitle != "快速盘点单")
                {
                    isok = false;
                    return isok;
                }
            }
            // ServesItemFlag rejects the item whatever the page title.
            if (item.ServesItemFlag)
            {
                isok = false;
                return isok;
            }
            // SellWay is upper-cased before comparing, so "b" and "B" both match; the rule applies
            // only when StockFlag is also false.
            if (item.SellWay.ToUpper() == "B" && item.StockFlag == false)
            {                
                if (pagetitle == "采购订单" || pagetitle == "直配订单" || pagetitle == "配退申请单" || pagetitle == "验收入库单" || pagetitle == "成本调整单" ||
                    pagetitle == "赠送入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单" || pagetitle == "采购计划单" || pagetitle == "移仓单" ||
                    pagetitle == "库存调整单" || pagetitle == "调拨申请单" || pagetitle == "快速盘点单" || pagetitle == "盘点录入单" || pagetitle == "配送单" ||
                    pagetitle == "促销单" || pagetitle == "预盘单" || pagetitle == "要货申请单")
                {
                    isok = false;
                    return isok;
                }
            }
            // An item with any non-empty ParentId is rejected for every title in this list.
            if (!string.IsNullOrEmpty(item.ParentId))
            {
                if (pagetitle == "采购订单" ||
                    pagetitle == "采购计划单" ||
                    pagetitle == "验收入库单" ||
                    pagetitle == "直配订单" ||
                    pagetitle == "赠送入库单" ||
                    pagetitle == "采购预退单" ||
                    pagetitle == "采购退货单" ||
                    pagetitle == "调进货价单" ||
                    pagetitle == "成本调整单" ||
                    pagetitle == "盘点录入单" ||
                    pagetitle == "询价单" ||
                    pagetitle == "快速盘点单" ||
                    pagetitle == "生鲜商品调进价单" ||
                    pagetitle == "生鲜损耗单" ||
                    pagetitle == "预盘单" ||
                    pagetitle == "库存调整单" ||
                    pagetitle == "配送单" ||
                    pagetitle == "要货申请单" ||
                    pagetitle == "配退申请单" ||
                    pagetitle == "调拨申请单" ||
                    pagetitle == "调拨出库单")
                {
                    isok = false;
                    return isok;
                }
            }
            // VarToFloat converts PurchasePrice, and a price of zero or below rejects the item for
            // this title only.
            if (pagetitle == "成本调整单")
            {
                if (BaseUtil.VarToFloat(item.PurchasePrice) <= 0)
                {
                    isok = false;
                    return isok;
                }
            }
            // With no import parameters, an item that passed every rule above is accepted without
            // any branch or supplier check.
            if (ImportParam == null || ImportParam == ""||ImportParam =="undefined")
            {
                isok = true;
            }
            else
            {
                // ImportParam must hold at least three comma-separated parts, or the indexing
                // below throws. Index 0 goes into localnode, which nothing later reads; index 1 is
                // the branch id and index 2 the related branch id.
                string[] NewImportParam = ImportParam.Split(',');
				
				string localnode = NewImportParam[0];
                // A part containing ';' becomes empty, and so does the literal text "null". Both
                // therefore mean no branch later on; for example "A;B" gives "".
                string localBranchWhyId = NewImportParam[1].IndexOf(';')>-1? "" :NewImportParam[1];
				if(localBranchWhyId==null || localBranchWhyId=="null")
				{
				localBranchWhyId="";
				}
                string localRelateBranchId = NewImportParam[2].IndexOf(';') > -1 ? "" : NewImportParam[2];
				if(localRelateBranchId==null || localRelateBranchId=="null")
				{
				localRelateBranchId="";
				}
                // isNext gates the scope checks. It stays true unless the cost adjustment lookup
                // below finds nothing, and when it is false, isok keeps its initial false.
                bool isNext = true;
                // For these four titles, a branch whose Property is 6, 7 or 8 limits items to the
                // ids returned by GetAutoPurchaseSelf. Any other Property, or an empty result,
                // applies no limit.
                if (pagetitle == "采购订单" || pagetitle == "验收入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单")
                {
                    Branch curBranch = BranchBiz.Proxy.Load(localBranchWhyId);
                    DataTable itemdt = new DataTable();
                    if (curBranch.Property == "6" || curBranch.Property == "7" || curBranch.Property == "8")
                    {
                        itemdt = PurchaseOrderBiz.Proxy.GetAutoPurchaseSelf(localRelateBranchId,localBranchWhyId);
                    }
                    if(itemdt!=null && itemdt.Rows.Count>0)
                    {
                        // Both the table ids and the item id are trimmed before comparing, so ids
                        // padded with spaces still match.
                        if (!(itemdt.AsEnumerable().Select(d => { return d.Field<string>("Id").Trim(); })).ToArray().Contains(BaseUtil.VarToStr(item.Id.Trim())))//此表是查询自动补货表中所有商品的id
                        { isok = false; return isok; }
                    }
                }
                if (pagetitle == "成本调整单")
                {
                    // A cost adjustment needs at least one row from getItemEntry for this item and
                    // branch; with none, the method returns false.
                    DataTable dt = CostPriceAdjustBiz.Proxy.getItemEntry(item.Id, localBranchWhyId);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        isNext = true;
                    }
                    else { isNext = false; }
                }
                if (isNext == true)
                {
                    string ManageScope = "";
                    // The system value Purchase_Manage_ItemSup defaults to "0". Setting it to "1"
                    // adds an item-supplier check in front of the same manage-scope check the else
                    // branch runs.
                    if (MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1")
                    {
                        //本身参数 管控
                        bool ItemExists = ItemSupBiz.Proxy.IsExistItemSupplier(item.Id, localRelateBranchId);
                        // A missing supplier link rejects the item only when a related branch id
                        // was given; with an empty one, the scope check runs anyway.
                        if (ItemExists == false && localRelateBranchId != "")
                        {
                            isok = false;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(localBranchWhyId))
                            {
                                // A branch with Property "9" is judged by its parent branch's
                                // manage scope. The branch is loaded again for each field read.
                                if (BranchBiz.Proxy.Load(localBranchWhyId).Property == "9")
                                {
                                    localBranchWhyId = BranchBiz.Proxy.Load(localBranchWhyId).ParentId;
                                }
                                ManageScope = BranchBiz.Proxy.Load(localBranchWhyId).ManageScope;
                                // A branch without a ManageScope accepts every item and returns
                                // true at once.
                                if (string.IsNullOrEmpty(ManageScope))
                                {
                                    isok = true;
                                    return isok;
                                }

                                DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // isok turns true only if some scope row has this item id and
                                    // an id equal to the branch's ManageScope. If rows exist but
                                    // none match, it stays false: for example, ManageScope "S1"
                                    // with rows "S2" and "S3" gives false.
                                    foreach (DataRow drss in dt.Rows)
                                    {
                                        if (drss["itemid"].ToString().Trim() == item.Id && drss["id"].ToString().Trim() == ManageScope)
                                        {
                                            isok = true;
                                        }
                                    }
                                }
                                else
                                {
                                    isok = false;
                                }
                            }
                            else
                            {
                                // In this path an empty branch id accepts the item, whereas the
                                // path below rejects it.
                                isok = true;
                            }
                        }
                    }
                    else
                    {
                        #region 不启动ISSUP参数管控
                        // Same branch and scope logic as above, but with no supplier lookup first.
                        if (!string.IsNullOrEmpty(localBranchWhyId))
                        {
                            if (BranchBiz.Proxy.Load(localBranchWhyId).Property == "9")
                            {
                                localBranchWhyId = BranchBiz.Proxy.Load(localBranchWhyId).ParentId;
                            }
                            ManageScope = BranchBiz.Proxy.Load(localBranchWhyId).ManageScope;
                            if (string.IsNullOrEmpty(ManageScope))
                            {
                                isok = true;
                                return isok;
                            }
                            DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                foreach (DataRow drss in dt.Rows)
                                {
                                    if (drss["itemid"].ToString().Trim() == item.Id && drss["id"].ToString().Trim() == ManageScope)
                                    {
                                        isok = true;
                                    }
                                }
                            }
                            else
                            {
                                isok = false;
                            }
                        }
                        else
                        {
                            // Without the supplier setting, a missing branch id rejects the item.
                            isok = false;
                        }
                        #endregion
                    }
                }
                
            }
            return isok;
        }

        #region 批量导入

        #region Functions


        /// <summary>
        /// 数据预加载
        /// </summary>
        /// <param name="entryList"></param>
        /// <returns></returns>
        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            // ErrorItem is recreated on every call, so rows from an earlier preview never carry
            // over into the session copy.
            ErrorItem = new DataTable();
            ErrorItem.Columns.Add("Status");
            ErrorItem.Columns.Add("ItemId");
            // bd gathers only the first-pass rows. It is scanned at the end for skipped rows to
            // build the error table.
            StringBuilder bd = new StringBuilder();
            StringBuilder ErrorMessageList = new StringBuilder();
            StringBuilder rect = new StringBuilder();
            rect.Append("<table id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");
            // The preview and the error table start with the same header row, so their columns
            // line up.
            rect.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            ErrorMessageList.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());

            List<string> UploadedEntryList = GetUploadedEntryList(entryList);

            // This pass skips entries whose first column is blank; it feeds the error list below,
            // and the legacy preview reuses its rows.
            string[] rowHtml = new string[UploadedEntryList.Count];
            for (int i = 0; i < UploadedEntryList.Count; i++)
            {
                string entry = UploadedEntryList[i];
                string[] cols = entry.Split(',');

                if (cols.Length < 1 || string.IsNullOrEmpty(cols[0].Trim()))
                {
                    continue;
                }

                // The row is kept at index i so the legacy loop can reuse it; entries skipped
                // above leave their slot null.
                rowHtml[i] = DecorateEntryForPreview(entry, i).ToString();
                bd.Append(rowHtml[i]);
            }
            if (ImportParam == null || ImportParam == ""||ImportParam=="undefined")//不启动新版本导入
            {
                for (int i = 0; i < UploadedEntryList.Count; i++)
                {
                    string entry = UploadedEntryList[i];
                    // A null slot means the first pass skipped the entry for a blank first column,
                    // so it is decorated again here. An entry like ",5" therefore still appears in
                    // the legacy preview, while an empty string yields no row.
                    StringBuilder entryView = rowHtml[i] != null ? new StringBuilder(rowHtml[i]) : DecorateEntryForPreview(entry, i);

                    rect.Append(entryView);
                }

            }
            else//启动新版本导入商品选择
            {
                // With import parameters, the first-pass rows are not shown; ViewHtml builds rows
                // from the database match instead.
                rect.Append(ViewHtml(UploadedEntryList));
            }

            // These writes come after ViewHtml, so the stored ErrorItem and EntryStatusDict
            // include every status ViewHtml set.
            this.SessionExt().Set(ENTRY_LIST_SESS_ID, UploadedEntryList);
            this.SessionExt().Set("ErrorItem", ErrorItem);
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, EntryStatusDict);
            // Splitting on "</tr>" drops that tag from each piece, so it is appended back. Only
            // pieces marked data-status='skip' reach the error table, and because bd holds
            // first-pass rows only, the error table reflects DecorateEntryForPreview output in
            // both modes.
            foreach (string k in bd.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string tr = k;
                if (tr.Contains("data-status='skip'"))
                {
                    // Removing the icon's opening part and its closing "'></i>" leaves the title
                    // text in the cell. For example, "<i class='imdeleteIco' title='X'></i>"
                    // becomes "X", so the skip reason shows as plain text.
                    tr = tr.Replace("<i class='imdeleteIco' title='", "");
                    tr = tr.Replace("'></i>", "");
                    ErrorMessageList.AppendFormat("{0}</tr>", tr);
                }
            }


            rect.Append("</table>");
            // errorDataHtml holds bare rows without a table wrapper, while the returned preview is
            // a complete table.
            errorDataHtml = ErrorMessageList.ToString();
            return rect.ToString();

        }

        #region 新商品导入模式

        private string ViewHtml(List<string> UploadedEntryList)
        {
            // ImportParam must hold at least seven comma-separated parts. Indices 0 to 5 go to
            // GetItemCheckImportList as strings and index 6 as a number.
            string[] NewImportParam = ImportParam.ToString().Split(',');
            //先更新临时表在进行筛选
            StringBuilder sbr = new StringBuilder();
            for (int j = 0; j < UploadedEntryList.Count; j++)
            {
                string entry = RetrievePkFromEntry(UploadedEntryList[j]);
                // FlowId is j + 1, one-based, and Barcode is stored empty. Single quotes in the
                // key are doubled so each key stays inside its SQL string literal, and a null key
                // is inserted as an empty string.
                sbr.Append(" insert into TempImportItem(FlowId,Id,Barcode) values(" + (j + 1) + ",'" + (entry ?? "").Replace("'", "''") + "',''); ");
            }
            ItemLoader.CreateTempTable(sbr.ToString());
            #region append
            // pattern1 writes the row number and status icon cells with rowspan {0}, so a
            // duplicate group can share them across its candidate rows. pattern2 writes the item
            // cells, and {5} is the id that the label points at.
            string pattern1 = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>";

            string pattern2 = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            #endregion

            StringBuilder bd = new StringBuilder();
            // The loop reads FlowId, the uploaded key (Id), the matched ItemId and its fields,
            // Counts and Iscontinue from each row. It treats Counts as the number of consecutive
            // rows that belong to the same FlowId.
            DataTable dt = ItemLoader.GetItemCheckImportList(BaseUtil.VarToStr(NewImportParam[0]), Sess.User.ID, Sess.User.OperBranchId, BaseUtil.VarToStr(NewImportParam[1]), BaseUtil.VarToStr(NewImportParam[2]), BaseUtil.VarToStr(NewImportParam[3]), BaseUtil.VarToStr(NewImportParam[4]), BaseUtil.VarToStr(NewImportParam[5]), BaseUtil.VarToFloat(NewImportParam[6]));

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Subtracting one turns FlowId back into an index into UploadedEntryList and
                // EntryStatusDict. For example, FlowId 3 gives index 2, which is shown as row
                // number 3.
                int flowid = BaseUtil.VarToInt(dt.Rows[i]["FlowId"].ToString()) - 1;
                string entry = BaseUtil.VarToStr(dt.Rows[i]["Id"].ToString());
                string Id = BaseUtil.VarToStr(dt.Rows[i]["ItemId"].ToString());
                string Name = BaseUtil.VarToStr(dt.Rows[i]["name"].ToString());
                string Barcode = BaseUtil.VarToStr(dt.Rows[i]["barcode"].ToString());
                string thirdPartyId = BaseUtil.VarToStr(dt.Rows[i]["thirdPartyId"].ToString());
                int Count = BaseUtil.VarToInt(dt.Rows[i]["Counts"].ToString());
                string htmlEntry = HttpUtility.HtmlEncode(entry);
                string htmlId = HttpUtility.HtmlEncode(Id);
                string htmlName = HttpUtility.HtmlEncode(Name);
                string htmlBarcode = HttpUtility.HtmlEncode(Barcode);
                string htmlThirdPartyId = HttpUtility.HtmlEncode(thirdPartyId);
                string htmlMessage = HttpUtility.HtmlEncode(BaseUtil.VarToStr(dt.Rows[i]["Message"].ToString()));
                // With one match, Iscontinue "1" makes a skip row carrying the database Message.
                // Otherwise it makes a confirm row whose data-value is the matched item id.
                if (Count == 1 && Id != "")
                {
                    if (BaseUtil.VarToStr(dt.Rows[i]["Iscontinue"].ToString()) == "1")
                    {
                        bd.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", flowid));
                        bd.AppendFormat(pattern1, 1, flowid + 1, "imdeleteIco", htmlMessage);
                        // string.Format("", flowid) always yields an empty string, so the first
                        // item cell gets no radio button.
                        bd.AppendFormat(pattern2, string.Format("", flowid), htmlId, htmlName, htmlBarcode, htmlThirdPartyId, "");
                        // Indexer assignment replaces any status already held for this index.
                        EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.NoShow, "", "");
                    }
                    else
                    {
                        bd.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", flowid, htmlId));
                        bd.AppendFormat(pattern1, 1, flowid + 1, "imPonfirmIco", "状态正常，可以导入。");
                        bd.AppendFormat(pattern2, string.Format("", flowid), htmlId, htmlName, htmlBarcode, htmlThirdPartyId, "");
                        EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.Confirmed, Id, Barcode);
                    }
                    bd.Append(RetrieveEmptyCols(UploadedEntryList[flowid]));
                    bd.Append("</tr>");
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = " ";//状态可通过是否存在行来判断，此处暂不使用
                    // The uploaded key is stored with a leading single quote.
                    dr["ItemId"] = "'" + entry;
                    ErrorItem.Rows.Add(dr);

                }
                else if (Count > 1 && Id != "")
                {
                    // With several matches, rows i to i + Count - 1 are treated as one group.
                    // Candidates whose Iscontinue is "1" are left out, and c counts the ones that
                    // remain.
                    StringBuilder rect = new StringBuilder();
                    rect.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", flowid));
                    rect.AppendFormat(pattern1, Count, flowid + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                    int c = 0;
                    string oneId = Id, oneName = Name, oneBarcode = Barcode, oneThirdPartyId = thirdPartyId;
                    for (int n = i; n < i + Count; n++)
                    {
                        if (BaseUtil.VarToStr(dt.Rows[n]["Iscontinue"].ToString()) == "1")
                        {
                            continue;
                        }
                        string Idp = dt.Rows[n]["ItemId"].ToString();
                        string Namep = dt.Rows[n]["name"].ToString();
                        string Barcodep = dt.Rows[n]["barcode"].ToString();
                        string thirdPartyIdp = dt.Rows[n]["thirdPartyId"].ToString();
                        oneId = Idp; oneName = Namep; oneBarcode = Barcodep; oneThirdPartyId = thirdPartyIdp;

                        // Radio ids are r_flowid_c, and every radio in a group shares the name
                        // row_flowid, so only one can be picked per uploaded entry. The click
                        // handler gets the item id JavaScript-escaped and then HTML-encoded.
                        string radioName = string.Format("r_{0}_{1}", flowid, c);
                        // The first kept candidate fills the row already opened with
                        // data-status='duplicate'; each later one opens a plain row that carries
                        // only the row index.
                        if (c > 0)
                        {
                            rect.Append(string.Format("<tr data-row-index='{0}'>", flowid));
                        }
                        rect.AppendFormat(pattern2, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", radioName, flowid, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Idp))), HttpUtility.HtmlEncode(Idp), HttpUtility.HtmlEncode(Namep), HttpUtility.HtmlEncode(Barcodep), HttpUtility.HtmlEncode(thirdPartyIdp), radioName);
                        rect.Append(RetrieveEmptyCols(UploadedEntryList[flowid]));
                        rect.Append("</tr>");
                        c++;
                    }
                    // Duplicate is set first; the two checks below replace it when zero or one
                    // candidate remained.
                    EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.Duplicate, "", "");
                    // If every candidate was excluded, the whole group collapses to one skip row
                    // that uses the first row's Message.
                    if (c == 0)
                    {
                        rect = new StringBuilder();
                        rect.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", flowid));
                        rect.AppendFormat(pattern1, 1, flowid + 1, "imdeleteIco", htmlMessage);
                        rect.AppendFormat(pattern2, string.Format("", flowid), htmlId, htmlName, htmlBarcode, htmlThirdPartyId, "");
                        EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.NoShow, "", "");
                        rect.Append(RetrieveEmptyCols(UploadedEntryList[flowid]));
                        rect.Append("</tr>");
                    }
                    // With exactly one candidate left, the group becomes a confirm row for it. For
                    // example, Count 3 with two rows flagged Iscontinue gives c = 1, and the
                    // remaining row's values, kept in oneId and the like, are confirmed.
                    if (c == 1)
                    {
                        rect = new StringBuilder();
                        rect.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", flowid, HttpUtility.HtmlEncode(oneId)));
                        rect.AppendFormat(pattern1, 1, flowid + 1, "imPonfirmIco", "状态正常，可以导入。");
                        rect.AppendFormat(pattern2, string.Format("", flowid), HttpUtility.HtmlEncode(oneId), HttpUtility.HtmlEncode(oneName), HttpUtility.HtmlEncode(oneBarcode), HttpUtility.HtmlEncode(oneThirdPartyId), "");
                        EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.Confirmed, oneId, oneBarcode);
                        rect.Append(RetrieveEmptyCols(UploadedEntryList[flowid]));
                        rect.Append("</tr>");
                    }
                    bd.Append(rect.ToString());
                    // This jumps past the rest of the group so the loop's increment lands on the
                    // next FlowId. For example, i = 4 and Count = 3 set i to 6, and the loop moves
                    // on to 7.
                    i = i + Count - 1;
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = " ";//状态可通过是否存在行来判断，此处暂不使用
                    dr["ItemId"] = "'" + entry;
                    ErrorItem.Rows.Add(dr);
                }
                else
                {//导入时自动跳过的数据在此处理
                    // An empty ItemId, or a Count below 1, marks the entry NotExisted.
                    EntryStatusDict[flowid] = new ItemEntryStatus(flowid, EntryStatus.NotExisted, "", "");
                    bd.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", flowid));
                    // Keys of length 13 or 18 get a different skip message from other unmatched
                    // keys. In both cases the raw key is shown in the item id cell.
                    if (entry.Length == 13 || entry.Length == 18)
                    {
                        bd.AppendFormat(pattern1, 1, flowid + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                    }
                    else
                    {
                        bd.AppendFormat(pattern1, 1, flowid + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                    }
                    bd.AppendFormat(pattern2, htmlEntry, "", "", "", "", "");
                    bd.Append(RetrieveEmptyCols(UploadedEntryList[flowid]));
                    bd.Append("</tr>");
                    DataRow dr = ErrorItem.NewRow();
                    // Only unmatched entries get a non-blank Status, so it tells them apart from
                    // matched ones.
                    dr["Status"] = "不存在";
                    dr["ItemId"] = "'" + entry;
                    ErrorItem.Rows.Add(dr);
                }
            }
            return bd.ToString();
        }
        #endregion

        /// <summary>
        /// The header has six fixed columns plus one per EditColList entry, and the same row heads
        /// both the preview and the error table.
        /// </summary>
        private string RetrieveTitleRow()
        {
            StringBuilder bd = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='110px'>商品编号</th>
        <th width='110px'>商品名称</th>
        <th width='110px'>国际条码</th>
        <th width='110px'>第三方编码</th>");

            foreach (PelmeRa.Web.Models.EditCols item in this.EditColList)
            {
                bd.AppendFormat("<th width='auto'>{0}</th>", item.title);
            }
            return bd.ToString();
        }



        /// <summary>
        /// A null or empty entry yields an empty builder and adds nothing; any other entry is built
        /// into a row by RetrieveRowIndicator.
        /// </summary>
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }
            else
            {
                return RetrieveRowIndicator(entry, rowIndex);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes EntryStatusDict under the session key PreviewUploadedFile uses, replacing the
        /// stored value.
        /// </summary>
        private void ReBindEntryStatusDict()
        {
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, EntryStatusDict);
        }

        #endregion

        #endregion

    }
}
