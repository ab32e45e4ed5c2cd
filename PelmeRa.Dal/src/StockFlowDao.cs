/*
 * Works out month boundaries for stock analysis from StockFlow and the monthly summary table
 * ItemJxcMonthsum. GetItemJxcMonthsumMinMonth compares the latest summarised month with the
 * earliest flow after the flow id stored in SysSetting and returns the earlier one. It falls back
 * to GetStockFlowMinMonth when no summary exists.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Linq;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class StockFlowDao : BaseDao
    {
        public void InsertFromReceivingNote(string id)
        {
            
        }
        /// <summary>
        /// 获得流水账的最早月份
        /// </summary>
        /// <returns></returns>
        public string GetStockFlowMinMonth(string FlowId = "0")
        {
            // Earliest OperDate among flows with a FlowId above the given one; the default "0"
            // covers every flow with a positive id. Returned as text through BaseUtil.VarToStr.
            string strSqlt = "select MIN(OperDate) from StockFlow where FlowId > @FlowId";
            return BaseUtil.VarToStr(Context.GetScalar(strSqlt, new SqlParameter[] { new SqlParameter("@FlowId", FlowId ?? "") }));
        }

        /// <summary>
        /// 是否更新计算上个月。
        /// </summary>
        /// <param name="accountMonth">月份条件</param>
        /// <returns></returns>
        public bool GetItemJxcMonthsumPrevMonth(string accountMonth)
        {
            // Returns false only when the month has no summary rows but does have stock flow;
            // every other combination returns true.
            int strCon = 0, strFlow = 0;
            string strSqlt = "select COUNT(*) from ItemJxcMonthsum where AccountMonth=@AccountMonth ";
            strCon = BaseUtil.VarToInt(Context.GetScalar(strSqlt, new SqlParameter[] { new SqlParameter("@AccountMonth", accountMonth ?? "") }));
            // accountMonth is a year-and-month value, so appending '01' gives the first day of the
            // month. The window runs up to, not including, the first of the next month, and the
            // strict > also skips a flow stamped exactly at midnight on the first.
            strSqlt = "select COUNT(*) from stockflow where OperDate > @AccountMonth + '01' and OperDate < DATEADD(MONTH,1,@AccountMonth + '01')";
            strFlow = BaseUtil.VarToInt(Context.GetScalar(strSqlt, new SqlParameter[] { new SqlParameter("@AccountMonth", accountMonth ?? "") }));
            if (strCon == 0 && strFlow > 0)
            {
                return false; //更新上个月。
            }
            return true;//不更新上个月
        }
        /// <summary>
        /// 获得期初账套月份数据
        /// </summary>
        /// <returns></returns>
        public DateTime GetItemJxcMonthsumMinMonth()
        {
            // The latest summary month is formed by appending '01' to AccountMonth. When the
            // converted result equals DateTime.MinValue, the earliest flow date from
            // GetStockFlowMinMonth is used instead.
            string strSqlt = "select MAX(cast(AccountMonth +'01' as datetime)) from ItemJxcMonthsum";
            DateTime monthCon = BaseUtil.VarToDate(Context.GetScalar(strSqlt));
            if (monthCon == DateTime.MinValue)
            {
                monthCon = BaseUtil.VarToDate(GetStockFlowMinMonth());
            }
            // Earliest flow after the id stored under setting Analysis_StockFlowId. Without one
            // the current time is used, so the summary month is returned unless it lies later.
            strSqlt = "select MIN(OperDate) from StockFlow where FlowId >(select top 1 convert(int,value) from SysSetting where Id='Analysis_StockFlowId')";
            DateTime monthFlow = BaseUtil.VarToDate(Context.GetScalar(strSqlt));
            if (monthFlow == DateTime.MinValue)
            {
                monthFlow = DateTime.Now;
            }
            if (monthCon > monthFlow)
            { return monthFlow; }
            return monthCon;
        }
    }
}
