/*
 * Manages settlement sheets that move an amount from one branch's ledger wallet to another's
 * through a remote wallet-transfer service reached at the EvtatixInterface address. The
 * SheetPageController hooks filter the list, supply dropdown data, check both branches and their
 * wallet ids, and build each new sheet's id from payer branch, pay way, payee branch and duty
 * date. SendTransferAccount takes approved sheets in LedgerStatus "0" or "3" and handles each one.
 * It either resumes an earlier applied flow with a status query, or applies and then confirms a
 * transfer, falling back to a query when confirm throws. TransferApply, TransferConfirm and
 * TransferQuery each build an MD5-signed request, post it, and write the outcome onto the sheet
 * and settle record, which the caller then stores. The sheet statuses set here are "1" applied or
 * pending, "2" done, "3" failed and eligible for another run, and "4" left for manual checking.
 */
using ZalvoRa.Core;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model.Retail;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.EvtatixLedger;
using LogConfig;
namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// Sheet page controller bound to EvtatixLedgerSettle; the base class calls the overridden On*
    /// hooks for listing, loading, validating, saving and approving.
    /// </summary>
    public class EvtatixLedgerSettleController : SheetPageController<EvtatixLedgerSettle>
    {
        /// <summary>
        /// Supplies the fixed function id "0930" to the base controller.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0930";
        }

        /// <summary>
        /// Initial data for the list page: the default query date range from the current user's
        /// settings, and the pay-way options mapped to value/text pairs from the ledger plan biz.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                BeginDate = user.SheetQueryDaysBegin,
                EndDate = user.SheetQueryDaysEnd,
                Payways = EntityBiz<EvtatixLedgerPlanBiz, EvtatixLedgerPlan>.Proxy.GetEvtatixLedgerPayWayList().Select(x => new
                {
                    value = x.PayWayCode,
                    text = x.PayWayName
                })
            };
        }
        /// <summary>
        /// Builds the WHERE fragment for the list query from the posted filter object. Every added
        /// clause begins with "and", so the fragment starts as " 1=1 ". Keys not named below are
        /// ignored, and a null obj yields just " 1=1 ".
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                // The four date bounds are only collected inside the loop and applied after it,
                // because the operator-date range needs both ends and the keys can arrive in any
                // order.
                string preOperDateFrom = "";
                string preOperDateTo = "";
                string dutyTimeBegin = "";
                string dutyTimeEnd = "";
                foreach (var item in ((JObject)obj))
                {
                    if (item.Key == "OperDateFrom")
                    {
                        preOperDateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        preOperDateTo = item.Value.ToString();
                    }
                    else if (item.Key == "BeginDateFrom")
                    {
                        dutyTimeBegin = item.Value.ToString();
                    }
                    else if (item.Key == "EndDateTo")
                    {
                        dutyTimeEnd = item.Value.ToString();
                    }
                    else if (item.Key == "LedgerPayWay")
                    {
                        // Each recognised key appends one clause through a SqlUtil helper that
                        // takes sqlFilter by ref; Id, FlowId and ReceiveLedgerCardId go through
                        // AndQDoubleLike, the other columns through AndQSame.
                        SqlUtil.AndQSame(ref sqlFilter, "a.PayWayCode", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "FlowId")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.EvtatixFlowId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "OperId")
                    {
                        // The OperId value is passed through BaseUtil.DecodeKeyAsStr before
                        // matching, so the client sends it in that encoded form rather than as the
                        // raw user id.
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(item.Value)));
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "PaymentBranchId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.PaymentBranchId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "ReceiveBranchId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ReceiveBranchId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "ReceiveLedgerCardId")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.ReceiveLedgerCardId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "LedgerStates")
                    {
                        // The filter key is LedgerStates but the column it restricts is
                        // a.LedgerStatus.
                        SqlUtil.AndQSame(ref sqlFilter, "a.LedgerStatus", BaseUtil.VarToStr(item.Value));
                    }
                }
                // The operator-date clause is added only when OperDateFrom and OperDateTo are both
                // non-empty; a single end on its own adds nothing.
                if (BaseUtil.IsEmpty(preOperDateFrom) == false && BaseUtil.IsEmpty(preOperDateTo) == false)
                {
                    SqlUtil.AndQDate(ref sqlFilter, "a.operDate", preOperDateFrom, preOperDateTo);
                }
                // Unlike the operator dates, each business-date bound is applied on its own.
                // Single quotes are doubled so the value stays inside the SQL literal: a value O'x
                // is written as O''x.
                if (dutyTimeBegin != "")
                {
                    sqlFilter += " and a.BusinessBeginDate >= '" + dutyTimeBegin.Replace("'", "''") + "' ";
                }
                if (dutyTimeEnd != "")
                {
                    sqlFilter += " and a.BusinessEndDate <= '" + dutyTimeEnd.Replace("'", "''") + "' ";
                }
            }
            return sqlFilter;
        }

        /// <summary>
        /// Calls the settle biz Approve with flag true and the session user id. Status is set to 1
        /// before the call, so the returned result only reports success; an exception from Approve
        /// propagates out of this method.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();
            result.Status = 1;
            EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Approve(id, true, Sess.User.ID);
            return result;
        }

        /// <summary>
        /// Builds the extra page data for one sheet. A new sheet gets an empty Details array,
        /// StatusFlag false and an empty record list. A saved sheet gets StatusFlag from
        /// ApproveFlag and its settle records, which are the transfer attempts written by
        /// SendTransferAccount.
        /// </summary>
        protected override object OnLoadPage(EvtatixLedgerSettle entity)
        {
            var listRecord = new List<EvtatixLedgerSettleRecord>();
            if (entity.IsNewEntity)
            {
                return new
                {
                    Details = new JArray(),
                    StatusFlag = false,
                    Payways = EntityBiz<EvtatixLedgerPlanBiz, EvtatixLedgerPlan>.Proxy.GetEvtatixLedgerPayWayList().Select(x => new
                    {
                        value = x.PayWayCode,
                        text = x.PayWayName
                    }),
                    SettleRecords = listRecord
                };

            }
            else
            {
                // Records are matched on SheetId equal to the sheet's Id, ordered by OperDate; a
                // null Id is turned into an empty string and quotes are doubled before it goes
                // into the literal.
                EntityParams prs = new EntityParams()
                {
                    SqlFilter = string.Format(" 1=1 and a.SheetId = '{0}' ", (entity.Id ?? "").Replace("'", "''")),
                    OrderBy = "OperDate"
                };
                listRecord = EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.ListByParams(prs);

                return new
                {
                    StatusFlag = entity.ApproveFlag,
                    Payways = EntityBiz<EvtatixLedgerPlanBiz, EvtatixLedgerPlan>.Proxy.GetEvtatixLedgerPayWayList().Select(x => new
                    {
                        value = x.PayWayCode,
                        text = x.PayWayName
                    }),
                    SettleRecords = listRecord
                };

            }
        }

        /// <summary>
        /// A new sheet starts at LedgerStatus "0", one of the two states SendTransferAccount will
        /// pick up (the other is "3").
        /// </summary>
        protected override void OnNewEntity(EvtatixLedgerSettle mod)
        {
            mod.LedgerStatus = "0";
        }

        /// <summary>
        /// Returns Status 0 with a message at the first failed check, or Status 1 when all pass.
        /// Checks run in this order: both branches set and different, pay way set, memo set, wallet
        /// ids present for both branches, then id uniqueness for new sheets.
        /// </summary>
        protected override ObjResult OnValidate(EvtatixLedgerSettle entity)
        {

            ObjResult rlt = new ObjResult() { Status = 0 };
            if (string.IsNullOrWhiteSpace(entity.PaymentBranchId))
            {
                rlt.Msg = "必须指定付款机构。";
                return rlt;
            }
            if (string.IsNullOrWhiteSpace(entity.ReceiveBranchId))
            {
                rlt.Msg = "必须指定收款机构。";
                return rlt;
            }
            if (entity.PaymentBranchId == entity.ReceiveBranchId)
            {
                rlt.Msg = "付款机构与收款机构不能为同一机构。";
                return rlt;
            }
            if (string.IsNullOrWhiteSpace(entity.PayWayCode) == true)
            {
                rlt.Msg = "必须指定款项。";
                return rlt;
            }
            if (string.IsNullOrWhiteSpace(entity.Memo) == true)
            {
                rlt.Msg = "必须填写备注。";
                return rlt;
            }
            //款项后续处理
            var prs = new EntityParams()
            {
                SqlFilter = string.Format(" 1=1 and a.BranchId in('{0}','{1}') and isnull(a.LedgerCardId,'') <> '' ", entity.PaymentBranchId.Replace("'", "''"), entity.ReceiveBranchId.Replace("'", "''"))
            };
            // Reads the branch settings of the two branches, keeping only rows with a non-empty
            // LedgerCardId. Both branches must appear, since OnSaveEntity copies these
            // LedgerCardIds onto the sheet as the payer and payee wallets.
            var lstBranch = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.ListByParams(prs);
            if (lstBranch == null || lstBranch.Any() == false)
            {
                rlt.Msg = "收款机构/付款机构未设置对应的分账钱包。";
                return rlt;
            }
            if (lstBranch.Any(x => x.BranchId == entity.PaymentBranchId) == false)
            {
                rlt.Msg = "付款机构未设置对应的分账钱包ID。";
                return rlt;
            }
            if (lstBranch.Any(x => x.BranchId == entity.ReceiveBranchId) == false)
            {
                rlt.Msg = "收款机构未设置对应的分账钱包ID。";
                return rlt;
            }
            if (entity.IsNewEntity)
            {
                // This id formula must stay identical to the one in OnSaveEntity, or the
                // uniqueness check would test a different id than the one saved. Branch ids longer
                // than 10 characters are cut to their first 10. For example, payer "ABCDEFGHIJKL",
                // pay way "P1" and payee "R9" give "XFABCDEFGHIJP1R9" followed by the duty date as
                // eight yyyyMMdd digits. Only one sheet can exist per pay way, branch pair and
                // duty day.
                string id = string.Format("XF{0}{1}{2}{3}", entity.PaymentBranchId.Length > 10 ? entity.PaymentBranchId.Substring(0, 10) : entity.PaymentBranchId,
                    entity.PayWayCode,
                    entity.ReceiveBranchId.Length > 10 ? entity.ReceiveBranchId.Substring(0, 10) : entity.ReceiveBranchId,
                    entity.DutyTime.ToString("yyyyMMdd"));
                bool isExist = EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.IsExisIdNew(id);
                if (isExist == true)
                {
                    rlt.Msg = "款项、付款机构、收款机构、当班日期生成的单据编码【" + id + "】已存在，请确认";
                    return rlt;
                }
            }
            rlt.Status = 1;
            return rlt;
        }
        /// <summary>
        /// For a new sheet, fills the id with the same formula as OnValidate, type "XF", business
        /// begin and end both set to the duty time, the operator fields from the session and
        /// SettleType "1". On every save, new or existing, the wallet ids are re-read so the sheet
        /// carries the branches' current LedgerCardIds.
        /// </summary>
        protected override void OnSaveEntity(EvtatixLedgerSettle entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = string.Format("XF{0}{1}{2}{3}", entity.PaymentBranchId.Length > 10 ? entity.PaymentBranchId.Substring(0, 10) : entity.PaymentBranchId,
                    entity.PayWayCode,
                    entity.ReceiveBranchId.Length > 10 ? entity.ReceiveBranchId.Substring(0, 10) : entity.ReceiveBranchId,
                    entity.DutyTime.ToString("yyyyMMdd"));

                entity.SheetType = "XF";
                entity.BusinessBeginDate = entity.DutyTime;
                entity.BusinessEndDate = entity.DutyTime;
                entity.OperDate = DateTime.Now;
                entity.OperId = Sess.User.ID;
                entity.OperBranchId = Sess.User.OperBranchId;
                entity.SettleType = "1";
            }

            // Null branch ids become empty strings here before the quotes are doubled.
            var prs = new EntityParams()
            {
                SqlFilter = string.Format(" 1=1 and a.BranchId in('{0}','{1}') and isnull(a.LedgerCardId,'') <> '' ", (entity.PaymentBranchId ?? "").Replace("'", "''"), (entity.ReceiveBranchId ?? "").Replace("'", "''"))
            };

            var lstBranch = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.ListByParams(prs);

            // A branch with no matching wallet row gets an empty LedgerCardId rather than null.
            entity.PaymentLedgerCardId = lstBranch.FirstOrDefault(x => x.BranchId == entity.PaymentBranchId)?.LedgerCardId ?? "";
            entity.ReceiveLedgerCardId = lstBranch.FirstOrDefault(x => x.BranchId == entity.ReceiveBranchId)?.LedgerCardId ?? "";

            // The base class performs the actual store after the wallet ids are filled.
            base.OnSaveEntity(entity);
        }

        /// <summary>
        /// 发起分账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult SendTransferAccount(dynamic obj)
        {
            // Starts transfers for the requested sheets. The result's Status is 0 with a Msg when
            // a precondition fails before any sheet is touched, and 1 once the loop has run. A
            // Status of 1 can still mean that individual sheets failed; each sheet's own
            // LedgerStatus and description carry its outcome.
            var result = new ObjResult() { Status = 0 };
            // sheetIdlist is read as a single string of sheet ids separated by commas or
            // semicolons.
            string sheetId = obj.sheetIdlist;
            if (string.IsNullOrWhiteSpace(sheetId))
            {
                result.Msg = "没有分账单信息,请确认。";
                return result;
            }
            #region 参数校验
            //取结算设置中的 享钱门店Id
            string ssAccount_Evtatix_ShopId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_ShopId").Value;
            // The shop id, branch code and signing key are read from system settings by key; any
            // of them being blank stops the call before sheets are read.
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_ShopId))
            {
                result.Msg = "结算设置中未配置享钱商户ID，不允许发起分账。。";
                return result;
            }
            //取结算设置中的 商户分店编码
            string ssAccount_Evtatix_CustBranchId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustBranchId").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustBranchId))
            {
                result.Msg = "结算设置中未配置享钱分店编码，不允许发起分账。。";
                return result;
            }
            //取结算设置中的 享钱密钥
            string ssAccount_Evtatix_CustKey = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustKey").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustKey))
            {
                result.Msg = "结算设置中未配置享钱密钥，不允许发起分账。。";
                return result;
            }

            EntityParams prs = new EntityParams();
            // Normalises the id list before splitting. Quotes are doubled, semicolons become
            // commas and stray end commas are removed, so "A1;B2," becomes "A1,B2" and then the
            // filter in('A1','B2').
            sheetId = sheetId.Replace("'", "''").Replace(';', ',').Trim(',');
            // Only approved sheets (ApproveFlag '1') in LedgerStatus '0' or '3' are selected;
            // other ids in the list are silently left out, including sheets already at "1", "2" or
            // "4".
            prs.SqlFilter = string.Format(" 1=1 and a.ApproveFlag = '1' and a.LedgerStatus in('0','3') and a.id in('{0}') ", sheetId.Replace(",", "','"));
            var lstData = EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.ListByParams(prs);
            if (lstData == null || lstData.Any() == false)
            {
                result.Msg = "没有已审核且分账状态为未分账/分账失败的分账单信息,请确认。";
                return result;
            }
            #endregion

            //取配置文件中的 业务合作方产品Id
            string partner_id = ConfigurationManager.AppSettings["partner_id"];
            // partner_id comes from the application config file rather than the system settings
            // read above.
            if (string.IsNullOrWhiteSpace(partner_id))
            {
                result.Msg = "没有配置业务合作方产品Id,请确认。";
                return result;
            }
            //取配置文件中的 享钱接口地址
            string evtatixApi = ConfigurationManager.AppSettings["EvtatixInterface"];
            // A missing interface address is only written to the error log; the caller receives
            // Status 0 with no Msg.
            if (string.IsNullOrWhiteSpace(evtatixApi))
            {
                LogHelper.SetErrorLogAsync(new Exception("没有配置享钱转账接口调用地址,请确认。"));
                return result;
            }

            // Loads the earlier settle records of all selected sheets in one call; a null result
            // is replaced by an empty list so the lookups below still work.
            var lstSettleRecord = EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.GetSettleRecordBySheetIds(sheetId.Replace(",", "','")) ?? new List<EvtatixLedgerSettleRecord>();

            // Each sheet is handled on its own: exceptions are caught per sheet, so one failing
            // transfer does not stop the rest.
            foreach (var settle in lstData)
            {
                // Null when the sheet has no earlier attempt; the resume branch below then cannot
                // run and a fresh apply is made.
                EvtatixLedgerSettleRecord settleRecord = lstSettleRecord.FirstOrDefault(x => x.SheetId == settle.Id);
                try
                {
                    #region 状态为分账中的 主动执行状态查询
                    // Query before anything else when the last attempt's apply succeeded but was
                    // never confirmed as done, and that apply_id is still the sheet's EvtatixFlowId.
                    // This way a transfer the service already holds is not applied a second time
                    // under a new out_trade_no.
                    if (settleRecord != null && string.IsNullOrWhiteSpace(settleRecord.SheetId) == false && settleRecord.apply_status == 1 &&
                        settleRecord.confirm_status != 2 &&
                        string.IsNullOrWhiteSpace(settleRecord.apply_respons_apply_id) == false &&
                        string.IsNullOrWhiteSpace(settle.EvtatixFlowId) == false && settleRecord.apply_respons_apply_id == settle.EvtatixFlowId)
                    {
                        //先执行 状态查询
                        TransferQuery(settle, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);
                        // The query has overwritten settle.LedgerStatus. "2" means the transfer
                        // already finished, so it is recorded and apply is skipped. "1" means it
                        // is still pending, so the earlier apply is confirmed using the old
                        // record's apply_id and out_trade_no. On "3" the query failed, so control
                        // falls through to a fresh apply below.
                        if (settle.LedgerStatus == "2")
                        {
                            //分账成功
                            settleRecord.confirm_status = int.Parse(settle.LedgerStatus);
                            settleRecord.confirm_message = settle.LedgerStatusDescription;

                            EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                            EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Update(settleRecord);

                            continue;
                        }
                        else if (settle.LedgerStatus == "1")
                        {
                            //执行转账确认
                            TransferConfirm(settle, settleRecord, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);

                            // Both rows already exist, so they are updated; the record is the
                            // loaded one, not a new insert.
                            EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                            EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Update(settleRecord);
                            continue;
                        }
                    }
                    #endregion
                    // Each new attempt gets a fresh record, and earlier records stay as history.
                    // The FlowId check at the end of the loop chooses insert or update, and
                    // records loaded from storage take the update path.
                    settleRecord = new EvtatixLedgerSettleRecord() { SheetId = settle.Id, apply_amount = settle.SheetPayAmt, OperDate = DateTime.Now, OperId = Sess.User.ID, OperBranchId = Sess.User.OperBranchId };
                    //执行转账申请
                    TransferApply(settle, settleRecord, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);
                    // apply_status 0 means TransferApply already set the sheet to "3" with its
                    // reason, so the sheet and new record are saved and no confirm is tried.
                    if (settleRecord.apply_status == 0)
                    {
                        EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                        EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Insert(settleRecord);
                        continue;
                    }
                    // TransferConfirm rethrows every exception, so a throw here is resolved by
                    // asking the service for the sheet's current state instead of guessing.
                    try
                    {
                        //执行转账确认
                        TransferConfirm(settle, settleRecord, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            //执行状态查询
                            TransferQuery(settle, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);
                            // On "2" the record is inserted, because it is the fresh one made
                            // above. On "1" the confirm is tried again, and if that throws too the
                            // sheet goes to "4". A query failure leaves "3". Both of these paths
                            // continue to the shared save at the bottom.
                            if (settle.LedgerStatus == "2")
                            {
                                //分账成功
                                settleRecord.confirm_status = int.Parse(settle.LedgerStatus);
                                settleRecord.confirm_message = settle.LedgerStatusDescription;

                                EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                                EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Insert(settleRecord);
                                continue;
                            }
                            else if (settle.LedgerStatus == "1")
                            {
                                //执行转账确认
                                TransferConfirm(settle, settleRecord, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, partner_id, evtatixApi);
                            }
                        }
                        catch (Exception ex1)
                        {
                            // Status "4" is not picked up again by SendTransferAccount, whose
                            // filter only takes "0" and "3", so such sheets stay out of automatic
                            // retries.
                            settle.LedgerStatus = "4";//回调异常,由人工排查
                            settle.LedgerStatusDescription = string.Format("状态响应异常：{0}", ex1.Message);
                            settleRecord.Memo = ex1.Message;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception marks the sheet "3", which the sheet filter accepts, so
                    // a later call can retry it.
                    settle.LedgerStatus = "3";//分账异常,可以由程序自动发起再次分账操作
                    settle.LedgerStatusDescription = string.Format("执行分账异常：{0}", ex.Message);
                    settleRecord.Memo = ex.Message;
                }
                // Shared save for every path that did not already store and continue.
                EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);

                if (settleRecord.FlowId > 0)
                {
                    EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Update(settleRecord);
                }
                else
                {
                    EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.Insert(settleRecord);
                }
            }
            // Returns the sheets as changed in memory, so the caller sees each one's new
            // LedgerStatus and description.
            result.Data = lstData;
            result.Status = 1;
            return result;
        }


        /// <summary>
        /// 执行分账申请
        /// </summary>
        /// <param name="settle"></param>
        /// <param name="settleRecord"></param>
        /// <param name="ssAccount_Evtatix_CustBranchId"></param>
        /// <param name="ssAccount_Evtatix_ShopId"></param>
        /// <param name="ssAccount_Evtatix_CustKey"></param>
        /// <param name="partner_id"></param>
        /// <param name="evtatixApi"></param>
        private void TransferApply(EvtatixLedgerSettle settle, EvtatixLedgerSettleRecord settleRecord, string ssAccount_Evtatix_CustBranchId, string ssAccount_Evtatix_ShopId, string ssAccount_Evtatix_CustKey, string partner_id, string evtatixApi)
        {
            // Sends a wallet.transfer.apply request for the sheet's full amount and records the
            // request and the answer on settleRecord. It never throws: any exception sets
            // apply_status 0 and the sheet to "3" and is logged, so the caller decides from
            // apply_status alone.
            try
            {
                #region 设置 享钱门店Id 装置备用
                // ticket and out_trade_no are new 32-character GUID strings on every call, so each
                // apply presents a new out_trade_no to the service; the resume check in
                // SendTransferAccount depends on this.
                string ticket = Guid.NewGuid().ToString().Replace("-", "");
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                string mch_code = BaseUtil.VarToStr(ssAccount_Evtatix_CustBranchId);
                string shop_id = BaseUtil.VarToStr(ssAccount_Evtatix_ShopId);
                string out_trade_no = Guid.NewGuid().ToString().Replace("-", "");
                //金额以分为单位 计算
                int transferAmt = BaseUtil.VarToInt(settle.SheetPayAmt * 100);
                // A session user id that does not parse as a long is sent as the fixed value 9001;
                // the record still keeps the original Sess.User.ID text.
                long option_user_id = 0;
                if (!long.TryParse(Sess.User.ID, out option_user_id))
                {
                    option_user_id = 9001;
                }
                //业务主体部分
                var dicTransferApplyBody = new Dictionary<string, string>
                {
                    {"partner_id",partner_id},
                    {"out_trade_no",out_trade_no},
                    {"out_biz_trade_no",settle.Id},
                    {"amount",transferAmt.ToString()},
                    {"payer_wallet_id",settle.PaymentLedgerCardId},
                    {"payee_wallet_id",settle.ReceiveLedgerCardId},
                    {"shop_id",shop_id},
                    {"memo",""},
                    {"option_user_id",option_user_id.ToString()},
                    {"option_user_name",Sess.User.Name}
                };

                string transferApplys = "";

                // Builds the body part of the signed text with keys in sorted order: amount, memo,
                // option_user_id, option_user_name, out_biz_trade_no, out_trade_no, partner_id,
                // payee_wallet_id, payer_wallet_id, shop_id. Each entry is written as
                // "key":"value", except option_user_id, which is written unquoted to match its
                // numeric type in the posted body.
                var dicBody = dicTransferApplyBody.OrderBy(s => s.Key);
                foreach (var s in dicBody)
                {
                    if (s.Key.Equals("option_user_id"))
                    {
                        transferApplys += String.Format("\"{0}\":{1},", s.Key, s.Value);
                    }
                    else
                    {
                        transferApplys += String.Format("\"{0}\":\"{1}\",", s.Key, s.Value);
                    }
                }
                // Trimming removes the trailing comma, and the whole list is then wrapped as
                // body={...}.
                transferApplys = transferApplys.Trim(new char[] { ',' });
                transferApplys = "body={" + transferApplys + "}";

                var dicServiceInfo = new Dictionary<string, string>
                {
                    {"ticket",ticket},
                    {"version","2.0"},
                    {"service","wallet.transfer.apply"},
                    {"charset","UTF-8"},
                    {"sign_type","MD5"},
                    {"timestamp",timestamp},
                    {"mch_code",mch_code}
                };

                // The service fields are sorted the same way and joined with &; their values are
                // written as they are, without encoding.
                var dic = dicServiceInfo.OrderBy(s => s.Key);
                string QueryString = "";
                foreach (var s in dic)
                {
                    QueryString += s.Key + "=" + s.Value + "&";
                }
                QueryString = QueryString.Trim(new char[] { '&' });

                // The signed text is the body string, then the sorted service fields, then the
                // key. For example:
                // body={"amount":"12345",...}&charset=UTF-8&mch_code=..&service=wallet.transfer.apply&sign_type=MD5&ticket=..&timestamp=..&version=2.0&key=...
                // The hex digest is then uppercased.
                string md5 = EvtatixCommon.EnMD5(transferApplys + "&" + QueryString + "&" + String.Format("key={0}", ssAccount_Evtatix_CustKey));
                md5 = md5.ToUpper();

                // The posted envelope carries the same values that were signed, so a field added
                // to or changed in the body must be changed in dicTransferApplyBody as well.
                var jsonData = new EvtatixLedgerSetInfo
                {
                    ticket = ticket,
                    service = "wallet.transfer.apply",
                    timestamp = timestamp,
                    mch_code = mch_code,
                    sign = md5,
                    body = new EvtatixLedgerTransferApplyBody
                    {
                        partner_id = partner_id,
                        out_trade_no = out_trade_no,
                        out_biz_trade_no = settle.Id,
                        amount = transferAmt.ToString(),
                        payer_wallet_id = settle.PaymentLedgerCardId,
                        payee_wallet_id = settle.ReceiveLedgerCardId,
                        shop_id = shop_id,
                        memo = "",
                        option_user_id = option_user_id,
                        option_user_name = Sess.User.Name
                    }
                };

                // The request values are copied to the record before posting, so they are stored
                // even when the post or response handling throws.
                settleRecord.apply_partner_id = partner_id;
                settleRecord.apply_out_trade_no = out_trade_no;
                settleRecord.apply_out_biz_trade_no = settle.Id;
                settleRecord.apply_shop_id = shop_id;
                settleRecord.apply_option_user_id = Sess.User.ID;
                settleRecord.apply_option_user_name = Sess.User.Name;

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);

                string resultJson;
                // The raw response text is kept on the record whatever the outcome.
                var result = EvtatixCommon.GetEvtatixLegerApplyPost(evtatixApi, json, out resultJson);
                settleRecord.apply_respons_json = resultJson;
                //分账请求失败
                if (result == null || string.IsNullOrEmpty(result.result_code) || result.status == 1 || result.result_code.Equals("1") || result.body == null || result.body.status == "0")
                {
                    settleRecord.apply_status = 0;
                    settleRecord.apply_message = "转账申请失败：" + result.message;

                    settle.LedgerStatus = "3";//分账异常,可以由程序自动发起再次分账操作
                    settle.LedgerStatusDescription = "转账申请失败：" + result.message;
                }
                else
                {
                    // "1" marks the sheet as applied but not yet confirmed.
                    settle.LedgerStatus = "1";
                    // EvtatixFlowId is the value compared with apply_respons_apply_id on the next run,
                    // to resume this flow.
                    settle.EvtatixFlowId = result.body.apply_id;
                    settle.PartnerFlowId = result.body.out_trade_no;

                    settleRecord.apply_status = 1;
                    settleRecord.apply_respons_apply_id = result.body.apply_id;
                    // The response amount is in cents, so "12345" becomes 123.45. An unparsable
                    // value becomes 0, and only positive values are divided.
                    double transferRespAmt = 0.0;
                    if (double.TryParse(result.body.amount, out transferRespAmt) && transferRespAmt > 0)
                    {
                        transferRespAmt /= 100;
                    }
                    settleRecord.apply_respons_amount = transferRespAmt;
                    settleRecord.apply_respons_out_trade_no = result.body.out_trade_no;
                    settleRecord.apply_respons_out_biz_trade_no = result.body.out_biz_trade_no;
                }
                #endregion
            }
            catch (Exception ex)
            {
                settleRecord.apply_status = 0;
                settleRecord.apply_message = "转账申请失败：" + ex.Message;

                settle.LedgerStatus = "3";//分账异常,可以由程序自动发起再次分账操作
                settle.LedgerStatusDescription = "转账申请失败：" + ex.Message;
                LogHelper.SetErrorLogAsync(ex);
            }
        }
        /// <summary>
        /// 执行分账确认
        /// </summary>
        /// <param name="settle"></param>
        /// <param name="settleRecord"></param>
        /// <param name="ssAccount_Evtatix_CustBranchId"></param>
        /// <param name="ssAccount_Evtatix_ShopId"></param>
        /// <param name="ssAccount_Evtatix_CustKey"></param>
        /// <param name="partner_id"></param>
        /// <param name="evtatixApi"></param>
        private void TransferConfirm(EvtatixLedgerSettle settle, EvtatixLedgerSettleRecord settleRecord, string ssAccount_Evtatix_CustBranchId, string ssAccount_Evtatix_ShopId, string ssAccount_Evtatix_CustKey, string partner_id, string evtatixApi)
        {
            // Sends wallet.transfer.confirm for an earlier apply, reusing apply_id, out_trade_no
            // and out_biz_trade_no from settleRecord. It therefore needs a record filled by
            // TransferApply or loaded from storage. Unlike apply, every exception is rethrown so
            // the caller can fall back to a query.
            try
            {
                #region 设置 享钱门店Id 装置备用
                string ticket = Guid.NewGuid().ToString().Replace("-", "");
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                string mch_code = BaseUtil.VarToStr(ssAccount_Evtatix_CustBranchId);
                string shop_id = BaseUtil.VarToStr(ssAccount_Evtatix_ShopId);

                //业务主体部分
                var dicTransferConfirmBody = new Dictionary<string, string>
                {
                    {"partner_id",partner_id},
                    {"apply_id",settleRecord.apply_respons_apply_id},
                    {"out_trade_no",settleRecord.apply_out_trade_no},
                    {"out_biz_trade_no",settleRecord.apply_out_biz_trade_no},
                    {"shop_id",shop_id}
                };

                string transferConfirms = "";

                // Every value in this body is quoted; sorted, the keys are apply_id,
                // out_biz_trade_no, out_trade_no, partner_id, shop_id.
                var dicBody = dicTransferConfirmBody.OrderBy(s => s.Key);
                foreach (var s in dicBody)
                {
                    transferConfirms += String.Format("\"{0}\":\"{1}\",", s.Key, s.Value);
                }
                transferConfirms = transferConfirms.Trim(new char[] { ',' });
                transferConfirms = "body={" + transferConfirms + "}";

                var dicServiceInfo = new Dictionary<string, string>
                {
                    {"ticket",ticket},
                    {"version","2.0"},
                    {"service","wallet.transfer.confirm"},
                    {"charset","UTF-8"},
                    {"sign_type","MD5"},
                    {"timestamp",timestamp},
                    {"mch_code",mch_code}
                };

                var dic = dicServiceInfo.OrderBy(s => s.Key);
                string QueryString = "";
                foreach (var s in dic)
                {
                    QueryString += s.Key + "=" + s.Value + "&";
                }
                QueryString = QueryString.Trim(new char[] { '&' });

                // Signed the same way as the apply request: the body text, the sorted service
                // fields and the key, joined by &, with the MD5 hex then uppercased.
                string md5 = EvtatixCommon.EnMD5(transferConfirms + "&" + QueryString + "&" + String.Format("key={0}", ssAccount_Evtatix_CustKey));
                md5 = md5.ToUpper();

                var jsonData = new EvtatixLedgerSetInfo
                {
                    ticket = ticket,
                    service = "wallet.transfer.confirm",
                    timestamp = timestamp,
                    mch_code = mch_code,
                    sign = md5,
                    body = new EvtatixLedgerTransferConfirmBody
                    {
                        partner_id = partner_id,
                        apply_id = settleRecord.apply_respons_apply_id,
                        out_trade_no = settleRecord.apply_out_trade_no,
                        out_biz_trade_no = settleRecord.apply_out_biz_trade_no,
                        shop_id = shop_id
                    }
                };

                // The identifiers sent are copied to the confirm fields before posting, so they
                // are stored even if the post throws.
                settleRecord.confirm_partner_id = partner_id;
                settleRecord.confirm_apply_id = settleRecord.apply_respons_apply_id;
                settleRecord.confirm_out_trade_no = settleRecord.apply_out_trade_no;
                settleRecord.confirm_out_biz_trade_no = settleRecord.apply_out_biz_trade_no;

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);

                string resultJson;
                var result = EvtatixCommon.GetEvtatixLegerConfirmPost(evtatixApi, json, out resultJson);
                settleRecord.confirm_respons_json = resultJson;
                //分账确认失败
                if (result == null || string.IsNullOrEmpty(result.result_code) || result.status == 1 || result.result_code.Equals("1") || result.body == null || result.body.status == "0")
                {
                    settleRecord.confirm_status = 0;
                    settleRecord.confirm_message = "转账确认失败：" + result.message;

                    settle.LedgerStatus = "3";//分账异常,可以由程序自动发起再次分账操作
                    settle.LedgerStatusDescription = "转账确认失败：" + result.message;
                }
                else
                {

                    // A body status of "1" keeps the sheet at "1", meaning accepted but not
                    // finished; any other status that passed the failure test is taken as done and
                    // gives "2". confirm_status mirrors this as 1 or 2.
                    settle.LedgerStatus = (result.body.status == "1") ? "1" : "2";
                    // EvtatixFlowId is refreshed from the confirm answer. If it differs from the
                    // record's apply_respons_apply_id, the resume branch in SendTransferAccount
                    // will not match on the next run.
                    settle.EvtatixFlowId = result.body.apply_id;
                    settle.PartnerFlowId = result.body.out_trade_no;
                    settle.LedgerStatusDescription = "";
                    settleRecord.confirm_status = (result.body.status == "1") ? 1 : 2;
                    settleRecord.confirm_respons_apply_id = result.body.apply_id;
                    settleRecord.confirm_respons_out_trade_no = result.body.out_trade_no;
                    settleRecord.confirm_respons_out_biz_trade_no = result.body.out_biz_trade_no;

                    // Same cents conversion as in apply: "500" is stored as 5.
                    double transferRespAmt = 0.0;
                    if (double.TryParse(result.body.amount, out transferRespAmt) && transferRespAmt > 0)
                    {
                        transferRespAmt /= 100;
                    }
                    settleRecord.confirm_respons_amount = transferRespAmt;
                }
                #endregion
            }
            catch (Exception)
            {
                // Rethrows unchanged; SendTransferAccount relies on the exception to trigger its
                // status query.
                throw;
            }
        }
        /// <summary>
        /// 执行状态查询
        /// </summary>
        /// <param name="settle"></param>
        /// <param name="ssAccount_Evtatix_CustBranchId"></param>
        /// <param name="ssAccount_Evtatix_ShopId"></param>
        /// <param name="ssAccount_Evtatix_CustKey"></param>
        /// <param name="partner_id"></param>
        /// <param name="evtatixApi"></param>
        private void TransferQuery(EvtatixLedgerSettle settle, string ssAccount_Evtatix_CustBranchId, string ssAccount_Evtatix_ShopId, string ssAccount_Evtatix_CustKey, string partner_id, string evtatixApi)
        {

            #region 设置 享钱门店Id 装置备用
            // Sends wallet.transfer.query identifying the transfer by the sheet id alone, with
            // apply_id and out_trade_no sent empty. It changes only the sheet's LedgerStatus and
            // description, never the record, so callers copy the result across themselves. It has
            // no catch, and exceptions reach the caller.
            string ticket = Guid.NewGuid().ToString().Replace("-", "");
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string mch_code = BaseUtil.VarToStr(ssAccount_Evtatix_CustBranchId);
            string shop_id = BaseUtil.VarToStr(ssAccount_Evtatix_ShopId);

            //业务主体部分
            var dicTransferQueryBody = new Dictionary<string, string>
            {
                {"partner_id",partner_id},
                {"apply_id",""},
                {"out_trade_no",""},
                {"out_biz_trade_no",settle.Id},
                {"shop_id",shop_id}
            };

            string transferQuerys = "";

            // Sorted keys are apply_id, out_biz_trade_no, out_trade_no, partner_id, shop_id; the
            // two empty values are still signed as "".
            var dicBody = dicTransferQueryBody.OrderBy(s => s.Key);
            foreach (var s in dicBody)
            {
                transferQuerys += String.Format("\"{0}\":\"{1}\",", s.Key, s.Value);
            }
            transferQuerys = transferQuerys.Trim(new char[] { ',' });
            transferQuerys = "body={" + transferQuerys + "}";

            var dicServiceInfo = new Dictionary<string, string>
            {
                {"ticket",ticket},
                {"version","2.0"},
                {"service","wallet.transfer.query"},
                {"charset","UTF-8"},
                {"sign_type","MD5"},
                {"timestamp",timestamp},
                {"mch_code",mch_code}
            };

            var dic = dicServiceInfo.OrderBy(s => s.Key);
            string QueryString = "";
            foreach (var s in dic)
            {
                QueryString += s.Key + "=" + s.Value + "&";
            }
            QueryString = QueryString.Trim(new char[] { '&' });

            // Signed the same way as apply and confirm, with the key appended last and the MD5 hex
            // uppercased.
            string md5 = EvtatixCommon.EnMD5(transferQuerys + "&" + QueryString + "&" + String.Format("key={0}", ssAccount_Evtatix_CustKey));
            md5 = md5.ToUpper();

            var jsonData = new EvtatixLedgerSetInfo
            {
                ticket = ticket,
                service = "wallet.transfer.query",
                timestamp = timestamp,
                mch_code = mch_code,
                sign = md5,
                body = new EvtatixLedgerTransferQueryBody
                {
                    partner_id = partner_id,
                    apply_id = "",
                    out_trade_no = "",
                    out_biz_trade_no = settle.Id,
                    shop_id = shop_id
                }
            };

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);
            string resultJson;
            var result = EvtatixCommon.GetEvtatixLegerQueryPost(evtatixApi, json, out resultJson);

            //查询状态请求失败
            if (result == null || string.IsNullOrEmpty(result.result_code) || result.status == 1 || result.result_code.Equals("1") || result.body == null || result.body.status == "0")
            {
                settle.LedgerStatus = "3";//分账异常,可以由程序自动发起再次分账操作
                settle.LedgerStatusDescription = "转账查询失败：" + result.message;
            }
            else
            {
                // "1" means the transfer is still pending and any other non-failed status means
                // done; the description is cleared in both cases.
                settle.LedgerStatus = (result.body.status == "1") ? "1" : "2";
                settle.LedgerStatusDescription = "";
            }
            #endregion
        }
    }
}
