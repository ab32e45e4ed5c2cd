/*
 * Handles branch monthly sales plans: a duplicate check on branch and month, and a call that runs
 * the JxcMonthSum stored procedure through the session.
 */
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
	public class BranchMonthSalesPlanBiz : EntityBiz<BranchMonthSalesPlanBiz, BranchMonthSalesPlan>
	{
		/// <summary>
		/// 检查指定分店指定年月的计划是否已经存在
		/// </summary>
		/// <param name="id"></param>
		/// <param name="branchId"></param>
		/// <returns></returns>
		public virtual bool IsExistPlan(int id, string branchId, string monthYear)
		{
			branchId = branchId.VarToStr();
			monthYear = monthYear.VarToStr();

			BranchMonthSalesPlan model = Session.SearchBy<BranchMonthSalesPlan>("BranchId;MonthYear", branchId, monthYear);

			return model != null && model.FlowId.VarToFloat() > 0 && !model.FlowId.VarToFloat().Dequal(id.VarToFloat(), 4);
		}

        /// <summary>
        /// Fills the procedure object's AccountMonth and runs it; no result is read back.
        /// </summary>
        public virtual void JxcMonthSum(string accountMonth)
        {
            JxcMonthSum proc = new JxcMonthSum();
            proc.AccountMonth = accountMonth;
            Session.ExecProc(proc);
        }
	}
}
