/*
 * Holds two unrelated static helpers: a broadcast that records a message as a row in POSTrancing,
 * and a set of static fields holding auto-purchase query conditions and result tables.
 * SendMsgToAll deletes any row with the same TranType and then inserts it again with the
 * database's current time, so each message keeps one row carrying its latest timestamp. The static
 * fields are shared by every request in the application.
 */
using System;
using System.Linq;
using System.Text;
using PelmeRa.Bll;
using PelmeRa.Model;
using System.Data;

namespace PelmeRa.Web
{
    #region 广播服务
    public static class FleckServer
    {
        public static void SendMsgToAll(string Msg)
        {
            // Any failure from the database call is caught and dropped, so callers never see an
            // error.
            try
            {
                // Null becomes an empty string, and single quotes are doubled so the message sits
                // inside the SQL string literals.
                string safeMsg = (Msg ?? "").Replace("'", "''");
                DataBiz<MiscBiz>.Proxy.ExecuteSQL(new StringBuilder("delete from POSTrancing where TranType='" + safeMsg + "';insert into POSTrancing(TranType,OperDate) values ('" + safeMsg + "',getdate());"));
            }
            catch
            { }
        }
    }
    #endregion
    #region 自动采购条件
    /// <summary>
    /// SaleNumBeginDate starts null while the other string fields start empty.
    /// </summary>
    public class GlobalAutoPurchase
    {
        public static string SheetType = "";//补货类型 总店->门店补货/门店->总店补货
        public static string SelectWay = "";//查询方式 门店按商品查询/商品按门店查询
        public static string BranchIdStr = "";//门店Id集合
        public static string SupplierIdStr = "";//供应商Id
        public static string ItemIdStr = "";//商品Id集合
        public static string ItemClsIdStr = "";//商品类别Id集合
        public static string SaleNumBeginDate;
        public static string SaleNumEndDate = "";
        public static string SaleDateType = "";
        public static string LatelyDaysNum = "";
        public static string HistorySaleNumBeginDate = "";
        public static string HistorySaleNumEndDate = "";
        public static string HistorySaleType = "";
        public static string DayAvgStarDate = "";
        public static string DayAvgEndDate = "";
        public static DataTable GridDate;
        public static DataTable ZPGridDate;
    }
    #endregion
}
