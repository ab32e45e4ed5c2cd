/*
 * Backs the stock combine/split sheet page: it supplies list-page defaults, turns posted query
 * criteria into a SQL filter fragment, fills defaults on new sheets, and validates, prices and
 * approves sheets. OnNewEntity stamps operator data, OnValidate checks the sheet and OnSaveEntity
 * then derives the header price, amount and tax rate from the detail lines. OnApprove reloads the
 * stored sheet by id and repeats stock checks before calling CombineSplitBiz.Proxy.Approve.
 * ItemIdIdNext builds the detail lines for a chosen parent item from its combine definition,
 * pricing each child by cost or by a retail-price share of the parent's cost.
 */
using System;
using System.Linq;
using System.Web.Http;
using LanteTec.Model;
using GalvaVio.Web;
using VellaVio.Web;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// Sheet controller for CombineSplit entities; the base SheetPageController calls the overrides
    /// below.
    /// </summary>
    public class CombineSplitController : SheetPageController<CombineSplit>
    {
        /// <summary>
        /// Returns the fixed function id string for this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0807";
        }

        /// <summary>
        /// Gives the list page the signed-in user's configured begin and end query dates as its
        /// initial range.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string beginDate = user.SheetQueryDaysBegin;
            string endDate = user.SheetQueryDaysEnd;

            return new { beginDate, endDate };
        }

        /// <summary>
        /// Starts from a condition true for every row, so null criteria return the fragment
        /// unchanged and every sheet matches.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string szFilter = " 1=1 ";

            if (obj != null)
            {
                string dtBgn = "";
                string dtEnd = "";
                // Known keys are matched exactly and case-sensitively; each one adds its own
                // condition and skips the generic handling below.
                foreach (KeyValuePair<string, JToken> p in (JObject)obj)
                {
                    if (p.Key == "OperDateFrom")
                    {
                        dtBgn = p.Value.ToString();
                        continue;
                    }
                    if (p.Key == "OperDateTo")
                    {
                        dtEnd = p.Value.ToString();
                        continue;
                    }
                    if (p.Key == "BranchId")
                    {
                        SqlUtil.AndQSame(ref szFilter, "a.BranchId", p.Value.VarToStr());
                        continue;
                    }
                    if (p.Key == "CombineSplitFlag")
                    {
                        SqlUtil.AndQSame(ref szFilter, "a.CombineSplitFlag", p.Value.VarToStr());
                        continue;
                    }
                    if (p.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref szFilter, "a.OperId", p.Value.VarToStr());
                        continue;
                    }
                    if (p.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref szFilter, "a.ApproveFlag", p.Value.VarToStr());
                        continue;
                    }
                    if (p.Key == "Barcode")
                    {
                        // Barcode is the only criterion filtered on alias f rather than a, and it
                        // uses a like match instead of equality.
                        SqlUtil.AndQDoubleLike(ref szFilter, "f.Barcode", p.Value.VarToStr());
                        continue;
                    }

                    // Any other key is matched to a public CombineSplit property ignoring case;
                    // keys with no such property are dropped, so unknown criteria never reach the
                    // SQL.
                    PropertyInfo column = typeof(CombineSplit).GetProperty(p.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (column == null)
                    {
                        continue;
                    }

                    // The property's declared name, not the posted key, is used as the column, so
                    // "memo" becomes a.Memo.
                    SqlUtil.AndQDoubleLike(ref szFilter, "a." + column.Name, p.Value.VarToStr());
                }

                // Missing dates widen the range: no OperDateFrom means 2000-01-01, and no
                // OperDateTo means ten years after today.
                DateTime dtBgnVal = string.IsNullOrEmpty(dtBgn) ? "2000-01-01".VarToDate() : dtBgn.VarToDate();
                DateTime dtEndVal = string.IsNullOrEmpty(dtEnd) ? DateTime.Today.AddYears(10) : dtEnd.VarToDate();

                // The date range is added whenever criteria were posted, even if neither date key
                // was present.
                SqlUtil.AndQSmallDate(ref szFilter, "a.operDate", dtBgnVal.ToString("yyyy-MM-dd"), dtEndVal.ToString("yyyy-MM-dd"));
            }

            return szFilter;
        }

        /// <summary>
        /// Tells the edit page whether the current user must have cost prices hidden.
        /// </summary>
        protected override object OnLoadPage(CombineSplit entity)
        {
            return new { HideCostPriceFlag = Sess.User.HideCostPriceFlag };
        }

        // 确保新建记录时能设置默认值
        protected override void OnNewEntity(CombineSplit entity)
        {
            // Flag "0" and the user's default branch are set only on new sheets; DefaultBranch is
            // a packed key/value string split into id and name.
            if (entity.IsNewEntity)
            {
                entity.CombineSplitFlag = "0";
                if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                    entity.BranchName = Sess.User.DefaultBranch.DecodeValueAsStr();
                }
            }

            // Operator id, name, branch and date are overwritten on every call, new or existing
            // sheet.
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }

        protected override void OnLoadEntity(CombineSplit entity)
        {
        }

        /// <summary>
        /// Result starts as Error; each failed check returns at once with its message, and only
        /// reaching the end sets Ok.
        /// </summary>
        protected override ObjResult OnValidate(CombineSplit entity)
        {
            ObjResult rt = new ObjResult { Status = (int)Status.Error, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rt.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return rt;
            }

            // A sheet with no detail lines is rejected before any item lookup.
            if (entity.Details.Count <= 0)
            {
                rt.Msg = "单据明细不能为空。";
                return rt;
            }
            if (entity.ActualQty.VarToFloat() <= 0)
            {
                rt.Msg = "数量必须大于0！";
                return rt;
            }

            //获取拆分商品单位信息
            Item item = ItemBiz.Proxy.Load(entity.ItemId);
            if (item != null)
            {
                //非计重商品的数量只能输入整数
                string pattern = "^\\d*$";  //整数

                // When ValuationFlag is "0" the quantity's string form must be digits only: 3
                // passes, while 2.5 fails on the dot.
                if (item.ValuationFlag == "0")
                {
                    if (!Regex.IsMatch(entity.ActualQty.ToString(), pattern))
                    {
                        rt.Msg = "非计重商品数量只能输入整数！";
                        return rt;
                    }
                }

                //拆分的父商品是有库存商品，且全局设置为负库存只允许审核“已过账”的单据
                if (entity.CombineSplitFlag == "1" && item.StockFlag)
                {
                    // The setting is looked up by the item's class and the sheet's branch; only
                    // values "1" and "2" run the stock check here.
                    string negativeSet = MiscBiz.Proxy.GetStockNegative(item.ItemClsId, entity.BranchId, "");
                    if (negativeSet == "1" || negativeSet == "2")
                    {
                        List<ItemIdAndQty> itemList = new List<ItemIdAndQty>();
                        // The parent and the sheet quantity are sent as a one-entry list encoded
                        // under the root "IList".
                        ItemIdAndQty itemIdAndQty = new ItemIdAndQty { ItemId = item.Id, ActualQty = entity.ActualQty.VarToFloat() };
                        itemList.Add(itemIdAndQty);

                        string szListTemp = itemList.EncodeParamsAddRoot("IList");
                        int errorState = 0;
                        string columnNames = "";
                        if (MiscBiz.Proxy.GetNoStockFlag(entity.BranchId, item.Id, szListTemp, ref errorState, ref columnNames))
                        {
                            rt.Msg = string.Format("父商品[{0}]{1}拆分后库存量为负数。", item.Id, item.Name);
                        }
                    }
                }
            }
            else
            {
                rt.Msg = "父商品不存在！";
                return rt;
            }

            rt.Status = (int)Status.Ok;
            return rt;
        }

        // 确保所有组件数据已绑定到对象
        protected override void OnSaveEntity(CombineSplit entity)
        {
            // Only new sheets get a generated "SC" number from the operator's organ, so saving an
            // existing sheet keeps its id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("SC", Sess.User.OrganNo); // 产生新的单据编号
                entity.Type = "SC"; // 产生系统固定单据
            }

            // 保存前处理
            // 计算表头金额合计
            entity.ActualPrice = entity.Details.Sum(p => p.ActualPrice * p.Factor);
            entity.Amount = entity.ActualPrice * entity.ActualQty;

            //从商品档案里获取税率，根据组合拆分标志确定是“进项”or“销项”税率进行赋值。
            if (entity.CombineSplitFlag == "0")
            {
                entity.TaxRate = ItemBiz.Proxy.GetTaxRateByItemId(entity.ItemId); //取的是”进项“税率
            }
            else
            {
                entity.TaxRate = ItemBiz.Proxy.GetSalesTaxRateByItemId(entity.ItemId);  //取的是”销项“税率
            }
        }

        /// <summary>
        /// Works from the stored sheet loaded by id, not from posted data, so checks see what was
        /// saved.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult rt = new ObjResult { Status = (int)Status.Error, Msg = "" };

            CombineSplit saleCombine = CombineSplitBiz.Proxy.Load(id);
            if (saleCombine == null || string.IsNullOrEmpty(saleCombine.Id))
            {
                rt.Msg = "单据不存在，审核失败。";
                return rt;
            }

            //获取组合拆分的父商品信息
            Item item = ItemBiz.Proxy.Load(saleCombine.ItemId);
            if (item != null)
            {
                //拆分的父商品是有库存商品且全局设置为负库存要先输入负库存密码，然后再对保存后的单据进行审核
                if (saleCombine.CombineSplitFlag == "1" && item.StockFlag)
                {
                    string negativeSet = MiscBiz.Proxy.GetStockNegative(item.ItemClsId, saleCombine.BranchId, "");
                    // Unlike OnValidate, only setting "2" blocks approval of a split, and a
                    // negative result returns the error.
                    if (negativeSet == "2")
                    {
                        List<ItemIdAndQty> itemList = new List<ItemIdAndQty>();
                        ItemIdAndQty itemIdAndQty = new ItemIdAndQty { ItemId = item.Id, ActualQty = saleCombine.ActualQty.VarToFloat() };
                        itemList.Add(itemIdAndQty);

                        string szListTemp = itemList.EncodeParamsAddRoot("IList");
                        int errorState = 0;
                        string columnNames = "";
                        if (MiscBiz.Proxy.GetNoStockFlag(saleCombine.BranchId, item.Id, szListTemp, ref errorState, ref columnNames))
                        {
                            rt.Msg = string.Format("父商品[{0}]{1}拆分后库存量为负数。", item.Id, item.Name);
                            return rt;
                        }
                    }
                }

                //判断子商品的库存量是否为负，如果为负，则不允许审核此单据
                if (saleCombine.CombineSplitFlag == "0")
                {
                    //根据商品编号进行分组判断
                    var q = saleCombine.Details.AsEnumerable().ToLookup(r => r.ItemId);

                    //循环所有明细表中的商品记录
                    foreach (var group in q)
                    {
                        // Each child goes through its own class's setting, so children in
                        // different classes can be treated differently.
                        Item itemChild = ItemBiz.Proxy.Load(group.Key);
                        if (itemChild.StockFlag)
                        {
                            string negativeSet = MiscBiz.Proxy.GetStockNegative(itemChild.ItemClsId, saleCombine.BranchId, "");
                            if (negativeSet == "2")
                            {
                                List<ItemIdAndQty> itemList = new List<ItemIdAndQty>();
                                // The list sent for every checked child holds all detail lines of
                                // the sheet, not only that child's lines.
                                foreach (CombineSplitEntry entry in saleCombine.Details)
                                {
                                    ItemIdAndQty itemIdAndQty = new ItemIdAndQty { ItemId = entry.ItemId.VarToStr(), ActualQty = entry.ActualQty.VarToFloat() };
                                    itemList.Add(itemIdAndQty);
                                }

                                string szListTemp = itemList.EncodeParamsAddRoot("IList");
                                int errorState = 0;
                                string columnNames = "";
                                if (MiscBiz.Proxy.GetNoStockFlag(saleCombine.BranchId, itemChild.Id, szListTemp, ref errorState, ref columnNames))
                                {
                                    rt.Msg = string.Format("子商品[{0}]{1}组合后库存量为负数。", itemChild.Id, itemChild.Name);
                                    return rt;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                rt.Msg = "父商品不存在！";
                return rt;
            }

            // 执行审核后处理
            CombineSplitBiz.Proxy.Approve(id, true, Sess.User.ID);

            rt.Status = (int)Status.Ok;
            return rt;
        }

        /// <summary>
        /// Builds a fresh, empty detail-shaped table with untyped columns on each call.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable picking = new DataTable();
            picking.Columns.Add("FlowId");
            picking.Columns.Add("ItemId");
            picking.Columns.Add("Barcode");
            picking.Columns.Add("ItemName");
            picking.Columns.Add("UnitId");
            picking.Columns.Add("UnitName");
            picking.Columns.Add("Size");		//规格
            picking.Columns.Add("Factor");
            picking.Columns.Add("ActualQty");
            picking.Columns.Add("ActualPrice");
            picking.Columns.Add("TaxRate");
            picking.Columns.Add("SubAmt");
            picking.Columns.Add("ShelfLife");	//保质期
            picking.Columns.Add("ProductionDate");	//生产日期
            picking.Columns.Add("ValidDate");		//有效期至
            picking.Columns.Add("StockQty");
            picking.Columns.Add("Memo");
            return picking;
        }

        /// <summary>
        /// Posted with the sheet header; returns a result, the unchanged header and newly built
        /// child lines for the chosen parent.
        /// </summary>
        [HttpPost]
        public object ItemIdIdNext(CombineSplit entity)
        {
            ObjResult rt = new ObjResult {Status = (int)Status.Error, Msg = ""};
            //组合拆分单明细表
            DataTable info = GetTable();

            // The parent id is taken from ItemId after DelBracket, and that form is used for every
            // lookup below.
            string szParentItemId = entity.ItemId.DelBracket();

            //1、获取组合商品的子商品
            EntityParams parmItemCombine = new EntityParams();
            // Values go through SqlUtil.GetSQLValue, and the definition must match both the parent
            // and the sheet's flag.
            parmItemCombine.SqlFilter = " a.ParentItemId = " + SqlUtil.GetSQLValue(szParentItemId) + " and a.CombineSplitFlag = " + SqlUtil.GetSQLValue(entity.CombineSplitFlag);

            List<ItemCombine> entitiesItemCombine = ItemCombineBiz.Proxy.ListByParams(parmItemCombine);
            List<ItemCombineEntry> items = new List<ItemCombineEntry>();
            if (entitiesItemCombine.Count > 0)
            {
                // When several combine definitions match, only the first one's details are used.
                items = ItemCombineBiz.Proxy.Load(entitiesItemCombine[0].Id).Details;
            }
            // No definition or an empty one fails with Error status before any line is built.
            if (items == null || items.Count <= 0)
            {
                rt.Msg = "请输入正确的组合拆分商品。";
                return rt;
            }

            //2、将子商品信息添加到组合拆分单据明细表中
            List<CombineSplitEntry> details = new List<CombineSplitEntry>();

            StringBuilder builder = new StringBuilder();
            foreach (ItemCombineEntry itemEntry in items)
            {
                CombineSplitEntry combineSplitEntry = new CombineSplitEntry();
                string szMsg;
                //根据子商品的编号，获取单位、条形码、规格、库存量等信息
                ItemProc itemChild = ItemBiz.Proxy.ItemByProc("SC", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null,
                    null, null, itemEntry.ItemId.Trim(), null, 0, out szMsg);

                if (!string.IsNullOrEmpty(szMsg) && szMsg != "")
                {
                    builder.Append(szMsg);
                }
                else
                {
                    combineSplitEntry.ItemId = itemChild.Id;
                    combineSplitEntry.Barcode = itemChild.Barcode;
                    combineSplitEntry.ItemName = itemChild.Name;
                    combineSplitEntry.UnitId = itemChild.UnitId;        //单位编号
                    combineSplitEntry.UnitName = itemChild.UnitName;    //单位名称
                    combineSplitEntry.Size = itemChild.Size;	        //规格
                    // Factor holds the per-parent child quantity from the definition; the sheet
                    // price sum in OnSaveEntity relies on it.
                    combineSplitEntry.Factor = combineSplitEntry.ActualQty = itemEntry.ItemQty;   //数量
                    //判断是否为新建记录以及是否没有点击显示明细按钮)
                    if (entity.IsNewEntity && entity.ActualQty.Dequal(0))
                    {
                        combineSplitEntry.ActualQty = 0;
                    }
                    else
                    {
                        combineSplitEntry.ActualQty = itemEntry.ItemQty;   //单据数量
                    }
                    //组合单：取成本价
                    if (entity.CombineSplitFlag == "0")
                    {
                        // Combine lines take the child's cost price but its sales tax rate.
                        combineSplitEntry.ActualPrice = itemChild.CostPrice;//单价（入参）
                        combineSplitEntry.TaxRate = itemChild.SalesTaxRate;  //税率
                    }
                    else //拆分单
                    {
                        //父商品的成本价，然后按照父子商品的售价比例分摊。	（成本*子商品零售价）/子商品零售价的总和
                        //获取当前组合商品信息
                        string szMsgPar;
                        // The parent and its full child list are reloaded on every loop pass, so
                        // costs grow with the child count.
                        ItemProc itemPar = ItemBiz.Proxy.ItemByProc("SC", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null,
                            null, null, szParentItemId, null, 0, out szMsgPar);

                        //获取该组合商品的子商品信息
                        DataTable dt = ItemCombineEntryBiz.Proxy.GetChildItems(szParentItemId);

                        //商品的总售价
                        double retailPriceTotal = 0;

                        // Total is the sum of each child's retail price times its definition
                        // quantity.
                        for (int c = 0; c < dt.Rows.Count; c++)
                        {
                            Item itemCost = ItemBiz.Proxy.Load(dt.Rows[c]["ItemId"].ToString());
                            double itemQty = dt.Rows[c]["ItemQty"].VarToFloat();
                            retailPriceTotal = retailPriceTotal.VarToFloat() + itemCost.RetailPrice * itemQty;
                        }
                        //当前子商品信息
                        Item childItem = ItemBiz.Proxy.Load(itemChild.Id);

                        // Parent cost 30 with children A (retail 10, qty 1) and B (retail 5, qty
                        // 2) gives total 20, so A costs 15 and B costs 7.5.
                        combineSplitEntry.ActualPrice = itemPar.CostPrice * childItem.RetailPrice / retailPriceTotal;   //当前商品单价.
                        combineSplitEntry.TaxRate = itemChild.PurchaseTaxRate; //税率
                    }

                    //判断是否为新建记录以及是否没有点击显示明细按钮)
                    if (entity.IsNewEntity && entity.ActualQty.Dequal(0))
                    {
                        combineSplitEntry.SubAmt = 0;   //小计
                    }
                    else
                    {
                        combineSplitEntry.SubAmt = combineSplitEntry.ActualQty * combineSplitEntry.ActualPrice;   //小计
                    }
                    combineSplitEntry.ShelfLife = itemChild.ShelfLife;	//保质期
                    combineSplitEntry.StockQty = itemChild.StockQty; //库存量
                    combineSplitEntry.Memo = "";

                    details.Add(combineSplitEntry);
                }
            }
            // Collected messages are returned joined with no separator, yet status still becomes
            // Ok, so the page gets partial lines plus a warning.
            if (builder.Length > 0)
            {
                rt.Msg = builder.ToString();
            }
            rt.Status = (int)Status.Ok;

            return new { rt, entity, details };
        }
    }
}
