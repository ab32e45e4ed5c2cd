/*
 * Builds one SQL batch, with its parameters, that saves a retail sheet's payment lines, and works
 * out member card balance changes for card payments. Each payment detail is processed in order.
 * For pay ways E, W and V, when the sheet has no online order number and Retail_OpenYs is false,
 * the code takes the card's running balances from OutVipBalanceList, which holds entries this call
 * has already produced. If the card has none there, it uses VipBalanceList. It then computes the
 * new principal, gift or small-change balance and records it in OutVipBalanceList. Every detail
 * gets a RetailPay insert whose parameters are added to the shared Db with an index suffix. After
 * the loop, EZ details add limit cash-flow inserts and summary updates, and each
 * VipCashFlowDetails entry adds a select-then-insert that reads Vip balances when the batch runs.
 */
using Quanerel.Core;
using ElleRio;
using ElleRio.Sheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MireLio.BLL.Shop
{
    /// <summary>
    /// 此类是提供销售页面涉及到的销售单中卡相关的接口操作
    /// </summary>
    public partial class ShopSheetServ : BaseServ
    {
        /// <summary>
        /// 销售时增加支付方式（会员卡测试通过）
        /// </summary>
        /// <param name="Retail_OpenYs">开零售应收:true：开，false：关</param>
        /// <param name="entity">2个地方调用，一、原来方式的传入，二、在新开单传入NewStockShopEntity.Sheet.RetailEntity</param>
        /// <param name="VipBalanceList">本单之前找不到时，从此列表中读取会员卡余额信息</param>
        /// <param name="Vip_ICBalance_Flag">会员储值卡是否按现金类型管理</param>
        /// <param name="str_GiftAmountUse_Type">会员卡赠送金额使用类型</param>
        /// <param name="MaxPresentAmt">本次消费最多赠送金额，为0则表示不限制最大</param>
        /// <param name="OutVipBalanceList">此参数提供在Sheet.Save中判断并插入时使用。返回现金流水表中余额等数据</param>
        public static void InsertRetailPayInfo(bool Retail_OpenYs, RetailEntity entity, List<VipBalanceEntity> VipBalanceList, string Vip_ICBalance_Flag, string str_GiftAmountUse_Type, double MaxPresentAmt, out StringBuilder sqlString, out List<VipBalanceEntity> OutVipBalanceList)
        {
            OutVipBalanceList = new List<VipBalanceEntity>();//很重要，要给一个初始值
            sqlString = new StringBuilder();
            // The index i is appended to every RetailPay parameter name, so each payment's insert
            // has its own parameter set inside the single batch.
            for (int i = 0; i < entity.RetailPayDetails.Count(); i++)
            {
                VipBalanceEntity balance = new VipBalanceEntity();
                RetailPayEntity detail = entity.RetailPayDetails[i];
                // PresentAmt is the gift amount this payment consumes or adds. It stays 0 for
                // payments that skip the card logic and is written to RetailPay.PresentAmt.
                double PresentAmt = 0;
                // A missing pay date falls back to the sheet's OperDate. The date is later
                // formatted for the insert and may also serve as the last fallback for DutyTime.
                if (detail.PayDate == null || detail.PayDate.Length == 0)
                {
                    detail.PayDate = entity.OperDate;
                }

                //计算会员卡余额，并插入会员卡余额表
                //线上订单由网购服务调用VIPSERV插入现金流水，线上订单支付信息只是保存所支付会员储值了多少金额
                if (string.IsNullOrEmpty(entity.O2oOrderno) && !Retail_OpenYs)
                {
                    // Balance work runs only for these three pay ways, and only for non-online
                    // sheets with retail receivables off. Other pay ways, including EZ, only get
                    // the RetailPay insert.
                    if (detail.PayWay == "E" || detail.PayWay == "W" || detail.PayWay == "V")
                    {
                        // CurBalance is the principal before this payment and Balance is the
                        // principal after it. PresentBalance and FinalPresentBalance are the gift
                        // balance before and after.
                        double Balance = 0, CurBalance = 0;
                        string CardFlag = "";
                        string LastTime = "";
                        double SmallChange = 0;
                        double PresentBalance = 0;
                        double FinalPresentBalance = 0;
                        double VoucherPresentAmt = 0;
                        // Each stored entry's Sequence equals its position in OutVipBalanceList,
                        // so ordering descending and taking First gives the latest balance for
                        // this card.
                        List<VipBalanceEntity> filter_tempVipBalanceList = OutVipBalanceList.Where(a => a.VipId == detail.CardId).OrderByDescending(a => a.Sequence).ToList();
                        if (filter_tempVipBalanceList != null && filter_tempVipBalanceList.Count() > 0)
                        {
                            CurBalance = filter_tempVipBalanceList.First().Balance;
                            PresentBalance = filter_tempVipBalanceList.First().PresentBalance;
                            CardFlag = filter_tempVipBalanceList.First().CardFlag;
                            LastTime = filter_tempVipBalanceList.First().LastTime;
                            SmallChange = filter_tempVipBalanceList.First().SmallChange;
                            VoucherPresentAmt = filter_tempVipBalanceList.First().VoucherPresentAmt;
                        }
                        else
                        {
                            // If the card is not yet in this sheet's results, the first matching
                            // entry supplied by the caller is used. If there is no match, an
                            // exception ends the whole call.
                            List<VipBalanceEntity> filter_otherVipBalanceList = VipBalanceList.Where(a => a.VipId == detail.CardId).ToList();
                            if (filter_otherVipBalanceList != null && filter_otherVipBalanceList.Count() > 0)
                            {
                                CurBalance = filter_otherVipBalanceList.First().Balance;
                                PresentBalance = filter_otherVipBalanceList.First().PresentBalance;
                                CardFlag = filter_otherVipBalanceList.First().CardFlag;
                                LastTime = filter_otherVipBalanceList.First().LastTime;
                                SmallChange = filter_otherVipBalanceList.First().SmallChange;
                                VoucherPresentAmt = filter_otherVipBalanceList.First().VoucherPresentAmt;
                            }
                            else
                            {
                                throw new Exception("wcf-InsertRetailPayInfo找不到会员卡信息");
                            }
                        }


                        //消费
                        if (detail.PayWay == "E")
                        {
                            // For CardFlag "2" when Vip_ICBalance_Flag is not "1", the new
                            // principal comes straight from detail.CardBalance. Otherwise it is
                            // CurBalance minus PayAmt, rounded through an "f2" string. For
                            // example, 100 − 35.456 gives 64.544, formatted as "64.54", which
                            // becomes 64.54.
                            if (CardFlag == "2" && Vip_ICBalance_Flag != "1")
                            {
                                Balance = BaseUtil.VarToFloat(detail.CardBalance);
                            }
                            else
                            {
                                Balance = BaseUtil.VarToFloat((BaseUtil.VarToFloat(CurBalance) - BaseUtil.VarToFloat(detail.PayAmt)).ToString("f2")); //余额

                            }
                            //批零一体也要插入现金流水表，需要更新卡余额表。批发的话，就充值一次即可
                            if (!(CardFlag == "2" && Vip_ICBalance_Flag != "1") || BaseUtil.VarToDate(LastTime) <= BaseUtil.VarToDate(detail.PayDate))
                            {
                                // A record is built only when the card is not in that
                                // supplied-balance mode, or when its LastTime is not later than
                                // the pay date. Otherwise the E payment leaves no entry. The
                                // balance string is encrypted with the fixed key before it is
                                // stored.
                                var CurEncryptBalance = StreamUtil.Encrypt(Balance.ToString(), "12345679"); //余额
                                // The gift balance is unchanged unless one of the branches below
                                // adjusts it.
                                FinalPresentBalance = PresentBalance;
                                // For SellWay "B" with a voucher on the sheet, the gift balance
                                // grows by the smaller of |PayAmt| and the remaining voucher gift.
                                // For example, PayAmt −30 with VoucherPresentAmt 50 gives
                                // PresentAmt 30, the gift balance rises by 30, and 20 voucher gift
                                // remains.
                                if (detail.SellWay == "B")
                                {
                                    //判断代金券赠送
                                    if (!string.IsNullOrEmpty(entity.VoucherId) && VoucherPresentAmt > 0)
                                    {
                                        PresentAmt = Math.Abs(BaseUtil.VarToFloat(detail.PayAmt)) < VoucherPresentAmt ? Math.Abs(BaseUtil.VarToFloat(detail.PayAmt)) : VoucherPresentAmt;
                                        FinalPresentBalance = PresentBalance + PresentAmt;
                                        VoucherPresentAmt = VoucherPresentAmt - PresentAmt;//减去已赠送的代金券
                                    }
                                }
                                else
                                {
                                    if (str_GiftAmountUse_Type == "1" || str_GiftAmountUse_Type == "2") //读取会员卡设置，赠品金额抵消方式：优先抵消赠品金额|优先抵消本金
                                    {
                                        double PayAmt = BaseUtil.VarToFloat(detail.PayAmt);
                                        // A negative PayAmt gives no gift; otherwise the gift is
                                        // the smaller of PayAmt and MaxPresentAmt, or PayAmt when
                                        // MaxPresentAmt is 0. With PayAmt 80,
                                        // MaxPresentAmt 50 and PresentBalance 20,
                                        // FinalPresentBalance would be -30, so it is clamped to 0
                                        // and PresentAmt becomes the 20 actually there.
                                        PresentAmt = PayAmt < 0 ? 0 : (MaxPresentAmt == 0 || MaxPresentAmt > PayAmt) ? PayAmt : MaxPresentAmt;
                                        FinalPresentBalance = PresentBalance - PresentAmt;
                                        if (FinalPresentBalance < 0)
                                        {
                                            FinalPresentBalance = 0;
                                            PresentAmt = PresentBalance;
                                        }
                                    }
                                    else
                                    {
                                        // In the remaining case, the gift balance is only trimmed
                                        // so it does not exceed the new principal. For example,
                                        // Balance 30 and PresentBalance 50 give
                                        // FinalPresentBalance 30 and PresentAmt 20. A negative
                                        // Balance sets it to 0.
                                        if (Balance < PresentBalance)
                                        {
                                            FinalPresentBalance = Balance;
                                        }

                                        if (Balance < 0)
                                        {
                                            FinalPresentBalance = 0;
                                        }
                                        PresentAmt = PresentBalance - FinalPresentBalance;
                                    }

                                }
                                // The check runs after the gift calculation and applies whether
                                // Balance was computed or taken from CardBalance. The exception
                                // abandons the whole batch.
                                if (Balance < 0)
                                {
                                    throw new Exception("会员卡余额不足");
                                }
                                balance.Sequence = OutVipBalanceList.Count();
                                balance.VipId = detail.CardId;
                                balance.Flag = "0";
                                balance.PayAmt = BaseUtil.VarToFloat(detail.PayAmt);
                                balance.Balance = Balance;
                                balance.PresentAmt = PresentAmt;
                                balance.EncryptBalance = CurEncryptBalance;
                                balance.PresentBalance = FinalPresentBalance;
                                balance.VoucherPresentAmt = VoucherPresentAmt;
                                balance.CardFlag = CardFlag;
                                // LastTime is the looked-up card time, normalised to "yyyy-MM-dd
                                // HH:mm:ss", not this payment's date.
                                balance.LastTime = BaseUtil.VarToDate(LastTime).ToString("yyyy-MM-dd HH:mm:ss");
                                balance.SmallChange = SmallChange;
                            }
                        }
                        //零钱消费和充值
                        if (detail.PayWay == "W" || detail.PayWay == "V")
                        {
                            // W adds PayAmt to small change and records a positive PaySmall. V
                            // subtracts PayAmt and forces PaySmall negative. For example,
                            // SmallChange 5 with a V payment of 2 leaves 3, and PaySmall is −2.
                            double PaySmall = 0;
                            if (detail.PayWay == "W")
                            {
                                //充值
                                SmallChange = BaseUtil.VarToFloat((SmallChange + BaseUtil.VarToFloat(detail.PayAmt)).ToString("f2")); //余额
                                PaySmall = BaseUtil.VarToFloat(detail.PayAmt);
                            }
                            if (detail.PayWay == "V")
                            {
                                SmallChange = BaseUtil.VarToFloat((SmallChange - BaseUtil.VarToFloat(detail.PayAmt)).ToString("f2")); //余额
                                PaySmall = Math.Abs(BaseUtil.VarToFloat(detail.PayAmt)) * -1;
                            }
                            // The new small-change balance is encrypted with the same fixed key
                            // used for the principal.
                            var EncryptSmallChange = StreamUtil.Encrypt(SmallChange.ToString(), "12345679"); //余额
                            balance.Sequence = OutVipBalanceList.Count();
                            balance.VipId = detail.CardId;
                            balance.Flag = "1";
                            balance.PayAmt = BaseUtil.VarToFloat(detail.PayAmt);
                            balance.SmallChange = SmallChange;
                            balance.EncryptSmallChange = EncryptSmallChange;//加密的零钱
                            balance.PaySmall = PaySmall;//明文抵消或充值的零钱
                            balance.CardFlag = CardFlag;
                            balance.LastTime = BaseUtil.VarToDate(LastTime).ToString("yyyy-MM-dd HH:mm:ss");
                            // A small-change record carries the principal and gift balances
                            // exactly as they were looked up, so a later lookup for this card
                            // still sees them.
                            balance.Balance = CurBalance;
                            balance.PresentBalance = PresentBalance;
                        }
                        // Only records that a branch filled are stored. An E payment skipped by
                        // the LastTime condition adds nothing.
                        if (!string.IsNullOrEmpty(balance.VipId))
                        {
                            OutVipBalanceList.Add(balance);
                        }
                    }

                }
                // A RetailPay insert is built for every detail, whatever its pay way. Its
                // parameter names end in i, and the text is appended to sqlString in detail order.
                string saveSqlString = string.Format(@" insert into RetailPay(
                                SheetId,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt,CardBalance,Memo,PayDate,PresentAmt,IntegralRate,DutyTime,IsOnLineGift,OrderId,VipLimitPayFlowId)
                                values(@RetailPay_SheetId{0},@RetailPay_Sequence{0},@RetailPay_SellWay{0},@RetailPay_PayWay{0},@RetailPay_CardId{0},@RetailPay_CoinId{0},@RetailPay_ExchangeRate{0},@RetailPay_PayAmt{0},@RetailPay_CardBalance{0},@RetailPay_Memo{0},@RetailPay_PayDate{0},@RetailPay_PresentAmt{0},@RetailPay_IntegralRate{0},@RetailPay_DutyTime{0},@RetailPay_IsOnLineGift{0},@OrderId{0},@VipLimitPayFlowId{0}); ", i);
                Db.AddStrP(string.Format("@RetailPay_SheetId{0}", i), BaseUtil.VarToStr(detail.SheetId));
                Db.AddStrP(string.Format("@RetailPay_Sequence{0}", i), BaseUtil.VarToStr(detail.Sequence));
                Db.AddStrP(string.Format("@RetailPay_SellWay{0}", i), BaseUtil.VarToStr(detail.SellWay));
                Db.AddStrP(string.Format("@RetailPay_PayWay{0}", i), BaseUtil.VarToStr(detail.PayWay));
                Db.AddStrP(string.Format("@RetailPay_CardId{0}", i), BaseUtil.VarToStr(detail.CardId));
                Db.AddStrP(string.Format("@RetailPay_CoinId{0}", i), BaseUtil.VarToStr(detail.CoinId));
                Db.AddStrP(string.Format("@RetailPay_ExchangeRate{0}", i), BaseUtil.VarToStr(detail.ExchangeRate));
                Db.AddStrP(string.Format("@RetailPay_PayAmt{0}", i), BaseUtil.VarToStr(detail.PayAmt));
                // CardBalance, IntegralRate and VipLimitPayFlowId are sent as floats. The other
                // columns are sent as strings.
                Db.AddFloatP(string.Format("@RetailPay_CardBalance{0}", i), BaseUtil.VarToFloat(detail.CardBalance));
                Db.AddStrP(string.Format("@RetailPay_PayDate{0}", i), BaseUtil.VarToDate(detail.PayDate).ToString("yyyy-MM-dd HH:mm:ss"));
                Db.AddStrP(string.Format("@RetailPay_Memo{0}", i), BaseUtil.VarToStr(detail.Memo));
                // This is the gift amount worked out above, or 0 when no card logic ran for the
                // detail.
                Db.AddStrP(string.Format("@RetailPay_PresentAmt{0}", i), BaseUtil.VarToStr(PresentAmt));
                Db.AddFloatP(string.Format("@RetailPay_IntegralRate{0}", i), BaseUtil.VarToFloat(detail.IntegralRate));
                //正式环境销售收银方式缺少收银日期
                if (string.IsNullOrEmpty(detail.DutyTime) || BaseUtil.VarToDate(detail.DutyTime).ToString("yyyy-MM-dd") == DateTime.MinValue.ToString("yyyy-MM-dd"))
                {
                    // DutyTime falls back from the detail's own value, to the sheet's DutyTime, to
                    // the pay date's day. A value that parses to DateTime.MinValue counts as
                    // missing. The chosen value is written back into the detail.
                    detail.DutyTime = entity.DutyTime.ToString("yyyy-MM-dd");
                    if (entity.DutyTime.ToString("yyyy-MM-dd") == DateTime.MinValue.ToString("yyyy-MM-dd"))//避免有些地方没有把营业日赋值给实体属性，这里再补充一层
                    {
                        detail.DutyTime = BaseUtil.VarToDate(detail.PayDate).ToString("yyyy-MM-dd");
                    }
                }
                // Only the date part is stored, whichever source supplied it.
                Db.AddStrP(string.Format("@RetailPay_DutyTime{0}", i), BaseUtil.VarToDate(detail.DutyTime).ToString("yyyy-MM-dd"));
                Db.AddStrP(string.Format("@RetailPay_IsOnLineGift{0}", i), BaseUtil.VarToStr(detail.IsOnLineGift));
                Db.AddStrP(string.Format("@OrderId{0}", i), BaseUtil.VarToStr(detail.OrderId));
                Db.AddFloatP(string.Format("@VipLimitPayFlowId{0}", i), BaseUtil.VarToFloat(detail.VipLimitPayFlowId));
                sqlString.Append(saveSqlString);
            }

            //总部统一年度会员储值卡(统一制卡)
            List<RetailPayEntity> RetailPayEntityList = entity.RetailPayDetails.Where(x => x.PayWay == "EZ").ToList();
            // EZ details are also recorded against their yearly limit flow. Their parameters use
            // Limit_ names so they cannot clash with the RetailPay parameters of the same batch.
            if (RetailPayEntityList != null && RetailPayEntityList.Count > 0)//年度限额支付信息
            {
                // The index is incremented before use, so the suffixes here start at 1.
                int index = 0;
                foreach (RetailPayEntity payDetail in RetailPayEntityList)
                {
                    index++;
                    // Each limit row uses the server time for OperDate, cash type '1' and a fixed
                    // memo. LastLimitAmount comes from the detail's CardBalance.
                    string tempInsertStr = string.Format(@" INSERT INTO VipLimitCashFlow(SheetId,RechargeLimitSummaryFlowId,VipId,PayAmount,LastLimitAmount,OperDate,CashType,OperId,BranchId,DutyTime,Memo) 
                    Values (@Limit_SheetId{0},@Limit_RechargeLimitSummaryFlowId{0},@Limit_VipId{0},@Limit_PayAmount{0},@Limit_LastLimitAmount{0},Getdate(),'1',@Limit_OperId{0}
                    ,@Limit_BranchId{0},@Limit_DutyTime{0},'POS消费') ", index);
                    Db.AddStrP(string.Format("@Limit_SheetId{0}", index), BaseUtil.VarToStr(entity.Id));
                    Db.AddStrP(string.Format("@Limit_RechargeLimitSummaryFlowId{0}", index), BaseUtil.VarToStr(payDetail.VipLimitPayFlowId));
                    Db.AddStrP(string.Format("@Limit_VipId{0}", index), BaseUtil.VarToStr(payDetail.CardId));
                    Db.AddStrP(string.Format("@Limit_PayAmount{0}", index), BaseUtil.VarToStr(payDetail.PayAmt));
                    Db.AddStrP(string.Format("@Limit_LastLimitAmount{0}", index), BaseUtil.VarToStr(payDetail.CardBalance));
                    Db.AddStrP(string.Format("@Limit_OperId{0}", index), BaseUtil.VarToStr(entity.OperId));
                    Db.AddStrP(string.Format("@Limit_BranchId{0}", index), BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP(string.Format("@Limit_DutyTime{0}", index), BaseUtil.VarToStr(entity.DutyTime.ToString("yyyy-MM-dd")));
                    sqlString.Append(tempInsertStr);
                }
                // A second pass adds one summary update per EZ detail. Two details on the same
                // FlowId therefore subtract twice.
                int updateIndex = 0;
                foreach (RetailPayEntity payDetail in RetailPayEntityList)
                {
                    updateIndex++;
                    // The amount is embedded as a literal rounded to two decimals, and only FlowId
                    // is a parameter. The parentheses keep a negative amount correct: UsableAmount
                    // − (−10) raises the usable amount by 10.
                    string tempUpdateSql = string.Format(@" update RechargeLimitSummaryFlow set UsableAmount=UsableAmount - ({0}),UsedAmount=UsedAmount+({0}),OperDate=GetDate() where FlowId=@Limit_FlowId{1} ", BaseUtil.VarToFloat(payDetail.PayAmt, 2), updateIndex);
                    Db.AddStrP(string.Format("@Limit_FlowId{0}", updateIndex), BaseUtil.VarToStr(payDetail.VipLimitPayFlowId));
                    sqlString.Append(tempUpdateSql);
                }
            }

            // The list is made non-null so the loop below can count it.
            if (entity.VipCashFlowDetails == null) entity.VipCashFlowDetails = new List<VipCashFlowEntity>();
            if (entity.VipCashFlowDetails != null)
            {
                if (entity.VipCashFlowDetails.Any())
                {
                    // The two SQL variables are declared once for the whole batch and reused by
                    // every cash-flow statement. They are declared only when there is at least one
                    // entry, because otherwise nothing references them.
                    sqlString.Append(@"declare @FinalPresentBalance numeric(12,4) = 0;declare @FinalBalanceAmtBalance numeric(12,4) = 0;");//会员退货后会员卡赠送金额增加
                }
                for (int j = 0; j < entity.VipCashFlowDetails.Count; j++)
                {
                    VipCashFlowEntity cashflow = entity.VipCashFlowDetails[j];
                    // Each entry first reads the member's current PresentBalance and Balance into
                    // the variables, then inserts them as PresentAmtBalance and BalanceAmt. Those
                    // columns therefore reflect the database when the batch runs, not values on
                    // the entity. If no Vip row matches, SQL Server leaves the variables at their
                    // previous values.
                    string saveSqlString2 = string.Format(@"
                     select @FinalPresentBalance=PresentBalance,@FinalBalanceAmtBalance=Balance from Vip where Id=@VipCashFlow_VipId{0};
                    insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,ItemId,UseCounter,DutyTime,PresentAmt,RemainCounter,PayFlag,PresentAmtBalance)
                values(@VipCashFlow_VipId{0},@VipCashFlow_AcqtualAmt{0},@VipCashFlow_PayAmt{0},@FinalBalanceAmtBalance,@VipCashFlow_Type{0},@VipCashFlow_OperId{0},@VipCashFlow_OperDate{0},@VipCashFlow_BranchId{0},@VipCashFlow_Memo{0},@VipCashFlow_SheetId{0},@VipCashFlow_ItemId{0},@VipCashFlow_UseCounter{0},@VipCashFlow_DutyTime{0},@VipCashFlow_PresentAmt{0},@VipCashFlow_RemainCounter{0},@VipCashFlow_PayFlag{0},@FinalPresentBalance); ", j);
                    Db.AddStrP(string.Format("@VipCashFlow_VipId{0}", j), BaseUtil.VarToStr(cashflow.VipId));
                    Db.AddStrP(string.Format("@VipCashFlow_AcqtualAmt{0}", j), BaseUtil.VarToStr(cashflow.AcqtualAmt));
                    Db.AddStrP(string.Format("@VipCashFlow_PayAmt{0}", j), BaseUtil.VarToStr(cashflow.PayAmt));
                    Db.AddStrP(string.Format("@VipCashFlow_BalanceAmt{0}", j), BaseUtil.VarToStr(cashflow.BalanceAmt));
                    Db.AddStrP(string.Format("@VipCashFlow_Type{0}", j), BaseUtil.VarToStr(cashflow.Type));
                    Db.AddStrP(string.Format("@VipCashFlow_OperId{0}", j), BaseUtil.VarToStr(cashflow.OperId));
                    Db.AddStrP(string.Format("@VipCashFlow_OperDate{0}", j), BaseUtil.VarToStr(cashflow.OperDate));
                    Db.AddStrP(string.Format("@VipCashFlow_BranchId{0}", j), BaseUtil.VarToStr(cashflow.BranchId));
                    Db.AddStrP(string.Format("@VipCashFlow_Memo{0}", j), BaseUtil.VarToStr(cashflow.Memo));
                    Db.AddStrP(string.Format("@VipCashFlow_SheetId{0}", j), BaseUtil.VarToStr(cashflow.SheetId));
                    Db.AddStrP(string.Format("@VipCashFlow_ItemId{0}", j), BaseUtil.VarToStr(cashflow.ItemId));
                    Db.AddStrP(string.Format("@VipCashFlow_UseCounter{0}", j), BaseUtil.VarToStr(cashflow.UseCounter));
                    // DutyTime comes from the sheet, not from the cash-flow entry, and PresentAmt
                    // is always sent as "0".
                    Db.AddStrP(string.Format("@VipCashFlow_DutyTime{0}", j), entity.DutyTime.ToString("yyyy-MM-dd"));
                    Db.AddStrP(string.Format("@VipCashFlow_PresentAmt{0}", j), "0");
                    Db.AddStrP(string.Format("@VipCashFlow_RemainCounter{0}", j), BaseUtil.VarToStr(cashflow.RemainCounter));
                    Db.AddStrP(string.Format("@VipCashFlow_PayFlag{0}", j), BaseUtil.VarToStr(cashflow.PayFlag));
                    sqlString.Append(saveSqlString2);
                }

            }

        }
    }
}
