/*
 * Processes pending staged recharge returns. Execute fetches the rows from GetRechargeStagingLimit
 * and, if there are any, calls ExecRechargeStagingExec as an automatic run with empty operator
 * ids. That method handles every row with IsLimit false first and every row with IsLimit true
 * second, whatever their order in the list. For each valid row it loads the member and the linked
 * recharge and passes them to UpdateRechargeStaging with the matching flag.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Web.ScheduleJob
{
    public class RechargeStagingLimitJob : IJob
    {
        public void Execute(IJobExecutionContext context)
        {
            var values = EntityBiz<RechargeSchemeBiz, RechargeScheme>.Proxy.GetRechargeStagingLimit();
            // A null or empty result ends the run before any setting is read.
            if (values == null || values.Count < 1)
                return;
            string exMsg = "";
            ExecRechargeStagingExec(values, false, "", "", ref exMsg);
        }
        /// <summary>
        /// 处理分期返还
        /// </summary>
        /// <param name="list"></param>
        /// <param name="isHandFlag"></param>
        /// <returns></returns>
        public static void ExecRechargeStagingExec(List<RechargeStagingLimitFlow> list, bool isHandFlag, string OperId, string OperBranchId, ref string exMsg)
        {
            // The Sms_AllowSend_Flag setting value is passed through to each UpdateRechargeStaging
            // call; it stays "0" when the setting is missing.
            var smsAllowSend = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKeyS("Sms_AllowSend_Flag");
            string kmMallSendFlag = "0";
            if (smsAllowSend != null)
            {
                kmMallSendFlag = smsAllowSend.Value;
            }
            // exMsg is cleared, and each skipped or failed row then appends a comma and a message,
            // e.g. ",V1找不到会员" for member V1 not found, so a clean run leaves it empty.
            exMsg = "";
            var unlimitedRows = list.Where(x => !x.IsLimit).ToList();
            if (unlimitedRows != null && unlimitedRows.Count > 0)
            {
                foreach (var staging in unlimitedRows)
                {
                    string vipId = ZalvoRa.Core.BaseUtil.VarToStr(staging.VipId, "").Trim();
                    // A blank member id or an amount of zero or less is reported and skipped
                    // without a database call.
                    if (string.IsNullOrEmpty(vipId) || staging.PresentStagingAmount <= 0)
                    {
                        exMsg += "," + vipId + "会员卡号为空或赠送金额等于0";
                        LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员：" + vipId + "分期返还异常：会员号为空或赠送金额等于0"));
                        continue;
                    }

                    // Each row has its own try, so one row's exception is logged and the loop goes
                    // on with the next row.
                    try
                    {
                        var vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(vipId);
                        if (vip == null || string.IsNullOrEmpty(vip.Id))
                        {
                            exMsg += "," + vipId + "找不到会员";
                            LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员：" + vipId + "分期返还异常：找不到会员"));
                            continue;
                        }
                        VipRecharge recharge = null;
                        // Without a RechargeId, the recharge passed on is null.
                        if (!string.IsNullOrEmpty(staging.RechargeId))
                        {
                            recharge = EntityBiz<VipRechargeBiz, VipRecharge>.Proxy.Load(staging.RechargeId);
                        }

                        // false matches IsLimit for this group; the second loop passes true.
                        EntityBiz<RechargeSchemeBiz, RechargeScheme>.Proxy.UpdateRechargeStaging(vip, staging, recharge, false, isHandFlag, OperId, OperBranchId, kmMallSendFlag);
                    }
                    catch (Exception ex)
                    {
                        exMsg += "," + vipId + "返还异常详见日志";
                        LogConfig.LogHelper.SetErrorLogAsync(ex);
                    }
                }
            }

            // The second pass repeats the same checks; only the log texts and the true flag
            // differ.
            var limitedRows = list.Where(x => x.IsLimit).ToList();
            if (limitedRows != null && limitedRows.Count > 0)
            {
                foreach (var staging in limitedRows)
                {
                    string vipId = ZalvoRa.Core.BaseUtil.VarToStr(staging.VipId, "").Trim();
                    if (string.IsNullOrEmpty(vipId) || staging.PresentStagingAmount <= 0)
                    {
                        exMsg += "," + vipId + "会员卡号为空或赠送金额等于0";
                        LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员：" + vipId + "分期返还专项异常：会员号为空或赠送金额等于0"));

                        continue;
                    }

                    try
                    {
                        var vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(vipId);
                        if (vip == null || string.IsNullOrEmpty(vip.Id))
                        {
                            exMsg += "," + vipId + "找不到会员";
                            LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员：" + vipId + "分期返还专项异常：找不到会员"));
                            continue;
                        }
                        VipRecharge recharge = null;
                        if (!string.IsNullOrEmpty(staging.RechargeId))
                        {
                            recharge = EntityBiz<VipRechargeBiz, VipRecharge>.Proxy.Load(staging.RechargeId);
                        }
                        EntityBiz<RechargeSchemeBiz, RechargeScheme>.Proxy.UpdateRechargeStaging(vip, staging, recharge, true, isHandFlag, OperId, OperBranchId, kmMallSendFlag);
                    }
                    catch (Exception ex)
                    {
                        exMsg += "," + vipId + "返还专项异常详见日志";
                        LogConfig.LogHelper.SetErrorLogAsync(ex);
                    }
                }
            }
        }
    }
}
