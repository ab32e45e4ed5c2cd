/*
 * Saves the relation-column choice for one report. Each posted column is matched by MapKey against
 * the report's saved setup rows: matched rows get their total flag synced, and unmatched ones are
 * inserted as new setup rows. Saved relation rows that were not posted are then deleted, unless a
 * calculated column's SqlExpr still names them; those kept names are reported back in the message.
 * The saved rows are read once before any change, so both passes work on that first snapshot.
 * GetCondiInfo supplies a default condition code for new rows, and GetPropVisible maps price and
 * cost property names to the current user's hide flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Bll;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System.Web.Http;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        /// <summary>
        /// 保存关系字段
        /// </summary>
        /// <param name="obj">obj格式：{sysReportId:'',relationCols:[{ColName:'',MapKey:'',ColWidth:'',Desc:'',DisplayFlag:true,Align:0}]}</param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult SaveRelationCol(dynamic obj)
        {
            // Status is set to 1 only on the success path; on an exception only Msg is filled.
            ObjResult objResult = new ObjResult();
            try
            {
                string sysReportId = obj.sysReportId;
                List<BaseColMapping> baseCols = obj.relationCols.ToObject<List<BaseColMapping>>();
                // Each single quote in the id is doubled before it goes into the SQL filter, and a
                // null id becomes an empty string. This list is not reloaded after the inserts
                // below, so the second pass sees only rows that existed before this call, and two
                // posted entries with the same new MapKey are each inserted.
                List<SysReportSetup> allcols = ReportSetupBiz.Proxy.ListByParams(new EntityParams() { OrderBy = "SortNo", SqlFilter = string.Format(" a.SysReportId='{0}' ", (sysReportId ?? "").Replace("'", "''")) });
                foreach (BaseColMapping colmodel in baseCols)
                {
                    bool ifIncreased = true;
                    foreach (SysReportSetup l in allcols)
                    {
                        // There is no break after a match, so every saved row with this ColumnCode
                        // is synced.
                        if (colmodel.MapKey == l.ColumnCode)
                        {
                            ifIncreased = false;
                            // Only the exact value "Sum" counts as a shown total. For example, a
                            // row holding "Avg" is left alone when ShowTotal is false, but is
                            // rewritten to "Sum" when ShowTotal is true.
                            bool b = (l.AggregateFunc == "Sum");
                            if (colmodel.ShowTotal != b)
                            {
                                l.AggregateFunc = colmodel.ShowTotal ? "Sum" : "none";
                                SysReportSetupBiz.Proxy.Update(l);
                            }
                        }
                    }
                    if (ifIncreased == true)
                    {
                        // Only decimal columns get a format, and other types keep an empty one.
                        // The name checks run in order and the last hit wins, so a name containing
                        // both 价 and 额 uses the amount precision, giving "f2" when that precision
                        // is 2.
                        string fs = "";
                        if (colmodel.DbType == "decimal")
                        {
                            if (colmodel.ColName.IndexOf("量") >= 0)
                            {
                                fs = "f" + Sess.User.SystemQuantityPrecision;
                            }
                            if (colmodel.ColName.IndexOf("价") >= 0)
                            {
                                fs = "f" + Sess.User.SystemPricePrecision;
                            }
                            if (colmodel.ColName.IndexOf("额") >= 0)
                            {
                                fs = "f" + Sess.User.SystemAmountPrecision;
                            }
                        }
                        // New rows get SortNo 9999, so they sort after lower-numbered columns in
                        // the SortNo-ordered list. ColumnCode equals MapKey, so the next save
                        // matches them in the loop above.
                        SysReportSetup model = new SysReportSetup()
                        {
                            IsCalc = false,
                            ParentPrimaryKey = colmodel.ParentPrimaryKey,
                            PrimaryKey = colmodel.primaryKey,
                            MapKey = colmodel.MapKey,
                            ColumnCode = colmodel.MapKey,
                            ColumnHeader = colmodel.ColName,
                            SysReportId = sysReportId,
                            SortNo = 9999,
                            DbType = colmodel.DbType,
                            Width = "80px",
                            AggregateFunc = colmodel.ShowTotal ? "Sum" : "none",
                            ColumnDesc = colmodel.ColName,
                            Alignment = "0",
                            DisplayFlag = true,
                            PrintFlag = true,
                            DefaultValue = "",
                            FooterText = "",
                            FormatString = fs,
                            X = "",
                            Y = "",
                            Height = "",
                            Color = "",
                            Font = "",
                            Fontsize = ""
                        };
                        // A posted EnumeSql takes precedence; otherwise the MapKey lookup may
                        // yield an empty string for keys it does not list.
                        if (!string.IsNullOrEmpty(colmodel.EnumeSql))
                            model.CondiInfo = colmodel.EnumeSql;
                        else
                            model.CondiInfo = GetCondiInfo(model.MapKey);
                        SysReportSetupBiz.Proxy.Insert(model);
                    }
                }
                //判断计算列是否引用
                string opreator = "+-*/()";
                // token and strLengh are reset for each expression below, but colname is not, so
                // it collects the descriptions of every kept column across the whole loop.
                string token = "";
                int strLengh = 0;
                string colname = "";
                // Only rows with a PrimaryKey are relation columns that this pass may delete.
                foreach (SysReportSetup col in allcols.Where(a=>!string.IsNullOrEmpty(a.PrimaryKey)))
                {
                    bool ifIncrease = true;
                    foreach (BaseColMapping b in baseCols)
                    {
                        // A saved column is kept if a chosen column has its MapKey, the same match
                        // that skips the insert above.
                        if (b.MapKey == col.ColumnCode)
                        {
                            ifIncrease = false;
                        }
                    }
                    if (ifIncrease == true)//非基础列
                    {
                        bool ifDel = false;
                        // Each calculated expression is split into tokens at any of + - * / ( ),
                        // and each token is compared to "a." plus the column code. For
                        // "a.Qty*a.Price", the '*' closes "a.Qty" and the last character closes
                        // "a.Price", so both Qty and Price count as referenced. Spaces stay in
                        // tokens, so "a.Qty * 2" yields "a.Qty " and does not match.
                        foreach (SysReportSetup c in allcols.Where(a => !string.IsNullOrEmpty(a.SqlExpr)))
                        {
                            token = "";
                            strLengh = 0;
                            string strsql = c.SqlExpr;
                            for(int i=0;i<strsql.Length;i++)
                            {
                                char cha = strsql[i];
                                ++strLengh;
                                if (opreator.IndexOf(cha) >= 0)
                                {//包含运算符
                                    if (token == "a." + col.ColumnCode)
                                    {
                                        colname += col.ColumnDesc + "、";
                                        ifDel = true;
                                        break;
                                    }
                                    else
                                    {
                                        token = "";
                                    }
                                }
                                else
                                {
                                    // strLengh counts the characters read so far, so it equals the
                                    // expression length only on the last character, which has no
                                    // following operator to close the token.
                                    if (strLengh == c.SqlExpr.Length)
                                    {//最后一位
                                        token += cha.ToString();
                                        if (token == "a." + col.ColumnCode)
                                        {
                                            colname += col.ColumnDesc + "、";
                                            ifDel = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        token += cha.ToString();
                                    }
                                }
                            }
                            // One referencing expression is enough to keep the column, so the scan
                            // stops there.
                            if (ifDel == true)
                                break;
                        }
                        if (ifDel == false)
                        {
                            // Only relation rows that were neither posted nor referenced by any
                            // expression reach this delete.
                            SysReportSetupBiz.Proxy.DelRelationCol(col);
                        }
                    }
                }
                // Drops the trailing "、" and wraps the list, so "数量、单价、" becomes "【数量、单价】".
                if (colname != "")
                    colname = "【" + colname.Substring(0, colname.Length-1) + "】";
                // Status is 1 even when some columns were kept; the message then asks the user to
                // first delete the calculated columns that reference them.
                objResult.Status = 1;
                if (colname != "")
                    objResult.Msg = colname + "被引用，请先删除对应计算列！";
                
                return objResult;
            }
            catch (Exception ex)
            {
                // Updates, inserts and deletes made before the exception are not undone by this
                // method.
                objResult.Msg = ex.Message;
                return objResult;
            }
        }
        /// <summary>
        /// Returns false for a cost, stock-amount or profit property when the user hides cost
        /// prices, and for sales or delivery price under their own hide flags. Any other name,
        /// including null, is visible.
        /// </summary>
        public bool GetPropVisible(string propName)
        {
            if (propName == "CostPrice")
                return !Sess.User.HideCostPriceFlag;
            else if (propName == "StockAmt")
                return !Sess.User.HideCostPriceFlag;
            else if (propName == "CostAmt")
                return !Sess.User.HideCostPriceFlag;
            else if (propName == "Profit")
                return !Sess.User.HideCostPriceFlag;
            else if (propName == "ProfitRate")
                return !Sess.User.HideCostPriceFlag;
            else if (propName == "SalesPrice")
                return !Sess.User.HideSalesPriceFlag;
            else if (propName == "DeliveryPrice")
                return !Sess.User.HideDeliveryPriceFlag;
            else
                return true;
        }
        /// <summary>
        /// Maps a relation column's MapKey to the condition code stored in CondiInfo of a new setup
        /// row; any key not listed returns an empty string.
        /// </summary>
        private static string GetCondiInfo(string MapKey)
        {
            switch (MapKey)
            {
                case "ItemClsId":
                    return "ItemCls";
                case "BranchId":
                    return "Branch";
                case "ItemId":
                    return "Item_PA";
                case "ItemBrandId":
                    return "ItemBrand";
                case "OperatorId":
                    return "Oper";
                case "BranchRegionId":
                    return "BranchRegion";
                case "BranchClsId":
                    return "BranchCls";
                case "AssistantId":
                    return "Assistant";
                case "DCBranchId":
                    return "DCBranchName_DS_Dest";
                case "SysSheetTemplateSheetType":
                    return "SheetType_iOFlag";
                case "VipId":
                    return "Vip_0_01245";
                case "VipClsId":
                    return "VipCls";
                case "RechargeSchemeId":
                    return "RechargeScheme";
                case "SupplierId":
                    return "Supplier_PO_ID_OrganNo";
                case "SupplierRegionId":
                    return "SupplierRegion";
                case "CustomerId":
                    return "Customer_SO_ID_OrganNo";
                case "CustomerTradeId":
                    return "CustomerTrade";
                case "CustomerRegionId":
                    return "CustomerRegion";
                case "DepositItemId":
                    return "DepositItem";
                case "GiftTicketClsId":
                    return "GiftTicketClsInfo_ID";
                case "VipGroupId":
                    return "VipGroup";
                case "DepartmentId":
                    return "Department";
                default:
                    return "";
            }
        }
    }
}
