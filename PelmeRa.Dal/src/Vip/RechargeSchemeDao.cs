/*
 * Reads and writes member recharge scheme data: net use counts, the items, brands and classes a
 * scheme limits (RechargeAmountlimit rows with KeyType '1', '2' and '3'), and staged gift returns.
 * UpdateRechargeStaging pays one staged amount either into the member's balance or into the usable
 * amount in RechargeLimitSummaryFlow. It then sets the staging row's Status to '1', which drops
 * the row from GetRechargeStagingLimitByFlowId, since that reads only Status '0'. The balance path
 * writes Type '0' VipCashFlow rows keyed by scheme id, which are the rows
 * GetTimesVipOnRechargeScheme counts.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model.Vip;

namespace PelmeRa.Dal.Vip
{
    public class RechargeSchemeDao : BaseDao
    {
        public int GetTimesVipOnRechargeScheme(string vipId, string RechargeSchemeId)
        {
            int times = 0;
            try
            {
                // This is a net use count: Type '0' rows with a positive amount minus those with a
                // negative one. Three recharges and one reversal give 2, and rows with a zero
                // amount count in neither.
                string sqlText = @"SELECT (SELECT COUNT(1) FROM dbo.VipCashFlow WHERE Type='0' AND VipId=@VipId AND SheetId = @SheetId AND AcqtualAmt > 0)-
                                            (SELECT COUNT(1) FROM dbo.VipCashFlow WHERE Type='0' AND VipId=@VipId AND SheetId = @SheetId AND AcqtualAmt < 0)";
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@VipId", vipId ?? string.Empty),
                    new SqlParameter("@SheetId", RechargeSchemeId ?? string.Empty)
                };
                times = BaseUtil.VarToInt(Context.GetScalar(sqlText, parameters));
            }
            catch (Exception)
            {
                // Any failure, in the query or the conversion, yields 0, the same result as for a
                // member who never used the scheme.
                times = 0;
            }
            return times;
        }

        public DataTable GetItemList(string id)
        {
            DataTable tableReceive = new DataTable();
            try
            {
                // The name comes from ItemBarcodeUnit when a row there matches the item and
                // barcode and has a non-blank barcode. Otherwise it falls back to the item's name,
                // including when no such row exists and c.Barcode is null.
                String strSql = @"SELECT a.keyValue ItemId,case when isnull(c.Barcode,'')='' then b.Name else c.barcodeName end ItemName,a.KeyValueBarcode as Barcode 
                                                 FROM dbo.RechargeAmountlimit a
                                                 left join Item b on a.keyValue=b.Id and a.KeyValueBarcode=b.Barcode
                                                 left join ItemBarcodeUnit c on  a.keyValue=c.ItemId and a.KeyValueBarcode=c.Barcode
                                                WHERE a.RechargeSchemeId=@RechargeSchemeId and a.KeyType='1'";
                tableReceive = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@RechargeSchemeId", id ?? string.Empty) }));
            }
            catch
            {
                // Errors return an empty table with no columns, so callers cannot tell a failure
                // from a scheme with no item limits.
                tableReceive = new DataTable();
            }
            return tableReceive;
        }

        public DataTable GetItemBrandList(string id)
        {
            DataTable tableReceive = new DataTable();
            try
            {
                // This is the same lookup as GetItemList, for KeyType '2', naming each id from
                // ItemBrand; an id with no brand row gets a null name.
                String strSql = @"SELECT a.keyValue ItemBrandId,b.Name ItemBrandName FROM dbo.RechargeAmountlimit a left join ItemBrand b on a.keyValue=b.Id WHERE a.RechargeSchemeId=@RechargeSchemeId and a.KeyType='2'";
                tableReceive = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@RechargeSchemeId", id ?? string.Empty) }));
            }
            catch
            {
                tableReceive = new DataTable();
            }
            return tableReceive;
        }

        public DataTable GetItemClsList(string id)
        {
            DataTable tableReceive = new DataTable();
            try
            {
                // These are the KeyType '3' rows, named from ItemCls.
                String strSql = @"SELECT a.keyValue ItemClsId,b.Name ItemClsName FROM dbo.RechargeAmountlimit a left join ItemCls b on a.keyValue=b.Id WHERE a.RechargeSchemeId=@RechargeSchemeId and a.KeyType='3'";
                tableReceive = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@RechargeSchemeId", id ?? string.Empty) }));
            }
            catch
            {
                tableReceive = new DataTable();
            }
            return tableReceive;
        }

        /// <summary>
        /// 根据id查询当前充值赠送的专项赠送记录
        /// </summary>
        /// <param name="FlowIds"></param>
        /// <returns></returns>
        public DataTable GetRechargeStagingLimitByFlowId(string FlowIds)
        {
            DataTable tableReceive = new DataTable();
            try
            {
                // FlowIds is placed into the IN list as given, so it must already be a
                // comma-separated list such as '12,15'. An empty string gives 'in ()', which the
                // server rejects, and the catch turns that into an empty table.
                String strSql = String.Format(@"select * from RechargeStagingLimitFlow where FlowId in ({0})  and Status ='0' ", FlowIds);
                tableReceive = DbUtil.ConvertTable(Context.GetRecordReader(strSql));
            }
            catch
            {
                tableReceive = new DataTable();
            }
            return tableReceive;
        }

        /// <summary>
        /// 返还分期赠送金额
        /// </summary>
        /// <param name="vipInfo">会员信息</param>
        /// <param name="staging">分期赠送记录</param>
        /// <param name="recharge">充值记录</param>
        public void UpdateRechargeStaging(VipM vipInfo, RechargeStagingLimitFlow staging, VipRecharge recharge, bool isLimit, bool isHandFlag, string OperId, string OperBranchId, string Sms_AllowSend_Flag)
        {
            try
            {
                //非专项赠送
                if (!isLimit)
                {
                    // The working balance comes from decrypting EncryptBalance and converting it
                    // with two decimal places, not from the plain balance column. The staged
                    // amount is added to it and to PresentBalance. With 100.00 decrypted, a
                    // PresentBalance of 20 and a staged 10, the row gets balance 110,
                    // PresentBalance 30 and the encryption of "110".
                    double balance = BaseUtil.VarToFloat(StreamUtil.Decrypt(vipInfo.EncryptBalance, "12345679"), 2);
                    double presentbalance = vipInfo.PresentBalance + staging.PresentStagingAmount;
                    double newbalance = balance + staging.PresentStagingAmount;
                    string encryptstr = StreamUtil.Encrypt(newbalance.ToString(), "12345679");

                    String text;
                    // The plain and present balances are formatted into the text, while the
                    // encrypted string and id go in as parameters, so all three balance columns
                    // change in one statement.
                    text = String.Format(@" update vip set balance={0},EncryptBalance=@EncryptBalance,PresentBalance={1} where id=@Id; ",
                        newbalance, presentbalance);
                    Context.Execute(text, new SqlParameter[]{
                        new SqlParameter("@EncryptBalance", encryptstr ?? string.Empty),
                        new SqlParameter("@Id", (object)vipInfo.Id ?? string.Empty)
                    });
                    // This records the return as a Type '0' flow whose actual and present amounts
                    // both equal the staged amount, with nothing paid and the new balance.
                    // Operator '9001', branch '00' and a duty time at midnight of the current day
                    // are fixed. SheetId is the scheme id, so each positive return raises
                    // GetTimesVipOnRechargeScheme by one.
                    text = String.Format(@" insert into VipCashFlow(VipId,AcqtualAmt,PresentAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,OnlineSheetId,SalesMan,DutyTime)
			                        values (@VipId,{0},{1},0,{2},'0','9001',Getdate(),'00',@Memo,@SheetId,'','','{3}'); ",
                        staging.PresentStagingAmount, staging.PresentStagingAmount, newbalance, DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
                    Context.Execute(text, new SqlParameter[]{
                        new SqlParameter("@VipId", (object)vipInfo.Id ?? string.Empty),
                        new SqlParameter("@Memo", isHandFlag ? OperId + "手动返还" : "充值赠送," + staging.Memo),
                        new SqlParameter("@SheetId", (object)staging.RechargeSchemeId ?? string.Empty)
                    });

                    //更新专项赠送记录表的返还标志
                    String strFlag = "";
                    SqlParameter[] flagParameters = null;
                    // A manual return also stamps the operator and a memo naming them. An
                    // automatic one only sets Status and the time, and passes no parameters.
                    if (isHandFlag)
                    {
                        strFlag = String.Format(@" update RechargeStagingLimitFlow set Status='1',Memo=@Memo,OperId=@OperId,OperDate='{1}' where flowid={0} ", staging.FlowId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        flagParameters = new SqlParameter[]{
                            new SqlParameter("@Memo", OperId + "手动返还"),
                            new SqlParameter("@OperId", OperId ?? string.Empty)
                        };
                    }
                    else
                    {
                        strFlag = String.Format(@" update RechargeStagingLimitFlow set Status='1',OperDate='{1}' where flowid={0}", staging.FlowId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    Context.Execute(strFlag, flagParameters);

                    //发送短信
                    if (Sms_AllowSend_Flag != "0" && !String.IsNullOrEmpty(vipInfo.Mobile) && recharge != null)
                    {
                        string smsContent = "尊敬的会员，你的卡号：" + vipInfo.Id.Trim() +
                                        "，于" + recharge.OperDate.ToString("yyyy-MM-dd HH:mm:ss") + "在万达充值" + recharge.PayAmt.ToString("0.00") +
                                        "，第 " + staging.Staging.ToString() + "期返还[赠送]金额：" + staging.PresentStagingAmount.ToString("0.00") +
                                        "，感谢您对我店的信赖与支持，谢谢!";

                        // Manual returns go to Msg_To_Temp and automatic ones to
                        // Msg_To_VipLimitTemp. The text carries the card id, recharge time and
                        // amount, installment number and returned amount.
                        String sendText = string.Format(" insert into {0}(Msg_To,Msg_Title,Msg_Time,Msg_User_no)values(@MsgTo,@MsgTitle,GETDATE(),'9001')", isHandFlag ? "Msg_To_Temp" : "Msg_To_VipLimitTemp");
                        Context.Execute(sendText, new SqlParameter[]{
                            new SqlParameter("@MsgTo", vipInfo.Mobile.Trim()),
                            new SqlParameter("@MsgTitle", smsContent)
                        });
                    }
                }
                else
                {
                    //专项赠送

                    //获取充值额度表的记录
                    Object flowId = Context.GetScalar(" select FlowId from RechargeLimitSummaryFlow where RechargeId=@RechargeId ",
                        new SqlParameter[] { new SqlParameter("@RechargeId", (object)staging.RechargeId ?? string.Empty) });

                    // Limited gifts go back to the member's limit row for this recharge rather
                    // than to the balance. If the lookup comes back null, nothing below runs: the
                    // limit is unchanged, the staging row keeps Status '0' and no SMS is queued.
                    if (flowId != null || !String.IsNullOrEmpty(BaseUtil.VarToStr(flowId, "").Trim()))
                    {
                        double lastLimit = staging.PresentStagingAmount;
                        //获取最后一次的现余额
                        Object LimitMoney = Context.GetScalar(string.Format(" select UsableAmount from RechargeLimitSummaryFlow where FlowId={0} ", flowId));

                        if (LimitMoney != null || !String.IsNullOrEmpty(BaseUtil.VarToStr(LimitMoney, "").Trim()))
                        {
                            // The logged LastLimitAmount is the usable amount after this return:
                            // 50 usable plus a staged 10 gives 60. When the usable amount lookup
                            // returns null, it stays at the staged amount alone.
                            lastLimit = BaseUtil.VarToFloat(lastLimit, 2) + BaseUtil.VarToFloat(LimitMoney, 2);
                        }

                        //修改额度使用表
                        string sqlText = string.Format(@"insert into VipLimitCashFlow(sheetid,RechargeLimitSummaryFlowId,vipid,payamount,operdate,cashtype,memo,OperId,BranchId,DutyTime,LastLimitAmount)
                                                            values (@SheetId,{1},@VipId,{0},GETDATE(),'0',@Memo,@OperId,@BranchId,'{2}',{3}) ",
                                                    staging.PresentStagingAmount, BaseUtil.VarToFloat(flowId), DateTime.Now.ToString("yyyy-MM-dd 00:00:00"), lastLimit);
                        Context.Execute(sqlText, new SqlParameter[]{
                            new SqlParameter("@SheetId", (object)staging.RechargeId ?? string.Empty),
                            new SqlParameter("@VipId", (object)vipInfo.Id ?? string.Empty),
                            new SqlParameter("@Memo", (isHandFlag ? OperId + "手动返还" : staging.Memo) ?? string.Empty),
                            new SqlParameter("@OperId", (isHandFlag ? OperId : "9001") ?? string.Empty),
                            new SqlParameter("@BranchId", (isHandFlag ? OperBranchId : "00") ?? string.Empty)
                        });
                        //修改额度主表
                        sqlText = string.Format(" update RechargeLimitSummaryFlow set UsableAmount=isnull(UsableAmount,0.00) + {1} ,memo=@Memo where FlowId={0} ", BaseUtil.VarToFloat(flowId), staging.PresentStagingAmount);
                        Context.Execute(sqlText, new SqlParameter[] { new SqlParameter("@Memo", staging.Memo ?? string.Empty) });

                        //更新专项赠送记录表的返还标志
                        String strFlag = "";
                        SqlParameter[] flagParameters = null;
                        // This is the same status update as in the balance branch.
                        if (isHandFlag)
                        {
                            strFlag = String.Format(@" update RechargeStagingLimitFlow set Status='1',Memo=@Memo,OperId=@OperId,OperDate='{1}' where flowid={0} ", staging.FlowId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            flagParameters = new SqlParameter[]{
                                new SqlParameter("@Memo", OperId + "手动返还"),
                                new SqlParameter("@OperId", OperId ?? string.Empty)
                            };
                        }
                        else
                        {
                            strFlag = String.Format(@" update RechargeStagingLimitFlow set Status='1',OperDate='{1}' where flowid={0} ", staging.FlowId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        Context.Execute(strFlag, flagParameters);

                        //发送短信
                        if (Sms_AllowSend_Flag != "0" && !String.IsNullOrEmpty(vipInfo.Mobile) && recharge != null)
                        {
                            // The same SMS rule and target tables apply as above; only the wording
                            // marks the amount as a limited gift.
                            string smsContent = "尊敬的会员，你的卡号：" + vipInfo.Id.Trim() +
                                            "，于" + recharge.OperDate.ToString("yyyy-MM-dd HH:mm:ss") + "在万达充值" + recharge.PayAmt.ToString("0.00") +
                                            "，第 " + staging.Staging.ToString() + "期返还[专项赠送]金额：" + staging.PresentStagingAmount.ToString("0.00") +
                                            "，感谢您对我店的信赖与支持，谢谢!";

                            String sendText = string.Format(" insert into {0}(Msg_To,Msg_Title,Msg_Time,Msg_User_no)values(@MsgTo,@MsgTitle,GETDATE(),'9001')", isHandFlag ? "Msg_To_Temp" : "Msg_To_VipLimitTemp");
                            Context.Execute(sendText, new SqlParameter[]{
                                new SqlParameter("@MsgTo", vipInfo.Mobile.Trim()),
                                new SqlParameter("@MsgTitle", smsContent)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
