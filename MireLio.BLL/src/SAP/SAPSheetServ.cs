/*
 * Wraps Db calls for SAP document data: deliveries by time with a returned outtime, stock
 * quantities for one warehouse and item or for all of them, and sheet ids by type and date. Each
 * method stages its parameters on the shared Db before the call and returns the resulting DataSet.
 */
using System;
using Quanerel.Core;
using ElleRio;
using ElleRio.Sheet;
using System.Data;
namespace MireLio.BLL.SAP
{
    public class SAPSheetServ : BaseServ
    {
        public static DataSet GetDelivery(string time, out string outtime)
        {
            DataSet dt1 = null;
            try
            {

                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                // Unlike the BaseInfoServ readers this uses GetDateSet rather than
                // GetDateSetBySql, and dt1 starts as null instead of an empty DataSet.
                dt1 = Db.GetDateSet("GB_PRO_Delivery");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));


            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }

        public static DataSet GetStockQty(string wareHouseId, string itemId)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddStrP("WhsCode", wareHouseId);
                Db.AddStrP("ItemCode", itemId);
                dt1 = Db.GetDateSetBySql("GB_PRO_StockCount");
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        public static DataSet GetStock()
        {
            DataSet dt1 = new DataSet();
            try
            {
                dt1 = Db.GetDateSetBySql("GB_PRO_StockAllCount");
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        public static DataSet GetSheet(string sheetType, string operDate)
        {
            DataSet dt = null;
            try
            {
                Db.AddStrP("type", sheetType);
                // operDate is parsed straight to a date, without the DateUtil.Format round trip
                // applied to time elsewhere.
                Db.AddDateP("date", BaseUtil.VarToDate(operDate));
                dt = Db.GetDateSet("GB_PRO_POSSheetID");
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }
    }
}
