/*
 * Turns a report-run request into rows, totals and column definitions for the client.
 * ExecReportView reads the report id, view id, sort text and grouping flag from the posted dynamic
 * object. It keeps the object in the controller's param field, sets conditionIsChange, loads the
 * view configuration and passes it to ExecShowView. ExecShowView asks GetViewTable for the data
 * and a total row count. Results no larger than PagedTotalCount are packed directly; larger ones
 * also have their data and grid stored in the ASP.NET cache. GetReportViews lists a report's views
 * for the current user, and GetParam maps a lookup dialog name to the filter object that dialog
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelmeRa.Model;
using PelmeRa.Model.Report;
using VellaVio.Web;
using GalvaVio.Web.Report;
using GalvaVio.Web;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using NPOI.HSSF.UserModel;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web;
using Newtonsoft.Json;
using PelmeRa.Web.Models;
using LanteTec.Model;
using System.Web.Http;
using ElleRio;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        #region 动态参数加载

        /// <summary>
        /// 根据对话框名称取得动态参数对象
        /// </summary>
        /// <param name="dialogName"></param>
        /// <returns></returns>
        private Object GetParam(String dialogName)
        {
            // Each dialog name yields an anonymous object whose property names and values form the
            // filter for that dialog. A name with no case here, or a case that returns null, gets
            // no filter. Several names share a result: "Branch" and "Branch_RT_0" both give
            // OrganID "RT" with OrganType "0".
            switch (dialogName)
            {
                case "ItemCls":
                    {
                        return null;
                    }
                case "Branch":
                    {
                        return new { OrganID = "RT", OrganType = "0" };
                    }
                case "Branch_YH":
                    {
                        return new { OrganID = "YH", OrganType = "0" };
                    }
                case "Branch_DS":
                    {
                        return new { OrganID = "DS", OrganType = "0" };
                    }
                case "Branch_AllowIOStock_OrganNo":
                    {
                        // Cases that read user take their values from the logged-in user at call
                        // time, so the same dialog name can give different filters for different
                        // users.
                        return new { OrganID = "AllowIOStock", OrganType = user.OrganNo };
                    }
                case "Branch_9_OperatorGrant":
                    {
                        return new { OrganID = "9", OrganType = "OperatorGrant" };
                    }
                case "Branch_Base_0":
                    {
                        return new { OrganID = "Base", OrganType = "0" };
                    }
                case "Branch_Base_1":
                    {
                        return new { OrganID = "Base", OrganType = "1" };
                    }
                case "Branch_Base_2":
                    {
                        return new { OrganID = "Base2", OrganType = "0" };
                    }
                case "Branch_RT_0":
                    {
                        return new { OrganID = "RT", OrganType = "0" };
                    }
                case "Branch_PA_0":
                    {
                        return new { OrganID = "PA", OrganType = "0" };
                    }
                case "Branch_DI_0":
                    {
                        return new { OrganID = "DI", OrganType = "0" };
                    }
                case "Branch_YH_0":
                    {
                        return new { OrganID = "YH", OrganType = "0" };
                    }
                case "Branch_Base1_1":
                    {
                        return new { OrganID = "Base1", OrganType = "0" };
                    }
                case "Branch_All_OrganNo":
                    {
                        return new { OrganID = "All", OrganType = user.OrganNo };
                    }
                case "Branch_Branch_OrganNo":
                    {
                        return new { OrganID = "Branch", OrganType = user.OrganNo };
                    }
                case "Branch_AllChildOrgan_OrganNo":
                    {
                        return new { OrganID = "AllChildOrgan", OrganType = user.OrganNo };
                    }
                case "Branch_AlliedShop_0":
                    {
                        return new { OrganID = "AlliedShop", OrganType = "0" };
                    }
                case "Branch_AlliedShop_1":
                    {
                        // This is the only branch case with a third property, OrganPrivate "1",
                        // set alongside OrganType "AS".
                        return new { OrganID = "AlliedShop", OrganType = "AS", OrganPrivate = "1" };
                    }


                case "BranchBase":
                    {
                        // OrganType is an empty string rather than null, so the returned object
                        // still carries the property.
                        return new { OrganType = "" };
                    }

                case "Item_PO":
                    {
                        return new { itemType = "PO" };
                    }

                case "ItemBranch":
                    {
                        return null;
                    }
                case "Item":
                    {
                        return new { itemType = "PS" };
                    }
                case "Item_PS":
                    {
                        return new { itemType = "PS" };
                    }

                case "Item_YH":
                    {
                        return new { itemType = "YH" };
                    }

                case "Item_BP":
                    {
                        return new { itemType = "BP" };
                    }

                case "Item_DI":
                    {
                        return new { itemType = "DI" };
                    }

                case "Item_OO":
                    {
                        return new { itemType = "OO" };
                    }

                case "Item_SO":
                    {
                        return new { itemType = "SO" };
                    }

                case "Item_PA":
                    {
                        return new { itemType = "PA" };
                    }
                case "Item_ALL":
                    {
                        return new { itemType = "ALL" };
                    }
                case "ItemBrand":
                    {
                        return null;
                    }
                case "Oper":
                    {
                        return null;
                    }
                case "Supervise":
                    {
                        return new { OperatorType = "Supervise" };
                    }
                case "Cashier":
                    {
                        return new { OperatorType = "Cashier" };
                    }
                case "ProcessMan":
                    {
                        return new { OperatorType = "ProcessMan" };
                    }
                case "BranchRegion":
                    {
                        return null;
                    }
                case "BranchCls":
                    {
                        return null;
                    }

                case "BranchCls_9":
                    {
                        return new { OrganID = "9" };
                    }

                case "Assistant":
                    {
                        return new { OperID = "", AuthID = "Salesman" };
                    }

                case "DCBranchName_DS_Dest":
                    {
                        return new { OrganID = "DS_Dest", OrganType = "1" };
                    }

                // All Supplier and Customer cases set the same three properties: SupplierType, the
                // user's ID as OperID and user.OrganNo as OrganNo. Only the type code differs
                // between them.
                case "Supplier_Base_ID_OrganNo":
                    {
                        return new { SupplierType = "Base", OperID = user.ID, OrganNo = user.OrganNo };
                    }

                case "SheetType_iOFlag":
                    {
                        return new { ReferDataType = "iOFlag" };
                    }

                case "Vip_0_2345":
                    {
                        // VipAtt holds the whole quoted, parenthesised list as one string, for
                        // example ('2','3','4','5'), not as a collection. VipState is "0" in all
                        // three Vip cases.
                        return new { VipState = "0", VipAtt = "('2','3','4','5')" };
                    }

                case "Vip_0_01245":
                    {
                        return new { VipState = "0", VipAtt = "('0','1','2','4','5')" };
                    }

                case "Vip_0_2":
                    {
                        return new { VipState = "0", VipAtt = "('2')" };
                    }

                case "VipCls":
                    {
                        return null;
                    }

                case "VipCls_Id":
                    {
                        // VipClsID is filled from the logged-in user's ID.
                        return new { VipClsID = user.ID };
                    }

                case "RechargeScheme":
                    {
                        return new { UseForVipCls = "" };
                    }
                case "Supplier_SY_ID_OrganNo":
                    {
                        return new { SupplierType = "SY", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_PS_ID_OrganNo":
                    {
                        return new { SupplierType = "PS", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_NS_ID_OrganNo":
                    {
                        return new { SupplierType = "NS", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_CS_ID_OrganNo":
                    {
                        return new { SupplierType = "CS", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_SS_ID_OrganNo":
                    {
                        return new { SupplierType = "SS", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_PI_ID_OrganNo":
                    {
                        return new { SupplierType = "PI", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Supplier_PO_ID_OrganNo":
                    {
                        return new { SupplierType = "PO", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "SupplierRegion":
                    {
                        return null;
                    }
                case "Customer_CY_ID_OrganNo":
                    {
                        return new { SupplierType = "CY", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Customer_CF_ID_OrganNo":
                    {
                        return new { SupplierType = "CF", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Customer_CS_ID_OrganNo":
                    {
                        return new { SupplierType = "CS", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "Customer_SO_ID_OrganNo":
                    {
                        return new { SupplierType = "SO", OperID = user.ID, OrganNo = user.OrganNo };
                    }
                case "CustomerTrade":
                    {
                        return null;
                    }
                case "CustomerRegion":
                    {
                        return null;
                    }
                case "DepositItem":
                    {
                        return null;
                    }
                case "Salesman_OperBranchId":
                    {
                        return new { ShopId = user.OperBranchId };      //根据登录用户的门店信息找到可以维护的营业员例如某个地区的负责人选择营业员只可以选择自己管辖范围以内的营业员的营业员代码
                    }
                case "Salesman":
                    {
                        return null;
                    }
                case "Salesman_YH":
                    {
                        return new { ItemType = "YH" };
                    }
                case "BranchBase_DeliveryBranch_deliverynoteItemDetail":
                    {
                        // The two DeliveryBranch cases differ only by ColumnId. OrganId and
                        // OrganType are present in both but empty.
                        return new { OrganId = "", OrganType = "", OrganPrivate = "DeliveryBranch", ColumnId = "deliverynoteItemDetail" };
                    }
                case "BranchBase_DeliveryBranch":
                    {
                        return new { OrganId = "", OrganType = "", OrganPrivate = "DeliveryBranch" };
                    }

                case "GiftTicketClsInfo_ID":
                    {
                        return new { CardType = "", OrganNo = user.ID };
                    }
                case "GiftTicketActivity":
                    {
                        return null;

                    }
                case "VipGroup":
                    {
                        return null;

                    }
                case "VipVisitTheme":
                    {
                        return null;

                    }
                case "Department":
                    {
                        return null;
                    }
                case "VipRegion":
                    {
                        return null;
                    }
            }
            // Reached for any name not listed above, and gives the same null as the explicit null
            // cases.
            return null;
        }

        #endregion


        /// <summary>
        /// 选择报表后加载报表中所有可用视图（后台命名为市场分析），用户根据自己的需求来加载自己想要的从数据库导出来的报表
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <returns></returns>
        public List<object> GetReportViews(String sysReportId)
        {
            // The current user's ID is passed along, so the list of views returned depends on who
            // is logged in.
            return ReportDataUtil.GetReportViews(sysReportId, user.ID);
        }


        /// <summary>
       /// 运行报表按钮发起后台调用
        /// </summary>
        /// <param name="obj">选择查询的条件、页数、每页显示条数统计类型</param>
        /// <returns>查询出来的数据字符串</returns>
        [HttpPost]
        public Object ExecReportView(dynamic obj)
        {
            //得到sysReportId：
            string sysReportId = obj.SysReportId.Value;
            //将参数保存下来
            param = obj;
            //按传入的conditionIsChange设置是否切换分组统计，未传入则设置conditionIsChange = false:
            if (obj.conditionIsChange != null)
            {
                // When the request omits the flag, the else branch sets it to false explicitly
                // instead of leaving its previous value.
                conditionIsChange = obj.conditionIsChange;
            }
            else
            {
                conditionIsChange = false;
            }

            //初始化动态参数
            if (InitDynParams())
            {
                //得到传入的视图编号
                int viewId = Convert.ToInt32(obj.viewId.Value);
                // A view id with no configuration gives null here, which ends in the exception
                // below rather than a null result.
                var config = ReportDataUtil.GetViewConfig(viewId);
                //配置不为空是设置配置的OrderBys
                if (config != null)
                {
                    //处理排序条件
                    string orderBy = obj.OrderBy != null ? obj.OrderBy.Value : "";
                    if (!string.IsNullOrEmpty(orderBy))
                    {
                        // Every space in the sort text becomes "=", so "Amount desc" becomes
                        // "Amount=desc". An empty or missing OrderBy leaves the configured
                        // OrderBys unchanged.
                        config.OrderBys = orderBy.Replace(" ", "=");
                    }
                    //取出报表数据和表头部
                    Object html = ExecShowView(config, viewId, sysReportId);
                    // ExecShowView returns either a string, which is passed back as is, or an
                    // ExportData. Any other result becomes null through the as cast.
                    if (html is string)
                    {
                        return html;
                    }
                    return html as ExportData;
                }
                throw new Exception("未找到对应的视图配置");
            }
            return null;
        }

        private Boolean InitDynParams()
        {
            // Returns true unconditionally, so ExecReportView always goes on to read the view id
            // and load the view configuration.
            return true;
        }

        /// <summary>
        /// Chooses between the direct path and the cached path by comparing the row count from
        /// GetViewTable with PagedTotalCount. GetViewTable may return a DataTable whose DataSet
        /// holds rows in table 0 and totals in table 1, or a string. In the cached path, that
        /// string holds the data query text and the totals text joined by "&amp;&amp;&amp;".
        /// </summary>
        private Object ExecShowView(GalvaVio.Web.ReportViewConfig config, int viewId, string sysReportId)
        {
            //取得数据总行数
            int totalcount = -1;
            //获取数据表表格：
            Object viewTable = GetViewTable(config, false, out totalcount, sysReportId);
            //判断数据库ViewTable的所有行数是否不超过限制行数
            if ((viewTable == null) || (totalcount <= PagedTotalCount))
            {
                // In the direct path, a string from GetViewTable goes back to the caller
                // unchanged, and no grid is built.
                if (viewTable is string)
                {
                    return viewTable;
                }
                // The last argument is false here and true in the cached path; it is the only
                // difference in how the two paths create the grid.
                var gv = CreateReportView(config, viewId, sysReportId, false);
                ReportData rd = new ReportData();
                // A null viewTable skips this block, so the result carries columns but an empty
                // ReportData.
                if (viewTable is DataTable)
                {
                    // The table must belong to a DataSet with at least two tables: table 0 holds
                    // the rows and table 1 the totals.
                    System.Data.DataSet ds = (viewTable as DataTable).DataSet;
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];
                    // TotalCount is the number of rows in table 0, not the totalcount reported by
                    // GetViewTable.
                    rd.TotalCount = dt1.Rows.Count;
                    rd.DataList = dt1;
                    rd.TotalData = dt2;
                }
                // The JSON round trip copies the grid's columns into ExportColumn objects by
                // matching property names. This path exports all Columns and keeps the original
                // column name casing.
                return new ExportData()
                {
                    Columns = JsonConvert.DeserializeObject<List<ExportColumn>>(JsonConvert.SerializeObject(gv.Columns)),
                    ReportData = rd
                };
            }
            else
            {
                // Reached only when viewTable is not null and totalcount is greater than
                // PagedTotalCount.
                var gv = CreateReportView(config, viewId, sysReportId, true);
                gv.UseFooterFree = true;//配置显示应该合计显示统计值
                // The key prefix takes a number from SysUtil.GetAppAutoIncID, and the "_Data" and
                // "_Grid" entries below share that prefix.
                var cacheKey = "CacheView" + SysUtil.GetAppAutoIncID();
                string totaldiy = null;
                if (!(viewTable is DataTable))
                {
                    // A string result is split on "&&&" with empty parts dropped, so "A&&&B" gives
                    // data text A and totals text B. viewTable is then replaced by A, so the cache
                    // holds only the data part.
                    var viewTables = (viewTable as string).Split(new[] { "&&&" }, StringSplitOptions.RemoveEmptyEntries);
                    viewTable = viewTables[0];
                    totaldiy = viewTables[1];
                }
                // DateTime.MaxValue means no absolute expiry, so each entry lasts until 20 minutes
                // pass without it being accessed, unless the cache evicts it first.
                System.Web.HttpContext.Current.Cache.Insert(cacheKey + "_Data", viewTable, null, DateTime.MaxValue, TimeSpan.FromMinutes(20));
                System.Web.HttpContext.Current.Cache.Insert(cacheKey + "_Grid", gv, null, DateTime.MaxValue, TimeSpan.FromMinutes(20));

                // Totals text that is empty or "NULL", as from "A&&&NULL", leaves the grid totals
                // unset. Otherwise the totals query result is handed to the grid.
                if (!String.IsNullOrEmpty(totaldiy) && totaldiy != "NULL")
                {
                    gv.SetTotal(ReportDataUtil.GetCustomReportData(totaldiy));
                }

                ReportData rd = new ReportData();
                // Reads the DataSet the same way as the direct path, but lowercases the column
                // names of both tables.
                if (viewTable is DataTable)
                {
                    System.Data.DataSet ds = (viewTable as DataTable).DataSet;
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];
                    rd.TotalCount = dt1.Rows.Count;
                    rd.DataList = DataTableUtil.ColumnNameConvertToLower(dt1);
                    rd.TotalData = DataTableUtil.ColumnNameConvertToLower(dt2);
                }
                else
                {
                    // A SQL result is read here: its rows, and its totals unless that part is "NULL".
                    rd.DataList = DataTableUtil.ColumnNameConvertToLower(ReportDataUtil.GetCustomReportData(viewTable as string));
                    // TotalCount here counts the rows returned by the data query, not the
                    // totalcount from GetViewTable.
                    rd.TotalCount = rd.DataList.Rows.Count;
                    // The totals text is run again here to fill TotalData, separately from the
                    // SetTotal call above, under the same "NULL" rule.
                    if (!String.IsNullOrEmpty(totaldiy) && totaldiy != "NULL")
                        rd.TotalData = DataTableUtil.ColumnNameConvertToLower(ReportDataUtil.GetCustomReportData(totaldiy));
                }
                // Unlike the direct path, only the grid's VisibleColumns are exported.
                return new ExportData()
                {
                    Columns = JsonConvert.DeserializeObject<List<ExportColumn>>(JsonConvert.SerializeObject(gv.VisibleColumns)),
                    ReportData = rd
                };
                
            }
        }
    }
}
