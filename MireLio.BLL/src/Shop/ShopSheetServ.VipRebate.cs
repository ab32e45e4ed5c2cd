/*
 * Credits a paid member's shopping rebate to their stored-value card after a retail sale. Both
 * methods read the member's encrypted balance and the class PaidFlag, and only when the flag is
 * "1" call the Oracle procedure Rm_Pr_Approve_Retail_ShoppingRebate with a sheet id and the vip
 * id, reading back a rebate amount, rebate integral and final integral. When the rebate is
 * non-zero to four decimals, each decrypts the balance, adds the rebate rounded to two places,
 * re-encrypts it, updates the Vip row and inserts a VipCashFlow row of Type 11. The first method
 * reports results through ref parameters and clamps balances at zero. The second takes its sheet
 * id from the type argument and adds to PresentBalance in SQL. Both reuse the shared parameter
 * list on BaseServ.Db, so ClearParameters must run before each command's parameters are added.
 */
using System;
using System.Linq;
using Quanerel.Core;
using ElleRio.Sheet;
using System.Data;
using Newtonsoft.Json;
using LogConfig;
using BelneFen;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ:BaseServ
    { 
      #region   付费vip会员返利
        /// <summary>
        /// 返利 除yj
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isPos">收银界面购物返利false</param>
        /// <param name="isThrowError">是否返回错误不写日志</param> 
        public  static void VipCostReturnCash(RetailEntity entity, ref double RebateAmt, ref  double RebateIntegral, ref double  FinalAmt, ref double FinalIntegral,bool isPos=true , bool isThrowError = false)
        {
            // The statements run one at a time with no transaction in this method, so a failure
            // after the balance update keeps that update and skips the cash-flow insert.
            try
            {
                // With isPos false nothing runs, and every ref argument keeps the caller's value.
                // A null VipId passes this test, but the IsNullOrEmpty check below then skips the
                // lookup, so PaidFlag stays empty and nothing is credited.
                if (entity.VipId != ""&&isPos)//vip
                {
                    //原vip账户信息
                    string vipBalance = "";
                    // These stay empty unless exactly one row is found, and an empty PaidFlag
                    // means the member is treated as unpaid.
                    string VipPaidFlag = "";
                    string vipPaidTotalRebateAmt = "";
                    string vipPresentBalance = "";

                    //获取原vip账户信息
                    if (!string.IsNullOrEmpty(entity.VipId))
                    {
                        // The vip id goes into the query text through SqlUtil.GetSQLValue. Because
                        // of the left join, a Vip with no matching VipCls row still returns one
                        // row.
                        string sqlVipBalance = "select vip.EncryptBalance,VipCls.PaidFlag,vip.PaidTotalRebateAmt,vip.PresentBalance from Vip left join VipCls on vip.VipClsId=VipCls.Id where vip.Id=" + SqlUtil.GetSQLValue(entity.VipId);
                        System.Data.DataTable dTVipBalance = BaseServ.Db.GetDateSetByText(sqlVipBalance).Tables[0];

                        // Zero or several matching rows leave every value empty, so no rebate is
                        // processed.
                        if (dTVipBalance.Rows.Count == 1)
                        {
                            vipBalance = BaseUtil.VarToStr(dTVipBalance.Rows[0]["EncryptBalance"]);
                            VipPaidFlag = BaseUtil.VarToStr(dTVipBalance.Rows[0]["PaidFlag"]);
                            vipPaidTotalRebateAmt = BaseUtil.VarToStr(dTVipBalance.Rows[0]["PaidTotalRebateAmt"]);
                            vipPresentBalance = BaseUtil.VarToStr(dTVipBalance.Rows[0]["PresentBalance"]);
                        }
                    }

                    //获取付费会员
                    if (VipPaidFlag == "1")
                    {
                        //处理返利金额或积分
                        BaseServ.Db.ClearParameters();
                        //单据id、会员id、返利、剩余积分
                        BaseServ.Db.AddStrP("SheetId", entity.Id);
                        // The three outputs are declared as strings and converted with VarToFloat
                        // after the call.
                        BaseServ.Db.AddStrP("VipId", entity.VipId);
                        BaseServ.Db.AddStrPOut("ReturnRebateAmt");
                        BaseServ.Db.AddStrPOut("ReturnRebateIntegral");
                        BaseServ.Db.AddStrPOut("FinalIntegral");
                        // The procedure works out the rebate for this sheet and member. Its
                        // outputs are read back from the same shared parameter list before it is
                        // cleared again.
                        BaseServ.Db.ExecByOracle("Rm_Pr_Approve_Retail_ShoppingRebate");

                        string retRebateAmt = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("ReturnRebateAmt"));
                        string retRebateIntegral = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("ReturnRebateIntegral"));
                        string retFinalIntegrla = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("FinalIntegral"));

                        LogHelper.SetDebugLogAsync("付费会员购物返利过程");
                        //返利金额 
                        RebateAmt = BaseUtil.VarToFloat(retRebateAmt);
                        // Integral values are only handed back to the caller, and this method
                        // writes no points. FinalAmt is set only when the rebate is non-zero, so
                        // otherwise it keeps the caller's value.
                        RebateIntegral = BaseUtil.VarToFloat(retRebateIntegral);
                        FinalIntegral = BaseUtil.VarToFloat(retFinalIntegrla);
                        //如果返利为负数返利次数为0,则置为0
                        if (BaseUtil.Dequal(BaseUtil.VarToFloat(vipPaidTotalRebateAmt),0,4)&&BaseUtil.VarToFloat(RebateAmt) < 0)
                        {
                            // A negative rebate is dropped when the accumulated PaidTotalRebateAmt
                            // equals zero to four decimals. For example, a total of 0 and a rebate
                            // of -5 becomes 0, which then skips the balance update below.
                            RebateAmt = 0;
                        }

                        //修改余额和余额流水
                        if (!BaseUtil.Dequal(RebateAmt, 0, 4))
                        {
                            //请转属性为金额：解密 余额+返利
                            string encryptvipBalance = "";
                            // vipBalance now holds the plain amount and is reused at the clamp
                            // below.
                            vipBalance = StreamUtil.Decrypt(vipBalance, "12345679");
                            // Formatting with "f2" and parsing back rounds the sum to two
                            // decimals. For example, a balance of 50 and a rebate of 12.3 gives
                            // 62.30.
                            double vipBalances = BaseUtil.VarToFloat((BaseUtil.VarToFloat(vipBalance) + BaseUtil.VarToFloat(RebateAmt)).ToString("f2"));

                            //判断余额如果余额小于0 则置为0
                            if (vipBalances < 0)
                            {
                                // For example, a balance of 50 and a rebate of -80 gives -30, so
                                // the balance becomes 0 and RebateAmt becomes -50. The update and
                                // the flow row then record only what was actually removed.
                                vipBalances = 0;
                                //返利调整
                                RebateAmt = (-1.0*BaseUtil.VarToFloat(vipBalance));
                                encryptvipBalance = StreamUtil.Encrypt(vipBalances.ToString(), "12345679");
                            }

                            //会员赠送账户余额金额
                            double vipPresentBalanceValue = BaseUtil.VarToFloat((BaseUtil.VarToFloat(vipPresentBalance) + BaseUtil.VarToFloat(RebateAmt)).ToString("f2"));

                            // The present balance uses the possibly adjusted RebateAmt and is
                            // clamped on its own. For example, a present balance of 20 and a
                            // rebate of -50 gives 0.
                            if (vipPresentBalanceValue < 0)
                            {
                                vipPresentBalanceValue = 0;
                            }
                            //赠送金额加密
                            string vipPresentBalanceEncrypt = StreamUtil.Encrypt(vipPresentBalanceValue.ToString(), "12345679");

                            // The balance is re-encrypted on every path, so the stored
                            // EncryptBalance matches the plain Balance written with it.
                            encryptvipBalance= StreamUtil.Encrypt(vipBalances.ToString(), "12345679");

                            // Returns the new plain balance to the caller.
                            FinalAmt = vipBalances;

                            //修改余额
                            string sqlVipupdateBalance

                              = string.Format(" update vip set Balance='{0}',EncryptBalance='{1}',PresentBalance={3},RechargingAmt=RechargingAmt+{2} where Id=@VipId", vipBalances, encryptvipBalance, RebateAmt, vipPresentBalanceValue);

                            // The amounts are formatted into the SQL text, and only VipId is bound
                            // as a parameter. PresentBalance is set to the computed absolute
                            // value, while RechargingAmt is increased by RebateAmt.
                            BaseServ.Db.ClearParameters();
                            BaseServ.Db.AddStrP("VipId", entity.VipId);
                            BaseServ.Db.Exec(sqlVipupdateBalance, 30);
                            LogHelper.SetDebugLogAsync("付费会员购物返利修改会员卡余额" + entity.VipId + ":" + vipBalances.ToString());

                            //返利记录到会员账户
                            string sqlVipCustomAdd

                                = @"insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,DutyTime,PresentAmt,PresentAmtBalance)
                            values(@VipId,@AcqtualAmt,@PayAmt,@BalanceAmt,@Type,@OperId,@OperDate,@BranchId,@Memo,@SheetId,@DutyTime,@PresentAmt," + vipPresentBalanceValue + "); ";


                            // The shared parameter list is cleared again, so the VipId bound for
                            // the update is not carried into the insert.
                            BaseServ.Db.ClearParameters();
                            BaseServ.Db.AddStrP("VipId", BaseUtil.VarToStr(entity.VipId));
                            BaseServ.Db.AddStrP("AcqtualAmt", BaseUtil.VarToStr(RebateAmt));
                            BaseServ.Db.AddStrP("PayAmt", "0");
                            BaseServ.Db.AddFloatP("BalanceAmt", vipBalances);
                            // Both methods write Type "11" with the same memo for this kind of
                            // flow row.
                            BaseServ.Db.AddStrP("Type", "11");
                            BaseServ.Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                            BaseServ.Db.AddStrP("OperDate", BaseUtil.VarToStr(entity.OperDate));
                            BaseServ.Db.AddStrP("BranchId", entity.BranchId);
                            BaseServ.Db.AddStrP("Memo", "付费会员购物返利");
                            BaseServ.Db.AddStrP("SheetId", BaseUtil.VarToStr(entity.Id));
                            // DutyTime is stored as a date-only string.
                            BaseServ.Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));
                            // PresentAmt and AcqtualAmt both hold the final rebate.
                            // PresentAmtBalance is concatenated into the SQL text as the clamped
                            // present balance.
                            BaseServ.Db.AddStrP("PresentAmt", BaseUtil.VarToStr(RebateAmt));

                            BaseServ.Db.Exec(sqlVipCustomAdd, 30);
                            LogHelper.SetDebugLogAsync("付费会员购物返利写余额变更流水" + entity.VipId + ":" + vipBalances.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // With isThrowError set the caller handles the failure. Otherwise it is only
                // logged, and the ref values keep whatever was assigned before the exception.
                if (isThrowError)
                    throw ex;
                LogHelper.SetErrorLogAsync(ex);
            }
        }


        /// <summary>
        /// 微信支付完成  vip付费会员返利
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="type">0:收银；1：yj；</param>
        public static void WxVipCostReturnCash(RetailEntity entity,string type)
        {
            // Nothing is returned, and exceptions are always logged and never rethrown.
            try
            {
                // VipId is trimmed here, so a blank or whitespace id skips all work.
                if (BaseUtil.VarToStr(entity.VipId, "").Trim() != "")//vip
                {
                    string tempsheetid = "";
                    // Type "0" uses the sheet's own Id, and any other value uses VoucherId. The
                    // chosen id goes both to the procedure and to the flow row's SheetId.
                    if (type == "0")
                    {
                        tempsheetid = entity.Id;
                    }
                    else
                    {
                        tempsheetid = entity.VoucherId;
                    }
                    //原vip账户信息
                    string vipBalance = "";
                    string VipPaidFlag = "";

                    //获取原vip账户信息
                    if (!string.IsNullOrEmpty(entity.VipId))
                    {
                        // Only the balance and PaidFlag are read. This path therefore has no
                        // zero-total guard on negative rebates and no clamp of the balance or
                        // present balance.
                        string sqlVipBalance = "select vip.EncryptBalance,VipCls.PaidFlag from Vip left join VipCls on vip.VipClsId=VipCls.Id where vip.Id=" + SqlUtil.GetSQLValue(entity.VipId);
                        System.Data.DataTable dTVipBalance = BaseServ.Db.GetDateSetByText(sqlVipBalance).Tables[0];

                        if (dTVipBalance.Rows.Count == 1)
                        {
                            vipBalance = BaseUtil.VarToStr(dTVipBalance.Rows[0]["EncryptBalance"]);
                            VipPaidFlag = BaseUtil.VarToStr(dTVipBalance.Rows[0]["PaidFlag"]);
                        }
                    }

                    //获取付费会员
                    if (VipPaidFlag == "1")
                    {
                        //处理返利金额或积分
                        BaseServ.Db.ClearParameters();
                        //单据id、会员id、返利、剩余积分
                        BaseServ.Db.AddStrP("SheetId", tempsheetid);
                        BaseServ.Db.AddStrP("VipId", entity.VipId);
                        BaseServ.Db.AddStrPOut("ReturnRebateAmt");
                        BaseServ.Db.AddStrPOut("ReturnRebateIntegral");
                        BaseServ.Db.AddStrPOut("FinalIntegral");
                        // This is the same procedure as the POS path, called with the sheet id
                        // chosen above.
                        BaseServ.Db.ExecByOracle("Rm_Pr_Approve_Retail_ShoppingRebate");

                        string retRebateAmt = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("ReturnRebateAmt"));
                        string retRebateIntegral = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("ReturnRebateIntegral"));
                        string retFinalIntegrla = BaseUtil.VarToStr(BaseServ.Db.GetOutPValue("FinalIntegral"));

                        LogHelper.SetDebugLogAsync("付费会员购物返利过程");
                        //返利金额 
                        double RebateAmt = BaseUtil.VarToFloat(retRebateAmt);
                        // The integral outputs are read but not used after this point.
                        double RebateIntegral = BaseUtil.VarToFloat(retRebateIntegral);
                        double FinalIntegral = BaseUtil.VarToFloat(retFinalIntegrla);

                        //修改余额和余额流水
                        if (!BaseUtil.Dequal(RebateAmt, 0, 4))
                        {
                            //请转属性为金额：解密 余额+返利
                            string encryptvipBalance = "";
                            vipBalance = StreamUtil.Decrypt(vipBalance, "12345679");
                            // There is no clamp here, so a balance of 50 and a rebate of -80
                            // writes -30.
                            double vipBalances = BaseUtil.VarToFloat((BaseUtil.VarToFloat(vipBalance) + BaseUtil.VarToFloat(RebateAmt)).ToString("f2"));
                           
                            // PresentBalance is increased in SQL by RebateAmt, not set to a
                            // computed value, and RechargingAmt gets the same increase.
                            encryptvipBalance = StreamUtil.Encrypt(vipBalances.ToString(), "12345679");
                            //修改余额和记录余额变更流水  且加赠送账户变更流水  赠送账户余额变更
                            string sqlVipupdateBalance
                          = string.Format(" update vip set Balance='{0}',EncryptBalance='{1}',PresentBalance=PresentBalance+{2},RechargingAmt=RechargingAmt+{2} where Id=@VipId", vipBalances, encryptvipBalance, RebateAmt);
                            BaseServ.Db.ClearParameters();
                            BaseServ.Db.AddStrP("VipId", entity.VipId);
                            BaseServ.Db.Exec(sqlVipupdateBalance, 30);
                            LogHelper.SetDebugLogAsync("付费会员购物返利修改会员卡余额" + entity.VipId + ":" + vipBalances.ToString());

                            //返利记录到会员账户
                            string sqlVipCustomAdd
                                = @"insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,DutyTime,PresentAmt)
                            values(@VipId,@AcqtualAmt,@PayAmt,@BalanceAmt,@Type,@OperId,@OperDate,@BranchId,@Memo,@SheetId,@DutyTime,@PresentAmt); ";

                            // Unlike the POS path, this flow row has no PresentAmtBalance column.
                            BaseServ.Db.ClearParameters();
                            BaseServ.Db.AddStrP("VipId", BaseUtil.VarToStr(entity.VipId));
                            BaseServ.Db.AddStrP("AcqtualAmt", BaseUtil.VarToStr(RebateAmt));
                            BaseServ.Db.AddStrP("PayAmt", "0");
                            BaseServ.Db.AddFloatP("BalanceAmt", vipBalances);
                            BaseServ.Db.AddStrP("Type", "11");
                            BaseServ.Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                            BaseServ.Db.AddStrP("OperDate", BaseUtil.VarToStr(entity.OperDate));
                            BaseServ.Db.AddStrP("BranchId", entity.BranchId);
                            BaseServ.Db.AddStrP("Memo", "付费会员购物返利");
                            // SheetId here is the id chosen by type, not always entity.Id.
                            BaseServ.Db.AddStrP("SheetId", BaseUtil.VarToStr(tempsheetid));
                            BaseServ.Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));
                            BaseServ.Db.AddStrP("PresentAmt", BaseUtil.VarToStr(RebateAmt));

                            BaseServ.Db.Exec(sqlVipCustomAdd, 30);
                            LogHelper.SetDebugLogAsync("付费会员购物返利写余额变更流水" + entity.VipId + ":" + vipBalances.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the payment flow continues without the rebate.
                LogHelper.SetErrorLogAsync(ex);
            }
        }
        #endregion
    }
}
