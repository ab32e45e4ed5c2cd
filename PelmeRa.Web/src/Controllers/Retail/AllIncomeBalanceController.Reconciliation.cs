/*
 * Saves the rows of an income and payment reconciliation grid posted as a dynamic JSON payload.
 * Each detail row still marked "未对账" is handed to RetailBiz.Proxy.SavePayAndCheckAccountFlow,
 * tagged with the session user's ID and the request's SaveType.
 */
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 收支对账Controller
    /// </summary>
    public partial class AllIncomeBalanceController : BasePageController
    {


        /// <summary>
        /// 收支对账保存
        /// </summary>
        [HttpPost]
        public void SaveData(dynamic obj)
        {
            // A null payload saves nothing and returns without error.
            if (obj != null)
            {
                // These locals are reused across iterations; every qualifying row overwrites them
                // all before the save call.
                string tBranchId = "";
                string tOperId = "";
                string tDate = "";
                string tPayWayId = "";
                string tCoinId = "";
                decimal dDepositAmt = 0;
                decimal dFactAmt = 0;
                decimal dFactCardCount = 0;
                decimal dDiffAmt = 0;
                string tMemo = "";
                string tCheckDate = "";
                string FBRId = Sess.User.ID;
                decimal dNonBusinessAmt = 0m;
                string tSaveType = obj.SaveType.ToString();

                for (int i = 0; i < obj.SaveDate.Count; i++)
                {
                    // tCheckDate carries forward. A row with an empty Date reuses the last
                    // non-empty Date seen, even one from a skipped row. For example, if row 0 has
                    // Date "A" and row 1 has "", row 1 is saved with "A".
                    if (!string.IsNullOrEmpty(obj.SaveDate[i].Date.Value))
                    {
                        tCheckDate = obj.SaveDate[i].Date.Value.ToString();
                    }
                    // 只保存未对账的明细行，合计行跳过
                    if (obj.SaveDate[i].CheckAccountFlag.Value != null && obj.SaveDate[i].CheckAccountFlag.Value.ToString() == "未对账" && obj.SaveDate[i].ControlInfo.Value.ToString() != "sum")
                    {
                        // The row's date comes from DateHidden, not Date.
                        tBranchId = obj.SaveDate[i].BranchId.Value.ToString();
                        tOperId = obj.SaveDate[i].OperId.Value.ToString();
                        tDate = obj.SaveDate[i].DateHidden.Value.ToString();
                        tPayWayId = obj.SaveDate[i].PayWayId.Value.ToString();
                        tCoinId = obj.SaveDate[i].CoinId.Value.ToString();
                        // An empty amount becomes 0. Non-numeric text makes decimal.Parse throw,
                        // which stops the loop after earlier rows were already passed to the save
                        // call.
                        dDepositAmt = obj.SaveDate[i].DepositAmt.Value.ToString() == "" ? 0 : decimal.Parse(obj.SaveDate[i].DepositAmt.Value.ToString());
                        dFactAmt = obj.SaveDate[i].FactAmt.Value.ToString() == "" ? 0 : decimal.Parse(obj.SaveDate[i].FactAmt.Value.ToString());
                        dFactCardCount = obj.SaveDate[i].FactCardCount.Value.ToString() == "" ? 0 : decimal.Parse(obj.SaveDate[i].FactCardCount.Value.ToString());
                        dDiffAmt = obj.SaveDate[i].DiffAmt.Value.ToString() == "" ? 0 : decimal.Parse(obj.SaveDate[i].DiffAmt.Value.ToString());
                        tMemo = obj.SaveDate[i].Memo.Value.ToString();
                        dNonBusinessAmt = obj.SaveDate[i].NonBusinessAmt.Value.ToString() == "" ? 0 : decimal.Parse(obj.SaveDate[i].NonBusinessAmt.Value.ToString());

                        // One save call is made per qualifying row.
                        RetailBiz.Proxy.SavePayAndCheckAccountFlow(tBranchId, tOperId, tDate, tPayWayId, tCoinId, dDepositAmt, dFactAmt, dFactCardCount, dDiffAmt, tMemo, FBRId, tSaveType, tCheckDate, dNonBusinessAmt);
                    }
                }
            }
        }

    }
}
