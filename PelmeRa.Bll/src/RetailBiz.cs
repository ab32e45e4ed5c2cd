/*
 * Retail sales logic for the POS and sales queries. Most members either fill a procedure parameter
 * object, run it through Session.ExecProc or GetProcDataTable and copy its output fields back to
 * out parameters, or forward to RetailEntryDao and turn the result into a DataTable. The Insert
 * override saves a RetailM sheet and, in the same transaction, settles each card payment: it works
 * out the new balance, writes it back through VipMBiz, records a VipCashFlow row and adds a
 * message row. It then runs follow-up procedures for the sheet.
 */
using System;
using System.Data;
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll
{

    /// <summary>
    ///零售单据数据操作类
    /// </summary>
    public class RetailBiz : EntityBiz<RetailBiz, RetailM>
    {
        /// <summary>
        /// POS机条形码录入明细
        /// </summary>
        /// <param name="ItemId">条形码</param>
        /// <param name="ActualQty">数量</param>
        /// <param name="BranchId">门店</param>
        /// <param name="POSStorageId">POS机号</param>
        /// <param name="VipId">会员卡号</param>
        /// <param name="SellWay">销售方式</param>
        /// <param name="Message">返回标记</param>
        /// <returns></returns>
        public virtual DataTable ListByPosItemNo(string ItemId, double ActualQty, string BranchId, string POSStorageId, string VipId, string SellWay, out string Message)
        {
            // Only ItemId, BranchId, POSStorageId and VipId are set on GetPOSItem; Message is read
            // from the key after the procedure has run.
            GetPOSItem Key = new GetPOSItem();
            Key.ItemId = ItemId;
            Key.BranchId = BranchId;
            Key.POSStorageId = POSStorageId;
            Key.VipId = VipId;
            DataTable dt = Session.GetProcDataTable(Key);
            Message = Key.Message;
            return dt;
        }
        /// <summary>
        /// 结算是录入条形码
        /// </summary>
        /// <param name="ItemIdstr"></param>
        /// <param name="ItemQtystr"></param>
        /// <param name="BranchId"></param>
        /// <param name="VipId"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public virtual DataTable ListByItemCheckOut(string ItemIdstr, string ItemQtystr, string BranchId, string VipId, out string Message)
        {
            // ItemIdstr and ItemQtystr are passed through as single strings, unchanged; Message
            // comes back on the key after the call.
            GetItemByCheckOut Key = new GetItemByCheckOut();
            Key.ItemIdstr = ItemIdstr;
            Key.ItemQtystr = ItemQtystr;
            Key.BranchId = BranchId;
            Key.VipId = VipId;
            DataTable dt = Session.GetProcDataTable(Key);

            Message = Key.Message;
            return dt;
        }
        /// <summary>
        /// 结算时间进行整单折扣计算
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="VipId">会员</param>
        /// <param name="SumAmt">总额</param>
        /// <param name="SumAmtNoPM">剔除整单折扣的总额</param>
        /// <param name="PE">整单折扣促销编码</param>
        /// <param name="PB">整单折扣再促扣减额</param>
        public virtual void ListByWholePMCheckOut(string BranchId, string VipId, double SumAmt, double SumAmtNoPM, out string PE, out string PB)
        {
            // No table is returned; the results are the PE and PB fields read back from the key
            // after ExecProc.
            GetWholePMByCheckOut Key = new GetWholePMByCheckOut();
            Key.BranchId = BranchId;
            Key.VipId = VipId;
            Key.SumAmt = SumAmt;
            Key.SumAmtNoPM = SumAmtNoPM;
            Session.ExecProc(Key);

            PE = Key.PE;
            PB = Key.PB;
        }
        /// <summary>
        /// 结算时间进行整单金额、积分促销计算
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="VipId">会员</param>
        /// <param name="SumAmt">总额</param>
        /// <param name="SumAmtNoPM">剔除整单折扣的总额</param>
        public virtual DataTable ListByWholePBCheckOut(string BranchId, string VipId, double SumAmt, double SumAmtNoPM)
        {
            GetWholePBByCheckOut Key = new GetWholePBByCheckOut();
            Key.BranchId = BranchId;
            Key.VipId = VipId;
            Key.SumAmt = SumAmt;
            Key.SumAmtNoPM = SumAmtNoPM;
            return Session.GetProcDataTable(Key);
        }
        #region 零售

        /// <summary>
        /// 获取零售主表内容
        /// </summary>
        /// <param name="iReader"></param>
        /// <returns></returns>
        public virtual List<RetailM> GetRetailList(System.Data.IDataReader iReader)
        {
            // Rows come from a reader supplied by the caller and are mapped into RetailM objects
            // by ListFromFree.
            return Session.ListFromFree<RetailM>(iReader);
        }
        /// <summary>
        /// 获取零售单详细表
        /// </summary>
        /// <param name="iReader"></param>
        /// <returns></returns>
        public virtual List<RetailEntry> GetRetailEntryList(System.Data.IDataReader iReader)
        {
            return Session.ListFromFree<RetailEntry>(iReader);
        }
        /// <summary>
        /// 产品支付详细
        /// </summary>
        /// <param name="iReader"></param>
        /// <returns></returns>
        public virtual List<RetailPay> GetRetailPayList(System.Data.IDataReader iReader)
        {
            return Session.ListFromFree<RetailPay>(iReader);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; a null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Runs as one transaction: the sheet is inserted first so its Id exists for the card
        /// records, then each payment row with PayWay "E" updates its card. The sheet needs at
        /// least one payment row, because Details2[0] is read at the end.
        /// </summary>
        [Transaction]
        public override void Insert(RetailM obj)
        {
            base.Insert(obj);
            double dbalance = 0;
            for (int index = 0; index < obj.Details2.Count; index++)
            {
                if (obj.Details2[index].PayWay == "E")
                {
                    //更新卡账户余额
                    VipM vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(obj.Details2[index].CardId);
                    // For a card with CardFlag "2" the new balance is taken from the payment row's
                    // CardBalance; otherwise it is the decrypted stored balance minus this
                    // payment, e.g. 100 stored and 30 paid gives 70.
                    if (vip.CardFlag == "2")
                    {
                        dbalance = obj.Details2[index].CardBalance;
                    }
                    else
                    {
                        dbalance = double.Parse(StreamUtil.Decrypt(vip.EncryptBalance, "12345679")) - obj.Details2[index].PayAmt;
                    }

                    #region 增加初始积分
                    double presbal = 0;
                    // The present balance is reduced by the payment and floored at zero: 50 and 30
                    // give 20, while 20 and 30 give 0.
                    if (vip.PresentBalance > obj.Details2[index].PayAmt)
                    {
                        presbal = vip.PresentBalance - obj.Details2[index].PayAmt;
                    }
                    else
                    {
                        presbal = 0;
                    }
                    #endregion
                    // The new balance is encrypted with the same key used to decrypt it, then
                    // saved along with its plain text and the present balance at two decimals,
                    // e.g. 20 becomes "20.00".
                    string strbalance = StreamUtil.Encrypt(dbalance.ToString(), "12345679");
                    EntityBiz<VipMBiz, VipM>.Proxy.UpdateBalance(obj.Details2[index].CardId, dbalance.ToString(), strbalance, presbal.ToString("f2"));
                    //消费会员卡
                    VipCashFlow vipFlow = new VipCashFlow();
                    vipFlow.AcqtualAmt = obj.Details2[index].PayAmt;
                    vipFlow.BalanceAmt = dbalance;
                    vipFlow.BranchId = obj.BranchId;
                    vipFlow.PayAmt = obj.Details2[index].PayAmt;
                    vipFlow.OperDate = obj.OperDate;
                    vipFlow.OperId = obj.OperId;
                    vipFlow.Type = "1";
                    vipFlow.VipId = obj.Details2[index].CardId;
                    vipFlow.SheetId = obj.Id;
                    EntityBiz<VipCashFlowBiz, VipCashFlow>.Proxy.Insert(vipFlow);
                    //插入短信表
                    System.Text.StringBuilder strsql = new System.Text.StringBuilder();
                    // Text values pass through SqlText before being quoted; numbers are written
                    // with ToString, and NEWID() and GetDate() are evaluated by the database.
                    strsql.AppendFormat(@"insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,CreateTime,Status,Memo,OrderId,Balance,OpenId)
                      values (NEWID(),'Cost','" + SqlText(obj.Details2[index].CardId) + "','" + SqlText(vip.VipClsId) + "','" + obj.Details2[index].PayAmt.ToString() + "','" + SqlText(obj.BranchId) + "',GetDate(),0,'','" + SqlText(obj.Id) + "','" + dbalance.ToString() + "','" + SqlText(vip.Other3) + "')");
                    DataBiz<MiscBiz>.Proxy.ExecuteSQL(strsql);
                }
            }

            //单据记录为零售
            RmRetailSales key = new RmRetailSales();
            key.SheetId = obj.Id;
            DataTable ds2 = new DataTable();

            // This procedure runs for every inserted sheet, whatever its payment rows.
            ds2 = Session.GetProcDataTable(key);

            // A message is sent only when the first payment row is a card payment and the
            // Sms_AllowSend_Flag setting is anything other than "0".
            if (obj.Details2[0].PayWay == "E" && DataBiz<SysSettingBiz>.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value != "0")
            {
                AutoSendMessage clsm = new AutoSendMessage();
                // The sheet Id and VipId are joined by '-', e.g. sheet R01 and member V9 give
                // "R01-V9".
                clsm.SheetId = BaseUtil.VarToStr(obj.Id) + "-" + BaseUtil.VarToStr(obj.VipId);
                clsm.ClsType = "4";
                Session.ExecProc(clsm);
            }
        }
        /// <summary>
        /// POS整单促销计算
        /// </summary>
        /// <param name="ItemId">商品编码</param>
        /// <param name="BranchId">门店编码</param>
        /// <param name="VipId">会员编码</param>
        /// <param name="SumAmt">本次销售总额</param>
        /// <param name="SumAmtNoPM">剔除本次整单促销后的销售总额</param>
        /// <param name="ItemBrandIdStr">商品品牌字符串</param>
        /// <param name="ItemClsIdStr">商品类型字符串</param>
        /// <param name="MJType">商品类型字符串</param>
        /// <param name="ItemPromotionId">返回值：整单促销的编号</param>
        /// <param name="ItemStr">返回值：申请赠品字符串</param>
        public virtual void ListByWholeMJCheckOut(string ItemId, string BranchId, string VipId, double SumAmt, double SumAmtNoPM, string ItemBrandIdStr, string ItemClsIdStr, string MJType, out string ItemPromotionId, out string ItemStr)
        {
            // All inputs go onto GetPOSItembyMJ before ExecProc; ItemPromotionId and ItemStr are
            // its output fields, read afterwards.
            GetPOSItembyMJ Key = new GetPOSItembyMJ();
            Key.ItemBrandIdStr = ItemBrandIdStr;
            Key.ItemClsIdStr = ItemClsIdStr;
            Key.MJType = MJType;
            Key.ItemId = ItemId;
            Key.BranchId = BranchId;
            Key.VipId = VipId;
            Key.SumAmt = SumAmt;
            Key.SumAmtNoPM = SumAmtNoPM;
            Session.ExecProc(Key);

            ItemPromotionId = Key.ItemPromotionId;
            ItemStr = Key.ItemStr;


        }

        /// <summary>
        /// 结算是录入条形码
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="VipId"></param>
        /// <param name="ItemClsStr"></param>
        /// <param name="ItemBandStr"></param>
        /// <returns></returns>
        public virtual DataTable ListByItemCheckOutByPJ(string BranchId, string VipId, string ItemClsStr, string ItemBandStr)
        {
            GetItemByCheckOutByPJ Key = new GetItemByCheckOutByPJ();
            Key.BranchId = BranchId;
            Key.VipId = VipId;
            Key.ItemClsStr = ItemClsStr;
            Key.ItemBandStr = ItemBandStr;
            return Session.GetProcDataTable(Key);
        }
        /// <summary>
        /// 获取会员消费数据
        /// </summary>
        /// <param name="VipId">会员编码</param>
        /// <param name="DateFlag"></param>
        public virtual DataTable GetVipConData(string VipId, string DateFlag)
        {
            // The DAO is queried twice, with 0 and with 1 as the last argument, and the second
            // result's rows are appended to a copy of the first by position, so both must share
            // column order and the second may not have more columns.
            DataTable table1 = new DataTable();
            DataTable table2 = DbUtil.ConvertTableFromReader(Get<RetailEntryDao>().GetVipConData(VipId, DateFlag, 0));
            DataTable table3 = DbUtil.ConvertTableFromReader(Get<RetailEntryDao>().GetVipConData(VipId, DateFlag, 1));
            table1 = table2.Copy();
            foreach (DataRow row in table3.Rows)
            {
                table1.Rows.Add(row.ItemArray);
            }
            return table1;
        }

        /// <summary>
        /// 销售查询界面查询单据头
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="OperId"></param>
        /// <param name="SellWay"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public virtual DataTable GetSheetTable(string SheetId, string OperId, string SellWay, string BeginDate, string EndDate, string BranchId)
        {
            // This and the query methods after it pass their arguments unchanged to RetailEntryDao
            // and convert the result with DbUtil.ConvertTable; the flag, memo and name lookups
            // return the DAO's value directly.
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetSheetTable(SheetId, OperId, SellWay, BeginDate, EndDate, BranchId));
        }
        /// <summary>
        /// 根据单据号查询销售查询详细单据
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public virtual DataTable SearchItemBySheet(string SheetId)
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().SearchItemBySheet(SheetId));
        }

        /// <summary>
        /// 实时报表综合查询主表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="PayWay"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public virtual DataTable GetAllIncomeBanlanceTable(string BranchId, string OperId, string DateFrom, string DateTo, string PayWay, string UserID)
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetAllIncomeBanlanceTable(BranchId, OperId, DateFrom, DateTo, PayWay, UserID));
        }

        public virtual DataTable GetPayWayForCoin(string BranchId, string OperId, string Date, string PassList)
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetPayWayForCoin(BranchId, OperId, Date, PassList));
        }
        public virtual DataTable GetAllPayWay()
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetAllPayWay());
        }

        public virtual DataTable GetCPM(string BranchId, string OperId, string CurrentDate, string PayWay, string Coin)
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetCPM(BranchId, OperId, CurrentDate, PayWay, Coin));
        }

        /// <summary>
        /// Returns the DAO's success flag unchanged; HandInAmt and CardNumber are passed through as
        /// given.
        /// </summary>
        public virtual bool AddPayAndCheckAccountFlow(string BranchId, string OperId, string Date, string PayWay, string CoinId, decimal HandInAmt, int CardNumber)
        {
            return Get<RetailEntryDao>().AddPayAndCheckAccountFlow(BranchId, OperId, Date, PayWay, CoinId, HandInAmt, CardNumber);
        }

        public virtual bool SavePayAndCheckAccountFlow(string BranchId, string OperId, string Date, string PayWay, string CoinId, decimal DepositAmt, decimal FactAmt, decimal FactCardCount, decimal DiffAmt, string Memo, string CheckOperId, string Flag, string DutyTime, decimal NonBusinessAmt)
        {
            return Get<RetailEntryDao>().SavePayAndCheckAccountFlow(BranchId, OperId, Date, PayWay, CoinId, DepositAmt, FactAmt, FactCardCount, DiffAmt, Memo, CheckOperId, Flag, DutyTime, NonBusinessAmt);
        }

        public virtual string GetFlag(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            return Get<RetailEntryDao>().GetFlag(BranchId, OperId, Date, PayWay, CoinId);
        }
        public virtual string GetSaveFlag(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            return Get<RetailEntryDao>().GetSaveFlag(BranchId, OperId, Date, PayWay, CoinId);
        }

        public virtual string GetMemo(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            return Get<RetailEntryDao>().GetMemo(BranchId, OperId, Date, PayWay, CoinId);
        }
        public virtual string GetPayWayName(string PayWayId)
        {
            return Get<RetailEntryDao>().GetPayWayName(PayWayId);
        }

        public virtual string GetCoinName(string CoinId)
        {
            return Get<RetailEntryDao>().GetCoinName(CoinId);
        }
        /// <summary>
        /// 绑定退货的商品
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public virtual DataTable GetReturnItem(string SheetId)
        {
            return DbUtil.ConvertTable(Get<RetailEntryDao>().GetReturnItem(SheetId));
        }
        #endregion
    }
}
