/*
 * Reads master-data DataSets for brands, categories, units, goods, customers, customer prices,
 * goods series and logistics companies, each keyed by a time value, and reports sync errors
 * through UpdateDateOnError. Every Get method stages its input on the static Db inherited from
 * BaseServ in a fixed order: add the time date, add the outtime output, run the named call, then
 * read outtime back, so the output is only read after the call has run. The methods differ only in
 * the call name they pass. UpdateDateOnError hands a key list to one of two error calls, chosen by
 * table name.
 */
using System;
using Quanerel.Core;
using ElleRio.Sheet;
using ElleRio;
using System.Data;
namespace MireLio.BLL.SAP
{
    public class BaseInfoServ : BaseServ
    {
        #region 与SAP的同步
        /// <summary>
        /// 获取品牌
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetItemBrand(string time, out string outtime)
        {

            DataSet dt1 = new DataSet();
            try
            {

                // The string is parsed to a date, formatted with DateUtil.Format and parsed again,
                // so the date sent as time keeps only what that format keeps; it is added before
                // the call runs, the order all these methods keep.
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                // outtime is only an output slot here; its value is read through GetOutPValue
                // after the call, converted to a date and formatted like the input.
                Db.AddDatePOut("outtime");
                // The call name is the only thing that sets this method apart; the other Get
                // methods repeat these steps with their own name.
                dt1 = Db.GetDateSetBySql("GB_PRO_CommBrand");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                // Any failure in parameter setup, the call or the date conversion reaches the
                // caller, and outtime is then left unassigned, which C# accepts because this catch
                // always throws.
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取分类
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetItemCls(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                // Same steps as GetItemBrand, run against the category call.
                dt1 = Db.GetDateSetBySql("GB_PRO_CommCategory");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取单位
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetUnit(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                // Units come through the packing-unit call with the same time in and outtime out.
                dt1 = Db.GetDateSetBySql("GB_PRO_PackingUnit");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取商品
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetItem(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                dt1 = Db.GetDateSetBySql("GB_PRO_CommArchives");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取客户
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetCustomer(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                dt1 = Db.GetDateSetBySql("GB_PRO_CustomeFile");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取客户价格
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetCustomerPrice(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                dt1 = Db.GetDateSetBySql("GB_PRO_CustPrice");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取商品系列
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DataSet GetCommSeries(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                dt1 = Db.GetDateSetBySql("GB_PRO_CommSeries");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }
        /// <summary>
        /// 获取物流公司
        /// </summary>
        /// <param name="time"></param>
        /// <param name="outtime"></param>
        /// <returns></returns>
        public static DataSet GetLogisticsCompany(string time, out string outtime)
        {
            DataSet dt1 = new DataSet();
            try
            {
                Db.AddDateP("time", BaseUtil.VarToDate(DateUtil.Format(BaseUtil.VarToDate(time))));
                Db.AddDatePOut("outtime");
                // Logistics companies use the same pattern; outtime is formatted by
                // DateUtil.Format just as in the other readers.
                dt1 = Db.GetDateSetBySql("GB_PRO_CommLogistic");
                //传出数据
                outtime = DateUtil.Format(BaseUtil.VarToDate(Db.GetOutPValue("outtime")));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt1;
        }

        #endregion

        /// <summary>
        /// Reports failed keys through an error call and resets errorKeys once that call returns;
        /// because errorKeys is passed by ref, an exception leaves the caller's value as it was.
        /// </summary>
        public static void UpdateDateOnError(string TableName, string Keys, ref string errorKeys)
        {
            try
            {
                // Keys goes in whole as the Id parameter in both branches, so any separators
                // inside it are passed through unchanged.
                Db.AddStrP("Id", Keys);
                // The comparison ignores case, so "Comm_CommDelivery" also takes the else branch;
                // a null TableName throws here, after Id has already been added.
                if (TableName.ToLower() != "comm_commdelivery")
                {
                    Db.AddStrP("Table", TableName);
                    Db.ExecByOracle("GB_PRO_Error");
                }
                else
                {
                    // This branch calls GB_PRO_Error1 with Id alone; only the general error call
                    // also receives the table name.
                    Db.ExecByOracle("GB_PRO_Error1");
                }
                errorKeys = "";
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
