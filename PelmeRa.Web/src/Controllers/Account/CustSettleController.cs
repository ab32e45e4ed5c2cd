/*
 * Serves the customer settlement sheet pages. It builds list filters from posted query fields,
 * fills defaults on new sheets, and validates and totals a sheet before save. Approval and
 * reversal both go through CustSettleBiz.Approve. OnGetDataByCustomerId turns a customer's open
 * account items into a detail table the user settles against. It first checks the branch choice
 * and that the customer has no unapproved settlement. GetMustPay reruns validation and returns the
 * parameters the client needs for the X1 and X2 pay ways. The by-branch setting is held in a field
 * for the list page and validation, while OnGetDataByCustomerId and GetMustPay read it again
 * through MiscBiz.
 */
using System;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;
using GalvaVio.Web;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PelmeRa.Model;
using System.Web.Http;
using PelmeRa.Bll.Retail;
using PelmeRa.Model.Retail;
using Newtonsoft.Json.Linq;
using PelmeRa.Model.Report;

namespace PelmeRa.Web.Controllers.Account
{
    public class CustSettleController : SheetPageController<CustSettle>
    {
        protected override string GetFuncId()
        {
            return "0910";
        }
        /// <summary>
        /// Starts from " 1=1 " so each helper can append its own AND clause; with null input the
        /// fragment matches every row. Date keys are only collected inside the loop and are applied
        /// once after it.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            var sqlFilter = " 1=1 ";
            if (obj != null)
            {
                string dateFrom = "";
                string dateTo = "";
                // Id and any other key made only of word characters get a double-sided like match,
                // and the listed id keys get exact matches. Keys containing any other character
                // are skipped.
                foreach (var q in (JObject)obj)
                {
                    if (q.Key == "OperDateFrom")
                        dateFrom = q.Value.ToString();
                    else if (q.Key == "OperDateTo")
                        dateTo = q.Value.ToString();
                    else if (q.Key == "Id")
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(q.Value));
                    else if (q.Key == "BranchId")
                        SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", BaseUtil.VarToStr(q.Value));
                    else if (q.Key == "OperId")
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(q.Value));
                    else if (q.Key == "CustomerId")
                        SqlUtil.AndQSame(ref sqlFilter, "a.CustomerId", BaseUtil.VarToStr(q.Value));
                    else if (q.Key == "ApproveFlag")
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(q.Value));
                    else if (Regex.IsMatch(q.Key, @"^\w+$"))
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                }
                // A missing start falls back to 2000-01-01 and a missing end to ten years after
                // today, so a query with only one bound still becomes a closed date range.
                var begin = String.IsNullOrEmpty(dateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(dateFrom);
                var end = String.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dateTo);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }
        /// <summary>
        /// Passes the user's default query day span and the raw by-branch setting value to the list
        /// page.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string ssBegin = user.SheetQueryDaysBegin;
            string ssEnd = user.SheetQueryDaysEnd;
            return new
            {
                ssDaysBegin=ssBegin,
                ssDaysEnd=ssEnd,
                ShowByBranch=ssCustomerSettlementByBranch.Value
            };
        }

        /// <summary>
        /// New sheets start dated now, carry the current user's organ, id and name, and default to
        /// pay way "A".
        /// </summary>
        protected override void OnNewEntity(CustSettle entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.PayWay = "A";
        }
        protected override void OnLoadEntity(CustSettle entity)
        {
        }
        /// <summary>
        /// Supplies the payment choices the edit page offers.
        /// </summary>
        protected override object OnLoadPage(CustSettle entity)
        {
            //开启享钱付款按钮标识
            EntityParams paramIn=new EntityParams();
            // Payments with Flag 1 or 2 are kept, minus the excluded names. Because "and" binds
            // tighter than "or", rows whose id starts with X and whose name matches either prefix
            // are added whatever their Flag.
            paramIn.SqlFilter=" a.Flag in ('1','2') and a.Name <> '享钱支付'  and a.Name <> '享钱支付'  and a.Name <> '团购券' or  \r\n"+
               "               (a.id like 'X%' and (a.Name like '享钱-微信支付%' \r\n"+
                               "                               or a.Name like '享钱-支付宝支付%'))";
            return new
            {
                PaymentList=PaymentBiz.Proxy.ListByParams(paramIn)
            };
        }
        
        /// <summary>
        /// 保存前验证实体
        /// </summary>
        /// <param name="entity"></param>
        protected override ObjResult OnValidate(CustSettle entity)
        {
            // Status stays 0 until every check passes, and each failing check returns at once, so
            // only the first problem is reported.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            if (string.IsNullOrEmpty(entity.CustomerId))
            {
                result.Msg = "请选择客户！";
                return result;
            }
            if (string.IsNullOrEmpty(entity.PayWay))
            {
                result.Msg = "请选择付款方式！";
                return result;
            }
            // A branch is required only when the setting loaded into the field for this controller
            // is "1".
            if( ssCustomerSettlementByBranch.Value == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                result.Msg = "请选择机构！";
                return result;
            }
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            // A detail counts as filled when its PayAmt is nonzero or its SheetAmt is zero.
            if (entity.Details.Where(t => !BaseUtil.Dequal(t.PayAmt, 0) || BaseUtil.Dequal(t.SheetAmt, 0)).Count() == 0)
            {
                result.Msg = "请至少填写一笔实收金额！";
                return result;
            }
            // Then removes, in place, rows with zero PayAmt and nonzero SheetAmt. For example,
            // details (PayAmt 0, SheetAmt 50) and (PayAmt 20, SheetAmt 50) leave only the second.
            // The check below runs again because the removal can empty the list.
            entity.Details.RemoveAll(t => BaseUtil.Dequal(t.PayAmt, 0) && !BaseUtil.Dequal(t.SheetAmt, 0));
            if (!entity.Details.Any())
            {
                result.Msg = "请至少填写一笔实收金额！";
                return result;
            }
            //检验明细单单据是否被红冲
            string strVoucherPrex = string.Empty;//明细单据前缀
            string  strVoucherTalbe = string.Empty;//明细单据表名
            string strMsg = string.Empty;
            // Voucher ids are expected to have at least two characters, as Substring(0, 2) needs.
            // The upper-cased prefix SI maps to SalesTicket and RI to SalesReturning; any other
            // prefix passes an empty table name. The first voucher reported as reversed ends the
            // loop with its message.
            foreach (CustSettleEntry sheet in entity.Details)
            {
                if (!string.IsNullOrEmpty(sheet.VoucherId))
                {
                    strVoucherPrex = sheet.VoucherId.Substring(0, 2).ToUpper();
                    strVoucherTalbe = string.Empty;
                    if (strVoucherPrex == "SI")
                    {
                        strVoucherTalbe = "SalesTicket";
                    }
                    else if (strVoucherPrex == "RI")
                    {
                        strVoucherTalbe = "SalesReturning";
                    }
                    if (SheetBiz.Proxy.Check_VoucherRedStateFlag(strVoucherTalbe, sheet.VoucherId))
                    {
                        strMsg = "结算失败:单据[" + sheet.VoucherId + "]已被红冲,不能结算.";
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(strMsg))
            {
                result.Msg = strMsg;
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            // Reports success once the business call returns. Passing null for the last two
            // arguments is what separates plain approval from reversal, which passes the red copy
            // and the original.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            CustSettleBiz.Proxy.Approve(id, Sess.User.ID,null,null);
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// The header SheetAmt is rebuilt as the sum of PayAmt plus SmallAmt over the remaining
        /// details; for example, details (100, 0) and (-30, 2) give 72.
        /// </summary>
        protected override void OnSaveEntity(CustSettle entity)
        {
            double total = 0;
            foreach (var detail in entity.Details)
            {
                total += detail.PayAmt +detail.SmallAmt;
            }
            entity.SheetAmt = total;
            // Only new sheets get a fresh "CS" sheet number from the user's organ, type "CS" and
            // RedState "0"; edited sheets keep their id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("CS", Sess.User.OrganNo);
                entity.Type = "CS";
                entity.RedState = "0"; //蓝单
            }
        }


           /// <summary>
        /// 按客户查询数据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public object OnGetDataByCustomerId(CustSettle entity)
        {
            // Every exit returns an anonymous object with V and Entity; only the success path adds
            // Details.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            string strSqlBranch = "";
            string CustomerId = BaseUtil.VarToStr(entity.CustomerId, "").Trim();
            string BranchId = BaseUtil.VarToStr(entity.BranchId, "").Trim();

            //是否按机构结算
            if (MiscBiz.Proxy.GetSystemValue("CustomerSettlementByBranch", "1") == "1")
            {
                // When settlement is by branch (the setting is read here through MiscBiz,
                // defaulting to "1"), a branch must be chosen. Single quotes in it are doubled
                // before it goes into the filter text.
                if (string.IsNullOrEmpty(BranchId))
                {
                    result.Msg = string.Format("请选择机构。");
                    result.Status = 0;
                    return new
                    {
                        V = result,
                        Entity = entity
                    };
                }
                else
                {
                    strSqlBranch = " and a.BranchId = '" + BranchId.Replace("'", "''") + "' ";
                }
            }

            EntityParams prms = new EntityParams();
            // Any unapproved settlement for this customer, limited to the branch when one applies,
            // blocks loading. The message names only the first such sheet.
            prms.SqlFilter = " 1=1 and ApproveFlag='0' and CustomerId='" + CustomerId.Replace("'", "''") + "' " + strSqlBranch;
            List<CustSettle> unapprovedSheets = CustSettleBiz.Proxy.ListByParams(prms);
            if (unapprovedSheets.Count > 0)
            {
                result.Msg = string.Format("此客户存在未审核的单据{0}，请处理后才能进行下次结算。", unapprovedSheets.First().Id);
                result.Status = 0;
                return new
                {
                    V = result,
                    Entity = entity
                };
            }
            //数据加载
            DataTable statusData = CustSheetStatusBiz.Proxy.ListByCustomerId(CustomerId, Sess.User.ID, BranchId);
            // No rows means nothing is outstanding in the branch scope, so no detail table is
            // returned.
            if (statusData != null && statusData.Rows.Count == 0)
            {
                result.Msg = "客户在结算机构范围上没有账款信息,或往来账已平衡。";
                result.Status = 0;
                return new
                {
                    V = result,
                    Entity = entity
                };
            }
            //加载Entity信息
            Customer customer = CustomerBiz.Proxy.Load(CustomerId);
            // Account, address, bank and tax fields are copied from the customer record.
            // CustomerTelAddr joins mobile and address with two spaces.
            entity.AccountNo = BaseUtil.VarToStr(customer.AccountNo);
            entity.Addr = BaseUtil.VarToStr(customer.Addr);
            entity.Bank = BaseUtil.VarToStr(customer.Bank);
            entity.TaxNo = BaseUtil.VarToStr(customer.TaxNo);
            entity.CustomerTelAddr = BaseUtil.VarToStr(customer.Mobile, "").Trim() + "  " + BaseUtil.VarToStr(customer.Addr, "").Trim();

            DataTable dt = new DataTable();
            dt = GetTable();
            double sheetPayAmt = 0;

            // Builds one detail row for each status row, in the order the business layer returned
            // them.
            for (int i = 0; i < statusData.Rows.Count; i++)
            {
                DataRow row = dt.NewRow();

                row["VoucherId"] = statusData.Rows[i]["SheetId"];
                if (!string.IsNullOrEmpty(statusData.Rows[i]["SheetId"].ToString()))
                {

                    // The two-letter SheetId prefix picks the type name, and Memo is carried only
                    // for CY and SI. Prefixes outside the five cases leave the type name empty,
                    // while an empty SheetId marks an opening balance.
                    switch ((BaseUtil.VarToStr(statusData.Rows[i]["SheetId"]).Substring(0, 2)))
                    {
                        case "CF"://客户费用单
                            row["SheetTypeName"] = "客户费用单";
                            break;
                        case "CY"://客户预收款单
                            row["SheetTypeName"] = "客户预收款单";
                            row["Memo"] = statusData.Rows[i]["Memo"];
                            break;
                        case "CS"://客户结算单
                            row["SheetTypeName"] = "客户结算单";
                            break;
                        case "SI"://销售单
                            row["SheetTypeName"] = "销售单";
                            row["Memo"] = statusData.Rows[i]["Memo"];
                            break;
                        case "RI"://退货单
                            row["SheetTypeName"] = "销售退货单";
                            break;
                    }
                }
                else
                {
                    row["SheetTypeName"] = "期初账款";
                }

                row["BranchId"] = statusData.Rows[i]["BranchId"];
                row["BranchName"] = statusData.Rows[i]["BranchName"];
                row["RPFlag"] = statusData.Rows[i]["RPFlag"];
                // RPFlag 1 is labelled receivable and any other value payable.
                row["RPFlagName"] = ((BaseUtil.VarToInt(statusData.Rows[i]["RPFlag"]) == 1) ? " 应收款" : "应付款");
                // The unpaid amount is SheetAmt minus PaidAmt; for example, 500 and 120 give 380.
                row["NotPaidAmt"] = BaseUtil.VarToFloat(statusData.Rows[i]["SheetAmt"]) - BaseUtil.VarToFloat(statusData.Rows[i]["PaidAmt"]);
                row["VoucherAmount"] = statusData.Rows[i]["SheetAmt"];
                row["SheetAmt"] = statusData.Rows[i]["SheetAmt"];
                row["PaidAmt"] = statusData.Rows[i]["PaidAmt"];; //已付款   
                // PayAmt is prefilled with the whole unpaid amount only when
                // AccountSheetAmtEqualPayAmt is "1". This setting is read once per row.
                // SheetPayAmt then sums whatever each row's PayAmt holds.
                if (MiscBiz.Proxy.GetSystemValue("AccountSheetAmtEqualPayAmt", "0") == "1")
                {
                    row["PayAmt"] = BaseUtil.VarToDecimal(statusData.Rows[i]["SheetAmt"]) - BaseUtil.VarToDecimal(statusData.Rows[i]["PaidAmt"]);
                }
                sheetPayAmt += BaseUtil.VarToFloat(row["PayAmt"]);
                row["SmallAmt"] = "0.00";
                row["PayDate"] = BaseUtil.VarToDate(statusData.Rows[i]["PayDate"]).ToString("yyyy-MM-dd HH:mm:ss");
                // OperDate is shown empty when the stored date formats as 1900-01-01.
                row["OperDate"] = BaseUtil.VarToDate(statusData.Rows[i]["OperDate"]).ToString("yyyy-MM-dd HH:mm:ss").Contains("1900-01-01") ? "" : BaseUtil.VarToDate(statusData.Rows[i]["OperDate"]).ToString("yyyy-MM-dd HH:mm:ss");
                dt.Rows.Add(row);
            }

            entity.SheetPayAmt = sheetPayAmt;
            result.Status = 1;
            return new
            {
                V = result,
                Entity = entity,
                Details = dt
            };
        }
        /// <summary>
        /// 获取datatable
        /// </summary>
        protected DataTable GetTable()
        {
            // The column names must match those written in OnGetDataByCustomerId. Columns added by
            // name alone are string-typed, so numbers and dates stored in them are held as text.
            return new DataTable
            {
                Columns = {
                    "FlowId","BranchId","BranchName","VoucherId",//流水号，机构编号，机构名称，来往单位票号
                    "RPFlag","SheetTypeName","RPFlagName",
                    "NotPaidAmt","VoucherAmount","SheetAmt","PaidAmt","PayAmt","SmallAmt",//应付金额，未付金额，收款金额,账扣（系统默认为0）  
                    "OperDate","PayDate","Memo"
                }
            };
        } 


        /// <summary>
        /// A sheet whose RedState is "1" is refused. Otherwise a negated copy is built and passed
        /// with the loaded original to Approve, and the message reports the new red sheet's id.
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult();
            CustSettle setttle=CustSettleBiz.Proxy.Load(id);
            if (setttle.RedState != "1")
            {
                CustSettle red = CopyEntity(setttle, true);
                CustSettleBiz.Proxy.Approve(id, Sess.User.ID,red,setttle);
                result.Msg = "红冲成功,产生红冲单据[" + red.Id + "])";
            }
            else
            {
                result.Msg = "此单已被红冲,不能多次红冲！";
                return result;
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Creates a new sheet with a fresh "CS" number, stamped with the current user and time,
        /// and left unapproved. With isRedFlag, every header and detail amount is negated, RedState
        /// becomes "2" and RedSheetId points back to old. Without it, amounts are kept and memos
        /// are copied unless old has RedState "2", in which case they are blanked.
        /// </summary>
        private CustSettle CopyEntity(CustSettle old, bool isRedFlag)
        {
            bool isReversed = old.RedState == "2";
            var newEntity = new CustSettle()
            {
                Id = MiscBiz.Proxy.GetSheetNo("CS", Sess.User.OrganNo),
                Type = old.Type,
                CustomerId = old.CustomerId,
                BranchId = old.BranchId,
                SheetAmt = isRedFlag ? -old.SheetAmt : old.SheetAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : isReversed ? "" : old.Memo,
                PayWay = old.PayWay,
                RedState = isRedFlag ? "2" : "0", // 2被红冲的单据;0无
                RedSheetId = isRedFlag ? old.Id : null, // 被红冲方;保存顺冲的蓝单单据
            };
            // Details keep their sequence, voucher, dates, discount and branch but are assigned to
            // the new sheet id.
            foreach (var detail in old.Details)
            {
                var newDetail = new CustSettleEntry()
                {
                    SheetId = newEntity.Id,
                    Sequence = detail.Sequence,
                    RPFlag = detail.RPFlag,
                    VoucherId = detail.VoucherId,
                    SheetAmt = isRedFlag ? -detail.SheetAmt : detail.SheetAmt,
                    PaidAmt = isRedFlag ? -detail.PaidAmt : detail.PaidAmt,
                    PayAmt = isRedFlag ? -detail.PayAmt : detail.PayAmt,
                    PayDate = detail.PayDate,
                    Discount = detail.Discount,
                    SmallAmt = isRedFlag ? -detail.SmallAmt : detail.SmallAmt,
                    BranchId = detail.BranchId,
                    Memo = isRedFlag ? "红冲单(被红冲单据编号[" + old.Id + "])" : isReversed ? "" : detail.Memo
                };
                newEntity.Details.Add(newDetail);
            }           
            return newEntity;
        }


        /// <summary>
        /// Reruns OnValidate, which can also prune entity.Details, and then works from the SheetAmt
        /// as posted, not recomputed from the details. Pay ways other than X1 and X2 succeed with
        /// NeedRequestEVTATIX false and empty keys.
        /// </summary>
        [System.Web.Http.HttpPost]
        public object GetMustPay(CustSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            ObjResult vResult = OnValidate(entity);
            if (vResult.Status != 1)
            {
                result.Status = 0;
                result.Msg = vResult.Msg;
                return result;
            }
            bool bl = false;
            double totalAccAmt = BaseUtil.VarToFloat(entity.SheetAmt, 2);
            string custBranchId = "";
            string custKey = "";
            string payType = "";
            if ((BaseUtil.VarToStr(entity.PayWay).Trim() == "X1" || BaseUtil.VarToStr(entity.PayWay).Trim() == "X2"))
            {
                // Pay ways X1 and X2 require by-branch settlement, a chosen branch and a total
                // above zero; each failure returns Status 0 with its message.
                if (MiscBiz.Proxy.GetSystemValue("CustomerSettlementByBranch", "1") != "1")
                {
                    result.Msg = "客户结算按机构结算时才能使用享钱支付";
                    result.Status = 0;
                    return result;
                }
                if (string.IsNullOrEmpty(entity.BranchId))
                {
                    result.Msg = "结算门店为空，不允许使用享钱支付";
                    result.Status = 0;
                    return result;
                }
                if (totalAccAmt <= 0)
                {
                    result.Msg = "付款金额大于0才能使用享钱付款";
                    result.Status = 0;
                    return result;
                }
                DataTable branchSetData = EvtatixBranchSetBiz.Proxy.GetEvtatixBranchSetData(entity.BranchId);
                // With no branch setup row, the customer branch and key stay empty but
                // NeedRequestEVTATIX is still true.
                if (branchSetData != null && branchSetData.Rows.Count > 0)
                {
                    custBranchId = BaseUtil.VarToStr(branchSetData.Rows[0]["EvtatixCustBranchId"], "").Trim();
                    custKey = BaseUtil.VarToStr(branchSetData.Rows[0]["EvtatixCustKey"], "").Trim();
                    payType = BaseUtil.VarToStr(branchSetData.Rows[0]["EvtatixDefaultType"], "0").Trim();
                }
                // Remaps the branch default type: "0" becomes "1" and "2" becomes "0", and other
                // values pass through. For example, a stored 2 is returned as PayType "0". A null
                // column reads as "0" and so becomes "1".
                if (payType == "0") { payType = "1"; }
                if (payType == "2") { payType = "0"; }
                bl = true;
            }

            result.Data = new
            {
                NeedRequestEVTATIX=bl,
                TotalSheetAmt = entity.SheetAmt,
                CustBranchId = custBranchId,
                CustKey = custKey,
                PayType=payType,
                BranchPayWay = BaseUtil.VarToStr(entity.PayWay).Trim()
            };

            result.Status = 1;
            return result;

        }
        #region 设置属性
        /// <summary>
        /// These initializers run for each controller instance and use the session user's organ at
        /// construction. Retail_OpenYs is true only when its setting value is "1".
        /// </summary>
        PelmeRa.Model.SysSetting ssCustomerSettlementByBranch = SysSettingBiz.Proxy.LoadByKey("CustomerSettlementByBranch", Sess.User.OrganNo);
        public Boolean Retail_OpenYs = SysSettingBiz.Proxy.LoadByKey("Retail_OpenYs").Value == "1" ? true : false;
        #endregion


    }
}
