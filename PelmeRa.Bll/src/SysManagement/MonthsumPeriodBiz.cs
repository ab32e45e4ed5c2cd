/*
 * Checks whether an accounting month is already taken by another period record. It also asks
 * StockFlowDao for the earliest monthly-summary month and for whether last month's summary exists.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    public class MonthsumPeriodBiz : EntityBiz<MonthsumPeriodBiz, MonthsumPeriod>
    {
        #region 判断该会计月是否已被占用
        public virtual bool IsExistMonthsumPeriod(int id, string accountMonth)
        {
            accountMonth = BaseUtil.VarToStr(accountMonth);
            MonthsumPeriod model = Session.SearchBy<MonthsumPeriod>("AccountMonth", accountMonth);
            // True only when the month belongs to a record whose FlowId is positive and differs
            // from id. A month held by FlowId 7 gives false for id 7 and true for id 3.
            if (model != null && BaseUtil.VarToFloat(model.FlowId) > 0 && !BaseUtil.Dequal(BaseUtil.VarToFloat(model.FlowId), BaseUtil.VarToFloat(id), 4))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 获取最小的会计月份
        public virtual DateTime GetItemJxcMonthMinMonth()
        {
            return Get<StockFlowDao>().GetItemJxcMonthsumMinMonth();
        }

        #endregion

        #region 判断 上月月结
        public virtual bool IsExistJxcMonthsumPrevMonth()
        {
            string currentMonthArray = "";
            DateTime curentDateTime = DateTime.Now;
            // AddMonths(-1) rolls the year over, so in January the yyyyMM string names December of
            // the previous year.
            curentDateTime = curentDateTime.AddMonths(-1);
            currentMonthArray = curentDateTime.ToString("yyyyMM");
            return Get<StockFlowDao>().GetItemJxcMonthsumPrevMonth(currentMonthArray);
        }
        #endregion
    }
}
