/*
 * Records member cash flows and shift payment settlements uploaded from POS, serves sync-id and
 * pick-up lookups, and runs member point exchange and point-to-balance transfer, all through calls
 * on Db. The write methods follow one pattern: Db.ClearParameters, named Db.Add…P calls, an
 * execute call, then Db.CommitTrans inside a Db.BeginTrans bracket. On failure they call
 * Db.RollBackTrans and rethrow, except IntegralTransfer, which returns false. Read methods either
 * run fixed SQL text or call stored procedures by name and hand back the first table or the whole
 * DataSet. Because every call goes through the shared static Db, each method's clear–add–execute
 * steps must stay in their written order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;
using Quanerel.Core;
using ElleRio.Sheet;
using ElleRio.BaseInfo;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {       
        #region 会员充值消费退款

        /// <summary>
        /// 会员消费流水
        /// </summary>
        public static List<VipCashFlowEntity> InsertVipCashFlowEntity(List<VipCashFlowEntity> list)
        {
            // Failed entities are collected here. Each failure goes to ThrowVipCashFlowException,
            // which rethrows, so the first failure ends the loop by exception and a normal return
            // hands back this list empty.
            List<VipCashFlowEntity> fail = new List<VipCashFlowEntity>();
            string sql = @"INSERT INTO [dbo].[VipCashFlow]
                                       ([VipId]
                                       ,[AcqtualAmt]
                                       ,[PayAmt]
                                       ,[BalanceAmt]
                                       ,[PresentAmt]
                                       ,[Type]
                                       ,[OperId]
                                       ,[OperDate]
                                       ,[BranchId]
                                       ,[Memo]
                                       ,[SheetId]
                                       ,[ItemId]
                                       ,[UseCounter]
                                       ,[SalesMan]
                                       ,[DutyTime])
                                 VALUES
                                       (@VipId
                                       ,@AcqtualAmt
                                       ,@PayAmt
                                       ,@BalanceAmt
                                       ,@PresentAmt
                                       ,@Type
                                       ,@OperId
                                       ,@OperDate
                                       ,@BranchId
                                       ,@Memo
                                       ,@SheetId
                                       ,@ItemId
                                       ,@UseCounter
                                       ,@SalesMan
                                       ,@DutyTime)";
            // Each entity gets its own Db.BeginTrans / Db.CommitTrans bracket. A failure on one
            // entity calls Db.RollBackTrans for that bracket only and leaves earlier entities'
            // brackets as they were.
            foreach (VipCashFlowEntity vipCashFlowEntity in list)
            {
                try
                {
                    Db.BeginTrans();
                    Db.ClearParameters();
                    Db.AddStrP("VipId", BaseUtil.VarToStr(vipCashFlowEntity.VipId));
                    Db.AddStrP("AcqtualAmt", BaseUtil.VarToStr(vipCashFlowEntity.AcqtualAmt));
                    Db.AddStrP("PayAmt", BaseUtil.VarToStr(vipCashFlowEntity.PayAmt));
                    Db.AddStrP("BalanceAmt", BaseUtil.VarToStr(vipCashFlowEntity.BalanceAmt));
                    Db.AddStrP("PresentAmt", BaseUtil.VarToStr(vipCashFlowEntity.PresentAmt));
                    Db.AddStrP("Type", BaseUtil.VarToStr(vipCashFlowEntity.Type));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(vipCashFlowEntity.OperId));
                    Db.AddStrP("BranchId", BaseUtil.VarToStr(vipCashFlowEntity.BranchId));
                    Db.AddStrP("Memo", BaseUtil.VarToStr(vipCashFlowEntity.Memo));
                    Db.AddStrP("SheetId", BaseUtil.VarToStr(vipCashFlowEntity.SheetId));
                    Db.AddStrP("ItemId", BaseUtil.VarToStr(vipCashFlowEntity.ItemId));
                    Db.AddStrP("UseCounter", BaseUtil.VarToStr(vipCashFlowEntity.UseCounter));
                    Db.AddStrP("SalesMan", BaseUtil.VarToStr(vipCashFlowEntity.SalesMan));
                    // DutyTime is sent as a date only in yyyy-MM-dd form, so any time-of-day part
                    // is dropped. The same format is used for the procedure call further down.
                    Db.AddStrP("DutyTime", vipCashFlowEntity.DutyTime.ToString("yyyy-MM-dd"));

                    // OperDate is a string and is cut to its first 20 characters before parsing.
                    // For example, a 27-character value keeps only characters 0–19. If
                    // DateTime.Parse cannot read the result, it throws FormatException, which
                    // lands in the catch below.
                    if (vipCashFlowEntity.OperDate.Length > 20)
                    {
                        vipCashFlowEntity.OperDate = vipCashFlowEntity.OperDate.Substring(0, 20);
                    }
                    DateTime operDatetime = DateTime.Parse(vipCashFlowEntity.OperDate);
                    // The normalized yyyy-MM-dd HH:mm:ss text is written back onto the caller's
                    // entity. The procedure parameters further down therefore see the normalized
                    // value, not the raw upload.
                    vipCashFlowEntity.OperDate = operDatetime.ToString("yyyy-MM-dd HH:mm:ss");
                    Db.AddStrP("OperDate", DateUtil.Format(BaseUtil.VarToDate(BaseUtil.VarToStr(vipCashFlowEntity.OperDate))));

                    // Only the table insert depends on Type. For Type "0" no VipCashFlow row is
                    // written, but the procedure call below still runs for every entity, including
                    // Type "0".
                    if (vipCashFlowEntity.Type != "0") //记积分流水；
                    {
                        Db.Exec(sql,30);
                    }

                    // Parameters are cleared again because the procedure takes a different set.
                    // AcqtualAmt is passed as Deposit and PayAmt as ReturnPayAmt, both converted
                    // to floats rather than strings.
                    Db.ClearParameters();
                    Db.AddStrP("VipId", BaseUtil.VarToStr(vipCashFlowEntity.VipId));
                    Db.AddFloatP("Deposit", BaseUtil.VarToFloat(vipCashFlowEntity.AcqtualAmt));
                    Db.AddFloatP("BalanceAmt", BaseUtil.VarToFloat(vipCashFlowEntity.BalanceAmt));
                    Db.AddFloatP("ReturnPayAmt", BaseUtil.VarToFloat(vipCashFlowEntity.PayAmt));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(vipCashFlowEntity.OperId));
                    Db.AddStrP("OperBranchId", BaseUtil.VarToStr(vipCashFlowEntity.BranchId));
                    Db.AddStrP("OperDate", BaseUtil.VarToStr(vipCashFlowEntity.OperDate));
                    Db.AddStrP("Type", BaseUtil.VarToStr(vipCashFlowEntity.Type));
                    // OperType is fixed at "1" for every entity sent from this method.
                    Db.AddStrP("OperType", "1");
                    Db.AddStrP("DutyTime", vipCashFlowEntity.DutyTime.ToString("yyyy-MM-dd"));
                    Db.ExecByOracle("Vip_Pr_VipCashFlowUpLoad");
                    Db.CommitTrans();
                }
                catch (Exception ex)
                {
                    ThrowVipCashFlowException(fail, vipCashFlowEntity, ex);
                }
            }
            return fail;
        }
        #endregion

        #region 统一业绩
        /// <summary>
        /// Counts PayAndCheckAccountFlow rows for one branch, paying operator, calendar day and
        /// duty time whose CheckAccountFlag is '1', and returns true when the count is above zero.
        /// Values are placed into the SQL text with single quotes doubled. CONVERT style 120
        /// renders PayOperDate as yyyy-mm-dd, so the first 10 characters of Date must be in that
        /// form to match. Date must have at least 10 characters, or Substring throws.
        /// </summary>
        public static bool HasAccount(string BranchId, string OperId, string Date, string DutyTime)
        {
            string sql = string.Format(@"select Count(1) from [dbo].[PayAndCheckAccountFlow] 
                                         where BranchId='{0}' and PayOperId='{1}' and convert(varchar(10),PayOperDate,120)='{2}'  and  DutyTime='{3}' and CheckAccountFlag='1' ",
                                         BaseUtil.VarToStr(BranchId).Replace("'", "''"),
                                         BaseUtil.VarToStr(OperId).Replace("'", "''"),
                                         Date.Substring(0, 10).Replace("'", "''"),
                                         BaseUtil.VarToStr(DutyTime).Replace("'", "''"));
            if (BaseUtil.VarToInt(Db.GetScalar(sql))>0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// 统一业绩
        /// </summary>
        public static List<PayAndCheckAccountFlowEntity> InsertPayAndCheckAccountFlowEntity(List<PayAndCheckAccountFlowEntity> list, string BranchId, string OperId, string Date, string DutyTime = "", string Retail_PayAccount_Flag = "")
        {
            // Any flag value other than "1", including the default empty string, first deletes the
            // existing rows for this branch, operator, day and duty time, so the list replaces
            // them. With "1" the delete is skipped and rows are only added. The delete runs before
            // the loop and outside its per-row brackets.
            if (Retail_PayAccount_Flag != "1")//POS上传时只插入没有的数据
            {
                string sql1 = @"delete from [dbo].[PayAndCheckAccountFlow] 
                                         where BranchId=@BranchId and PayOperId=@PayOperId and convert(varchar(10),PayOperDate,120)=@PayOperDate  and  DutyTime=@DutyTime";
                Db.ClearParameters();
                Db.AddStrP("BranchId", BaseUtil.VarToStr(BranchId));
                Db.AddStrP("PayOperId", BaseUtil.VarToStr(OperId));
                // Only the first 10 characters of Date are compared with the day that style 120
                // produces. A shorter Date makes Substring throw before the delete runs.
                Db.AddStrP("PayOperDate", Date.Substring(0, 10));
                Db.AddStrP("DutyTime", BaseUtil.VarToStr(DutyTime));
                Db.Exec(sql1, 30);
            }


            List<PayAndCheckAccountFlowEntity> fail = new List<PayAndCheckAccountFlowEntity>();
            string sql = @"INSERT INTO [dbo].[PayAndCheckAccountFlow]
                                       ([BranchId] 
                                       ,[PayOperId] 
                                       ,[PayOperDate]
                                       ,[PayWay]
                                       ,[CoinId]
                                       ,[CardCount]
                                       ,[PayAmt]
                                       ,[DepositAmt]
                                       ,[FactAmt]
                                       ,[DiffAmt]
                                       ,[OperId]
                                       ,[CheckAccountFlag]
                                       ,[CheckOperDate]
                                       ,[Memo]
                                       ,[DutyTime])
                                 VALUES
                                       (@BranchId
                                       ,@PayOperId
                                       ,@PayOperDate
                                       ,@PayWay
                                       ,@CoinId
                                       ,@CardCount
                                       ,@PayAmt
                                       ,@DepositAmt
                                       ,@FactAmt
                                       ,@DiffAmt
                                       ,@OperId
                                       ,@CheckAccountFlag
                                       ,@CheckOperDate
                                       ,@Memo
                                       ,@DutyTime)";
            // Each row has its own Db.BeginTrans / Db.CommitTrans bracket, as in
            // InsertVipCashFlowEntity. The first failure rethrows through
            // ThrowPayAndCheckAccountFlowException and ends the loop.
            foreach (PayAndCheckAccountFlowEntity entity in list)
            {
                try
                {
                    Db.BeginTrans();
                    Db.ClearParameters();
                    Db.AddStrP("BranchId", BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP("PayOperId", BaseUtil.VarToStr(entity.PayOperId));
                    Db.AddStrP("PayOperDate", BaseUtil.VarToStr(entity.PayOperDate));
                    Db.AddStrP("PayWay", BaseUtil.VarToStr(entity.PayWay));
                    Db.AddStrP("CoinId", BaseUtil.VarToStr(entity.CoinId));
                    Db.AddStrP("CardCount", BaseUtil.VarToStr(entity.CardCount));
                    Db.AddFloatP("PayAmt", BaseUtil.VarToFloat(entity.PayAmt));
                    Db.AddFloatP("DepositAmt", BaseUtil.VarToFloat(entity.DepositAmt));
                    Db.AddFloatP("FactAmt", BaseUtil.VarToFloat(entity.FactAmt));
                    Db.AddFloatP("DiffAmt", BaseUtil.VarToFloat(entity.DiffAmt));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                    // Every row is written with CheckAccountFlag "0". HasAccount counts only '1',
                    // so it does not count rows inserted here.
                    Db.AddStrP("CheckAccountFlag", "0");
                    Db.AddStrP("CheckOperDate", BaseUtil.VarToStr(entity.CheckOperDate));
                    Db.AddStrP("Memo", BaseUtil.VarToStr(entity.Memo));
                    // DutyTime comes from the method argument, not from the entity, so all rows
                    // written by one call share the same duty time.
                    Db.AddStrP("DutyTime", BaseUtil.VarToStr(DutyTime));//班次
                    Db.Exec(sql, 30);
                    Db.CommitTrans();
                }
                catch (Exception ex)
                {
                    ThrowPayAndCheckAccountFlowException(fail, entity, ex);
                }
            }
            return fail;
        }

        #endregion

        #region 销售销退
        /// <summary>
        /// 出错处理
        /// </summary>
        private static void ThrowException(List<RetailEntity> fail, RetailEntity entity, Exception ex)
        {
            // Adds the entity to the caller's fail list, calls Db.RollBackTrans, then rethrows.
            // Using "throw ex" restarts the exception's stack trace at this line.
            fail.Add(entity);
            Db.RollBackTrans();
            throw ex;
        }
        #endregion

        #region 会员充值
        /// <summary>
        /// 会员消费流水 出错处理
        /// </summary>
        private static void ThrowVipCashFlowException(List<VipCashFlowEntity> fail, VipCashFlowEntity entity, Exception ex)
        {
            // Same steps as the retail helper: record the entity, call Db.RollBackTrans, then
            // rethrow with "throw ex", which resets the stack trace. Because it always throws,
            // InsertVipCashFlowEntity never reaches its return after a failure.
            fail.Add(entity);
            Db.RollBackTrans();
            throw ex;
        }
        /// <summary>
        /// 统一业绩 出错处理
        /// </summary>
        private static void ThrowPayAndCheckAccountFlowException(List<PayAndCheckAccountFlowEntity> fail, PayAndCheckAccountFlowEntity entity, Exception ex)
        {
            // Records the settlement row, calls Db.RollBackTrans and rethrows. The delete run
            // earlier by InsertPayAndCheckAccountFlowEntity lies outside the bracket this call
            // targets.
            fail.Add(entity);
            Db.RollBackTrans();
            throw ex;
        }
        /// <summary>
        /// 会员充值表 出错处理
        /// </summary>
        private static void ThrowVipRechargeException(List<VipRechargeEntity> fail, VipRechargeEntity entity, Exception ex)
        {
            // Same record, roll back and rethrow sequence as the other helpers, typed for recharge
            // entities.
            fail.Add(entity);
            Db.RollBackTrans();
            throw ex;
        }
        #endregion
        //下载
        #region 销售销退
        public static DataSet GetRetail(int flowId, out int outFlowId)
        {
            DataSet tableSet = null;
            try
            {
                // Returns the Id of every Retail row, aliased SheetId, with no filter.
                string commandText = @"  select Sheet.Id as SheetId from Retail Sheet";
                tableSet = Db.GetDateSetByText(commandText);
                // outFlowId is set to -1 only after the query returns. If the query throws, the
                // exception is rethrown and the out value is never read.
                outFlowId = -1;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }

        public static DataSet GetRetail(string branchId)
        {
            DataSet tableSet = null;
            try
            {

                Db.AddStrP("BranchId", branchId);
                // The result is whatever WCF_Pr_Get_RetailSyncId returns for the BranchId
                // parameter. Exceptions are rethrown with "throw exception", which resets their
                // stack trace.
                tableSet = Db.GetDateSetBySql("WCF_Pr_Get_RetailSyncId");
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        #endregion
        #region 会员充值
        public static DataSet GetVipRecharge(int flowId, out int outFlowId)
        {
            DataSet tableSet = null;
            try
            {
                // Same shape as GetRetail: every VipRecharge Id as SheetId, with outFlowId set to
                // -1 after the query.
                string commandText = @"  select Sheet.Id as SheetId from VipRecharge Sheet";
                tableSet = Db.GetDateSetByText(commandText);
                outFlowId = -1;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        public static DataSet GetVipRecharge(string branchId)
        {
            DataSet tableSet = null;
            try
            {

                Db.AddStrP("BranchId", branchId);
                // Branch-filtered sync ids come from WCF_Pr_Get_VipRechargeSyncId, called with
                // only the BranchId parameter.
                tableSet = Db.GetDateSetBySql("WCF_Pr_Get_VipRechargeSyncId");
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        #endregion

        #region 会员消费流水表
        public static DataSet GetVipCashFlow(int flowId, out int outFlowId)
        {
            DataSet tableSet = null;
            try
            {
                // In VipCashFlow the key column is FlowId, aliased SheetId so the result has the
                // same column name as the retail and recharge lists.
                string commandText = @"  select Sheet.FlowId as SheetId from VipCashFlow Sheet";
                tableSet = Db.GetDateSetByText(commandText);
                outFlowId = -1;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        public static DataSet GetVipCashFlow(string branchId)
        {
            DataSet tableSet = null;
            try
            {

                Db.AddStrP("BranchId", branchId);
                // Branch-filtered cash-flow sync ids come from WCF_Pr_Get_VipCashFlowSyncId.
                tableSet = Db.GetDateSetBySql("WCF_Pr_Get_VipCashFlowSyncId");
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        #endregion
        //从中心库POS得到比当前门店POS数据库流水大的记录数
        public static DataSet GetEntityListMaxFlowIds(string branchId)
        {
            DataSet tableSet = null;
            try
            {

                Db.AddStrP("BranchId", branchId);
                // The whole result, possibly several tables, is returned as the DataSet from
                // WCF_Pr_Get_EntityMaxFlowList.
                tableSet = Db.GetDateSetBySql("WCF_Pr_Get_EntityMaxFlowList");
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return tableSet;
        }
        /// <summary>
        /// 校验积分兑换条件是否满足
        /// </summary>
        public static DataTable GetVipIntegralChange(string vipId, string branchId, string vipClsId, double integral)
        {
            DataTable resultTab = new DataTable();
            DataSet result = new DataSet();
            Db.AddStrP("VipId", vipId);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("VipClsId", vipClsId);
            Db.AddFloatP("Integral", integral);
            // ResultText is registered as an integer output parameter, but this method reads only
            // the returned table, not this output.
            Db.AddIntPOut("ResultText");
            // The procedure is run through Db.ExecByOracle and then again through
            // Db.GetDateSetBySql. The second call supplies the DataSet whose first table is
            // returned.
            Db.ExecByOracle("Vip_Pr_ValideIntegralExchange");
            result = Db.GetDateSetBySql("Vip_Pr_ValideIntegralExchange");
            // When no DataSet comes back, the empty DataTable created at the top is returned
            // instead of null.
            if (result != null&&result.Tables != null)
            {
                resultTab = result.Tables[0];
            }

            return resultTab;
        }

        /// <summary>
        /// 获取积分兑换中该会员拥有多少这种商品
        /// </summary>
        public static double GetVipOnGiftNumberHasExchange(string branchId, string vipId, string itemId, string barcode)
        {
            double exchangedQty = 0;
            try
            {
                // Sums ItemQty over approved exchange lines for this branch, item, barcode and
                // member whose ApproveDate lies inside an active plan (EffectFlag '1', PlanFlag
                // '0', today between BeginDate and EndDate). Rows with no matching plan drop out
                // because the WHERE compares against the plan's NULL dates. A plan applies to
                // every member class when VipClsId is empty, or when the member's class followed
                // by a comma occurs in it; class "A1" matches the list "A1,B2,". A plan applies to
                // every branch when its BranchId is '*'.
                string strSql = @"SELECT SUM(a.ItemQty) AS ItemQty FROM dbo.IntegralExChangeEntry a LEFT JOIN dbo.IntegralExChange b ON a.SheetId = b.Id 
                                    LEFT JOIN vip c ON b.VipId = c.Id LEFT JOIN (SELECT * FROM GiftExChangePlanManage WHERE EffectFlag='1' AND PlanFlag='0' 
                                    AND  CONVERT(VARCHAR(10),GETDATE(),120) BETWEEN BeginDate AND EndDate   ) d  ON a.ItemId=d.ItemId AND a.Barcode=d.Barcode 
                                 AND (d.VipClsId='' OR CHARINDEX(ISNULL(c.VipClsId,'')+',',d.VipClsId,0)>0) AND (d.BranchId = '*' OR d.BranchId=b.BranchId) 
                                 WHERE  b.ApproveDate BETWEEN d.BeginDate AND d.EndDate AND b.ApproveFlag = '1' 
                                 AND b.BranchId = '" + BaseUtil.VarToStr(branchId).Trim().Replace("'", "''") + " ' " +
                                   " AND a.ItemId = '" + BaseUtil.VarToStr(itemId).Trim().Replace("'", "''") + "'" +
                                   " AND a.Barcode = '" + BaseUtil.VarToStr(barcode).Trim().Replace("'", "''") + "'" +
                                   " AND b.VipId= '" + BaseUtil.VarToStr(vipId).Trim().Replace("'", "''") + "'";
                // SUM without GROUP BY returns one row even when no line matches, so the row check
                // passes and the first cell is converted with BaseUtil.VarToFloat.
                DataTable result = Db.GetTable(strSql);
                if (result != null && result.Rows.Count > 0)
                {
                    exchangedQty = BaseUtil.VarToFloat(result.Rows[0][0]);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return exchangedQty;
        }

        #region POS退货
        public static DataTable GetReturnMoneyById(string SheetId, string branchs)
        {
            DataTable resultTab = new DataTable();
            DataSet result = new DataSet();
            // The escaped SheetId is used only in the two text queries. The procedure call below
            // receives the raw value as a parameter.
            string safeSheetId = BaseUtil.VarToStr(SheetId).Replace("'", "''");
            string strSql = string.Format(@"select COUNT(*) 
                                              from Retail
                                             where VoucherId='{0}' and 
                                                   SellWay='B'", safeSheetId);
            // Returns null when a Retail row already carries this voucher with SellWay 'B'.
            if (BaseUtil.VarToInt(Db.GetScalar(strSql)) > 0)
            {
                return null;
            }
            strSql = string.Format(@"select COUNT(*) 
                                      from RetailIndent a
                                inner join RetailIndentEntry b on a.Id = b.SheetId
                                     where a.VoucherId='{0}' and
                                           ISNULL(b.FinishQty,0)>0 ", safeSheetId);
            // Returns null when any line of an indent on this voucher has FinishQty above zero,
            // with NULL treated as 0.
            if (BaseUtil.VarToInt(Db.GetScalar(strSql)) > 0)
            {
                return null;
            }
            Db.AddStrP("SheetId", SheetId);
            Db.AddStrP("Branchs", branchs);
            // Wcf_Pr_Get_PickUpData serves three lookups told apart by Type: "0" here, "1" in
            // GetRetailIndentEntityById and "2" in GetDeliveryNoteEntryById.
            Db.AddStrP("Type", "0");
            Db.ExecByOracle("Wcf_Pr_Get_PickUpData");
            result = Db.GetDateSetBySql("Wcf_Pr_Get_PickUpData");
            Db.Clear();
            if (result != null && result.Tables != null)
            {
                resultTab = result.Tables[0];
            }

            // Callers can tell the cases apart: null means one of the two checks stopped the
            // lookup, and an empty table means the procedure gave no DataSet.
            return resultTab;
        }
        #endregion

        #region POS提货
        public static DataTable GetRetailIndentEntityById(string SheetId, string branchs)
        {
            DataTable resultTab = new DataTable();
            DataSet result = new DataSet();
            Db.AddStrP("SheetId", SheetId);
            Db.AddStrP("Branchs", branchs);
            // Type "1" selects the pick-up branch of the shared procedure. As in the other
            // lookups, it runs twice and the first table of the second run is returned.
            Db.AddStrP("Type", "1");
            Db.ExecByOracle("Wcf_Pr_Get_PickUpData");
            result = Db.GetDateSetBySql("Wcf_Pr_Get_PickUpData");
            if (result != null && result.Tables != null)
            {
                resultTab = result.Tables[0];
            }

            return resultTab;
        }
        #endregion

        #region 送货提货单管理
        public static DataTable GetDeliveryNoteEntryById(string SheetId, string branchs)
        {
            DataTable resultTab = new DataTable();
            DataSet result = new DataSet();
            Db.AddStrP("SheetId", SheetId);
            Db.AddStrP("Branchs", branchs);
            // Type "2" selects the delivery-note branch of the shared procedure.
            Db.AddStrP("Type","2");
            Db.ExecByOracle("Wcf_Pr_Get_PickUpData");
            result = Db.GetDateSetBySql("Wcf_Pr_Get_PickUpData");
            if (result != null && result.Tables != null)
            {
                resultTab = result.Tables[0];
            }

            return resultTab;
        }
        #endregion
        /// <summary>
        /// 选择积分兑换礼品
        /// </summary>
        public static DataTable GetGiftByIntegralExchange(string vipId, string branchId, string vipClsId, double integral,string strWhere,string itemBrandId,string itemClsId)
        {
            DataSet result = new DataSet();
            DataTable resultTab = new DataTable();
            Hashtable pValue = new Hashtable();
            pValue["VipId"] = vipId;
            pValue["BranchId"] = branchId;
            pValue["VipClsId"] = vipClsId;
            pValue["Integral"] = integral;
            pValue["StrWhere"] = strWhere;
            pValue["ItemBrandId"] = itemBrandId;
            pValue["ItemClsId"] = itemClsId;
            // All seven values, including the free-form StrWhere, are passed by name in the
            // Hashtable to Vip_Pr_GetGiftByIntegralExchange.
            result = Db.GetDataSet(pValue, "Vip_Pr_GetGiftByIntegralExchange");
            if (result != null && result.Tables != null)
            {
                resultTab = result.Tables[0];
            }
            return resultTab;
        }
        public static bool IntegralExchange(string branchId, string vipId, double integral, string operId, List<IntegralExchangeEntryEntity> giftList, out List<string> list,bool IsYs = false)
        {
            list = null;
            Db.AddStrP("SheetType", "VD");
            Db.AddStrP("OperBranchId", branchId);
            Db.AddStrPOut("SheetNo");
            // The sheet number is fetched through the SheetNo output parameter before
            // Db.BeginTrans, so this call lies outside the bracket that follows.
            Db.ExecByOracle("sys_pr_get_sheetno");
            string sheetNo = BaseUtil.VarToStr(Db.GetOutPValue("SheetNo"));
            string vipGiftPlanFlag = "0";
            string prefix = "[LQ]";
            // Only the first gift decides the plan flag. For example, a first ItemId of "[LQ]X"
            // sets "1" for the whole sheet. An empty list leaves "0", and the header is still
            // written and approved with no lines. A null giftList throws here, before any insert.
            if (giftList.Count > 0 && giftList[0].ItemId.IndexOf(prefix) > -1)
            {
                vipGiftPlanFlag = "1";
            }
            string strSqlIntegralExChange = @"INSERT INTO [dbo].[IntegralExChange]
                                ([Id]
                               ,[Type]
                               ,[BranchId]
                               ,[VipId]
                               ,[TotalIntegral]
                               ,[OperId]
                               ,[OperDate]
                               ,[OperBranchId]
                               ,[ApproveOper]
                               ,[ApproveDate] 
                               ,[ApproveFlag] 
                               ,[Memo]
                               ,[PlanFlag])
                                 VALUES
                                       (@Id
                                       ,@Type
                                       ,@BranchId
                                       ,@VipId
                                       ,@TotalIntegral
                                       ,@OperId
                                       ,@OperDate
                                       ,@OperBranchId
                                       ,@ApproveOper
                                       ,@ApproveDate 
                                       ,@ApproveFlag
                                       ,@Memo
                                       ,@PlanFlag)";
            // An exception inside this transaction rolls it back and is rethrown.
            Db.BeginTrans();
            try
            {
            Db.ClearParameters();
            Db.AddStrP("Id", sheetNo);
            Db.AddStrP("Type", "VD");
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("VipId", vipId);
            Db.AddFloatP("TotalIntegral", integral);
            Db.AddStrP("OperId", operId);
            // OperDate and ApproveDate each take their own DateTime.Now, and the header is stored
            // already approved, with ApproveFlag "1" and operId as the approver.
            Db.AddDateP("OperDate", DateTime.Now);
            Db.AddStrP("OperBranchId", branchId);
            Db.AddStrP("ApproveOper", operId);
            Db.AddDateP("ApproveDate", DateTime.Now);
            Db.AddStrP("ApproveFlag", "1");
            Db.AddStrP("Memo", "门店POS积分兑换生成");
            Db.AddStrP("PlanFlag", vipGiftPlanFlag);
            Db.Exec(strSqlIntegralExChange, 30);

            string strSqlIntegralExChangeEntry = @"INSERT INTO [dbo].[IntegralExChangeEntry]
                                ([SheetId]
                                ,[Sequence]
                                ,[ItemId]
                                 ,[Barcode]
                                ,[UnitId]
                                ,[Integral]
                                ,[ItemQty]
                                ,[PlanFlag]
                                ,[TaxRate],[ItemOnPlanQty],[LimitQty])
                                 VALUES
                                       (@SheetId
                                       ,@Sequence
                                       ,@ItemId
                                       ,@Barcode
                                       ,@UnitId
                                       ,@Integral
                                       ,@ItemQty
                                       ,@PlanFlag
                                       ,@TaxRate,@ItemOnPlanQty,@LimitQty)";

            Db.ClearParameters();
            // Line numbers run 1, 2, 3… in giftList order.
            int sequence = 1;
            string getTaxRateSql = @"select ISNULL(SalesTaxRate,0) as TaxRate from Item where Id='{0}' ";
            double TaxRate = 0;
            foreach (IntegralExchangeEntryEntity entity in giftList)
            {
                if ("1" == vipGiftPlanFlag)
                {
                    // The prefix is removed from the caller's own entity objects, so "[LQ]A"
                    // becomes "A" in the inserted line and in the caller's list afterwards.
                    entity.ItemId = entity.ItemId.Replace(prefix, "");
                }
                // The tax rate comes from Item.SalesTaxRate for the stripped ItemId, with NULL
                // read as 0.
                DataTable tb = Db.GetTable(string.Format(getTaxRateSql, BaseUtil.VarToStr(entity.ItemId).Replace("'", "''")));
                if (tb != null && tb.Rows.Count > 0)
                {
                    TaxRate = BaseUtil.VarToFloat(tb.Rows[0][0]);
                }

                // Parameters are cleared for each line before its own parameters are added.
                Db.ClearParameters();
                Db.AddStrP("SheetId", sheetNo);
                Db.AddIntP("Sequence", sequence);
                Db.AddStrP("ItemId", entity.ItemId);
                Db.AddStrP("Barcode", entity.Barcode);
                Db.AddStrP("UnitId", entity.UnitId);
                // Each line stores its own ItemTotalIntegral. The header total is the integral
                // argument, and the code does not compare the two.
                Db.AddFloatP("Integral", entity.ItemTotalIntegral);
                Db.AddFloatP("ItemQty", entity.ItemQty);
                Db.AddFloatP("ItemOnPlanQty", entity.ItemOnPlanQty);
                 Db.AddFloatP("LimitQty", entity.LimitQty);
                Db.AddStrP("PlanFlag", vipGiftPlanFlag);
                Db.AddFloatP("TaxRate", TaxRate);
                Db.Exec(strSqlIntegralExChangeEntry,30);
                sequence++;
            }
            Hashtable pValue = new Hashtable();
            pValue["SheetId"] = sheetNo;
            // IsYs chooses which approval procedure runs on the new sheet, inside the same bracket
            // as the inserts.
            if (IsYs == false)
            {
                Db.GetDataSet(pValue, "Vip_Pr_Approve_IntegralExChange");
            }
            else
            {
                Db.GetDataSet(pValue, "Vip_Pr_Approve_IntegralExChange_Ys");
            }

            Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                // A bare "throw;" keeps the original stack trace, unlike the Throw… helpers above.
                throw;
            }
            // The ticket lookup runs after Db.CommitTrans. list stays null unless the plan flag is
            // "1" and the query returns a DataSet with at least one table; it then holds one
            // GiftTicketId per row, possibly none.
            if ("1" == vipGiftPlanFlag)
            {
                DataSet ticketSet = Db.GetDateSetByText(@"select [GiftTicketId] from [GiftTicketActivityEntry] a where a.SheetId in (select b.Id from GiftTicketActivity b where b.SheetId = '" + sheetNo + "')");
                if (ticketSet != null && ticketSet.Tables.Count > 0)
                {
                    list = new List<string>();
                    for (int i = 0; i < ticketSet.Tables[0].Rows.Count; i++)
                    {
                        list.Add(Convert.ToString(ticketSet.Tables[0].Rows[i]["GiftTicketId"]));
                    }
                }
            }
            // Every path that does not throw returns true, so callers learn of failures only
            // through exceptions.
            return true;
        }

        public static bool IntegralTransfer(string branchId, string vipId, double integral, double TransAmt, string TransFlag, string EncryBalance, string operId)
        {
            try
            {
                Db.BeginTrans();
                Db.ClearParameters();
                Db.AddStrP("VipId", BaseUtil.VarToStr(vipId));
                Db.AddFloatP("TransIntegral", BaseUtil.VarToFloat(integral));
                Db.AddFloatP("TransBalance", BaseUtil.VarToFloat(TransAmt));
                // TransferFlag is always sent as "1" to Transfer_VipCard_IntergralToAmt.
                Db.AddStrP("TransferFlag", "1");
                Db.AddStrP("EncryptBalance", BaseUtil.VarToStr(EncryBalance));
                Db.AddStrP("OperId", BaseUtil.VarToStr(operId));
                Db.AddStrP("OperBranchId", BaseUtil.VarToStr(branchId));
                Db.ExecByOracle("Transfer_VipCard_IntergralToAmt");
                Db.CommitTrans();
                return true;
            }
            catch (Exception)
            {
                // Any exception is passed to Db.RollBackTrans and then swallowed. The caller gets
                // false with no cause, unlike IntegralExchange, which rethrows.
                Db.RollBackTrans();
            }
            return false;
        }
    }
}
