/*
 * Handles the settlement sheet for allied shops by overriding hooks of SheetPageController: the
 * list filter, defaults for a new sheet, page data, validation, save, approve and reverse. A user
 * first posts a shop id to OnGetDataByAlliedShopId. It refuses while that shop has an unapproved
 * settlement, and otherwise returns the shop's open receivable and payable vouchers as rows. The
 * filled-in rows come back as Details and pass OnValidate, which drops rows without a payment and
 * rejects red-reversed delivery vouchers. OnSaveEntity then totals them and gives a new sheet an
 * "AS" number. Reversal builds a negated copy with CopyEntity and hands the copy and the original
 * to the same Approve call that plain approval makes with nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using System.Data;
using System.Text.RegularExpressions;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.Account;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// AlliedShopSettle carries header fields plus a Details list of AlliedShopSettleEntry rows,
    /// which most hooks below read or change.
    /// </summary>
    public class AlliedShopSettleController : SheetPageController<AlliedShopSettle>
    {

        protected override string GetFuncId()
        {
            return "0913";//加盟商税款结算Id
        }


        /// <summary>
        /// Turns the posted query object into a SQL condition that starts from 1=1 and gets more
        /// terms appended by the SqlUtil helpers; a null object yields only " 1=1 " with no date
        /// range.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 "; //注意1=1最后的空格要多
            if (obj != null)
            {
                string OperDateFrom = "";
                string OperDateTo = "";
                // The date bounds are only collected inside the loop and applied once after it, so
                // the order of keys in the JSON does not matter.
                foreach (KeyValuePair<string, JToken> key in (JObject)obj)
                {
                    if (key.Key == "OperDateFrom")
                    {
                        OperDateFrom = key.Value.ToString();
                    }
                    else if (key.Key == "OperDateTo")
                    {
                        OperDateTo = key.Value.ToString();
                    }
                    else if (key.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(key.Value));
                    }
                    else if (key.Key == "AlliedShopName")
                    {
                        // The value sent under AlliedShopName is compared with the AlliedShopId
                        // column, and OperName below is compared with OperId, not with a name
                        // column.
                        SqlUtil.AndQSame(ref sqlFilter, "a.AlliedShopId", BaseUtil.VarToStr(key.Value));
                    }
                    else if (key.Key == "OperName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(key.Value));
                    }
                    else if (key.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(key.Value));
                    }
                    else if (Regex.IsMatch(key.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + key.Key, BaseUtil.VarToStr(key.Value));
                    }
                }
                // A missing start falls back to the fixed early date and a missing end to ten
                // years after today, so a filter with only one bound still gets a closed range on
                // operDate; both bounds are formatted as yyyy-MM-dd, which drops the time.
                DateTime fromDate = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);//默认给一个时间
                DateTime toDate = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);//默认给一个时间
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate",
                                     fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }


        protected override object OnLoadListPage()
        {
            // Passes the user's configured default query day range to the list page as strings,
            // without parsing.
            string begin = this.user.SheetQueryDaysBegin;
            string end = this.user.SheetQueryDaysEnd;

            return new { begin = begin, end = end };
        }


        protected override void OnNewEntity(AlliedShopSettle entity)
        {
            // A new sheet is stamped with the current time, plus the logged-in user's organ
            // number, id and name as operator.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnLoadEntity(AlliedShopSettle entity)
        {
        }

        protected override object OnLoadPage(AlliedShopSettle entity)
        {
            //支付方式Retail.PaymentBiz
            EntityParams payWayEparams = new EntityParams();
            // Only payment methods whose Flag is '1' or '2' are offered as choices for PayWay.
            payWayEparams.SqlFilter = " a.Flag in ('1','2') "; //开启
            var paymentList = PaymentBiz.Proxy.ListByParams(payWayEparams);
            var loadObj = new
            {
                payMethod = paymentList
            };
            return loadObj;
        }



        /// <summary>
        /// Returns Status 0 with the first failing message, or Status 1 when the sheet may be
        /// saved; the checks run in order, so a long memo is reported before a missing shop.
        /// </summary>
        protected override ObjResult OnValidate(AlliedShopSettle entity)
        {
            var msgEntity = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                msgEntity.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return msgEntity;
            }
            else if (entity.AlliedShopId == null)
            {
                msgEntity.Msg = "请选择客户！";
                return msgEntity;
            }
            else if (entity.PayWay == null)
            {
                msgEntity.Msg = "请选择付款方式！";
                return msgEntity;
            }
            else if (entity.Details.Count == 0)
            {
                msgEntity.Msg = "单据明细不能为空！";
                return msgEntity;
            }

            // At least one row must either carry a nonzero payment or have a zero sheet amount,
            // with both tested through Dequal against 0.
            if (entity.Details.Where(t => !t.PayAmt.Dequal(0) || t.SheetAmt.Dequal(0)).Count() == 0)
            {
                msgEntity.Msg = "请至少填写一笔实付金额。";
                return msgEntity;
            }

            // Rows with no payment against a nonzero voucher amount are removed from the entity
            // itself, so they are not saved; zero-amount vouchers stay even when unpaid.
            entity.Details.RemoveAll(t => t.PayAmt.Dequal(0) && !t.SheetAmt.Dequal(0));
            if (!entity.Details.Any())
            {
                msgEntity.Msg = "请至少填写一笔实付金额。";
                return msgEntity;
            }

            string ret = string.Empty;
            // Only vouchers whose id begins with DS, in any case, are checked for a red-reversed
            // Delivery state; the loop stops at the first one found, and its id goes into the
            // message.
            foreach (var item in entity.Details)
            {
                if ((!string.IsNullOrEmpty(item.VoucherId) && item.VoucherId.Substring(0, 2).ToUpper() == "DS")
                    && SheetBiz.Proxy.Check_VoucherRedStateFlag("Delivery", item.VoucherId)
                   )
                {
                    ret = "结算失败:单据[" + item.VoucherId + "]已被红冲,不能结算.";
                    break;
                }
            }
            if (!string.IsNullOrEmpty(ret))
            {
                msgEntity.Msg = ret;
                return msgEntity;
            }

            msgEntity.Status = 1;
            return msgEntity;

        }

        protected override void OnSaveEntity(AlliedShopSettle entity)
        {
            // The header amount is the sum of PayAmt plus SmallAmt over the remaining details,
            // e.g. rows (300, 0.5) and (100, 0) give 400.5; any SheetAmt sent by the client is
            // overwritten.
            double amt = 0;
            foreach (var entry in entity.Details)
            {
                amt += entry.PayAmt + entry.SmallAmt;
            }
            entity.SheetAmt = amt;

            // Number, type and red state are set only on the first save, so an edited sheet keeps
            // its id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("AS", Sess.User.OrganNo);
                entity.Type = "AS";//加盟商结算单
                entity.RedState = "0";//启用
            }

        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            // Plain approval passes null for both the new and the original sheet; nothing here
            // catches a failure, so Status becomes 1 only after Approve returns.
            AlliedShopSettleBiz.Proxy.Approve(id, Sess.User.ID, null, null);

            result.Status = 1;
            return result;
        }

        [AcceptVerbs("Post")]
        public object OnGetDataByAlliedShopId(AlliedShopSettle entity)
        {
            var msgEntity = new ObjResult { Status = 0, Msg = "" };
            EntityParams eparams = new EntityParams();
            // Only unapproved settlements of this shop are looked up; a null id becomes an empty
            // string, and single quotes in the id are doubled before it is placed inside the SQL
            // literal.
            eparams.SqlFilter = " 1=1 and ApproveFlag='0' and AlliedShopId='" + (entity.AlliedShopId ?? "").Replace("'", "''") + "' ";

            var entityList = AlliedShopSettleBiz.Proxy.ListByParams(eparams);
            if (entityList.Count > 0)
            {
                // Any pending settlement blocks a new one; the message names only the first such
                // sheet, and the entity is echoed back unchanged.
                msgEntity.Msg = string.Format("此加盟商存在未审核的单据{0}，请处理后才能进行下次结算。", entityList.First().Id);
                msgEntity.Status = 0;
                return new
                {
                    objResult = msgEntity,
                    entity = entity
                };
            }
            var branch = BranchBiz.Proxy.Load(entity.AlliedShopId);
            string sellTgId = "";
            // sellTgId stays empty unless the shop has Property 8 and its parent has Property 6,
            // in which case the parent's id is passed to the status query.
            if (branch.Property == "8")
            {
                var tmpbranch = BranchBiz.Proxy.Load(branch.ParentId);  //加盟商的父节点
                if (tmpbranch.Property == "6")
                {
                    sellTgId = tmpbranch.Id;     //判断加盟商的父节点所属机构是渠道还是店铺(机构属性为店铺不需要这个条件)
                }
            }

            DataTable dt = AlliedShopSheetStatusBiz.Proxy.ListByAlliedShopId(entity.AlliedShopId, Sess.User.ID, Sess.User.OperBranchProperty, sellTgId);
            if (dt == null || dt.Rows.Count == 0)
            {
                msgEntity.Msg = "加盟商没有账款信息,或往来账已平衡。";
                msgEntity.Status = 0;
                return new
                {
                    objResult = msgEntity,
                    entity = entity
                };
            }

            var NewDt = GetTable();

            foreach (DataRow row in dt.Rows)
            {
                DataRow dr = NewDt.NewRow();

                dr["VoucherId"] = row["SheetId"];
                dr["SheetTypeName"] = row["SheetTypeName"];
                dr["BranchName"] = row["BranchName"];
                dr["RPFlag"] = row["RPFlag"];
                dr["RPFlagName"] = BaseUtil.VarToInt(row["RPFlag"]) == 1 ? " 应收款" : "应付款";
                // NotPaidAmt is the outstanding balance, e.g. SheetAmt 500 with PaidAmt 200 gives
                // 300.
                dr["NotPaidAmt"] = BaseUtil.VarToFloat(row["SheetAmt"]) - BaseUtil.VarToFloat(row["PaidAmt"]);
                dr["VoucherAmount"] = row["SheetAmt"];
                dr["SheetAmt"] = row["SheetAmt"];
                dr["PaidAmt"] = row["PaidAmt"];
                dr["SheetMemo"] = row["SheetMemo"];

                // When the system value AccountSheetAmtEqualPayAmt is "1", PayAmt is prefilled
                // with the same outstanding balance, computed in decimal; otherwise it is left
                // empty. The setting is read again for every row.
                if (Bll.DataBiz<MiscBiz>.Proxy.GetSystemValue("AccountSheetAmtEqualPayAmt", "0") == "1")
                {
                    dr["PayAmt"] = BaseUtil.VarToDecimal(row["SheetAmt"]) - BaseUtil.VarToDecimal(row["PaidAmt"]);
                }

                dr["SmallAmt"] = "0.00";
                dr["PayDate"] = row["PayDate"];
                NewDt.Rows.Add(dr);
            }

            // The shop's address and contact are copied onto the entity that is returned with the
            // rows.
            entity.Addr = BaseUtil.VarToStr(branch.Addr);
            entity.Linkman = BaseUtil.VarToStr(branch.Linkman);
            msgEntity.Status = 1;
            return new
            {
                objResult = msgEntity,
                entity = entity,
                dt = NewDt
            };
        }

        /// <summary>
        /// The columns are added by name only, so each is a string column, and the numbers written
        /// into them are stored as text.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable table = new DataTable
            {
                Columns =
                {
                    "FlowId", "BranchName",
                    "VoucherId", "RPFlag",
                    "SheetTypeName", "RPFlagName",
                    "NotPaidAmt", "VoucherAmount",
                    "SheetAmt", "PaidAmt",
                    "PayAmt", "SmallAmt", "PayDate", "SheetMemo"
                }
            };
            return table;
        }

        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult();

            AlliedShopSettle settle = AlliedShopSettleBiz.Proxy.Load(id);
            // A sheet with RedState 1 counts as already reversed and is refused; any other state
            // gets a negated copy, approved together with the original.
            if (settle.RedState != "1")
            {
                var newSettle = CopyEntity(settle, true);
                AlliedShopSettleBiz.Proxy.Approve(id, Sess.User.ID, newSettle, settle);

                result.Msg = "红冲成功,产生红冲单据[" + newSettle.Id + "])";
            }
            else
            {
                result.Msg = "此单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        private AlliedShopSettle CopyEntity(AlliedShopSettle old, bool isRedFlag)
        {
            // A sheet with RedState 2 is itself a reversal copy, so when it is copied without
            // reversal its memos are cleared rather than carried over.
            bool isCopyEntity = old.RedState == "2" ? true : false;     //是否是复制出来的单，如果是不能对备注进行复制
            // The copy gets a new AS number, has the current user as operator and starts
            // unapproved; with isRedFlag every amount is negated, e.g. SheetAmt 400.5 becomes
            // -400.5, RedState becomes 2 and RedSheetId points back to the old sheet.
            AlliedShopSettle entity = new AlliedShopSettle()
            {
                Id = MiscBiz.Proxy.GetSheetNo("AS", Sess.User.OrganNo),
                Type = old.Type,
                AlliedShopId = old.AlliedShopId,
                SheetAmt = isRedFlag ? -old.SheetAmt : old.SheetAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (isCopyEntity ? "" : old.Memo),
                PayWay = old.PayWay,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
            };
            foreach (AlliedShopSettleEntry item in old.Details)
            {
                // Each detail is re-keyed to the new sheet id and keeps its sequence and voucher;
                // its amounts flip sign the same way as the header, while RPFlag, Discount and
                // PayDate stay as they were.
                AlliedShopSettleEntry newItem = new AlliedShopSettleEntry()
                {
                    SheetId = entity.Id,
                    Sequence = item.Sequence,
                    RPFlag = item.RPFlag, //单子的收付标志
                    VoucherId = item.VoucherId,
                    SheetAmt = isRedFlag ? -item.SheetAmt : item.SheetAmt,
                    PaidAmt = isRedFlag ? -item.PaidAmt : item.PaidAmt,
                    PayAmt = isRedFlag ? -item.PayAmt : item.PayAmt,
                    PayDate = item.PayDate,
                    Discount = item.Discount,
                    SmallAmt = isRedFlag ? -item.SmallAmt : item.SmallAmt,
                    BranchName = item.BranchName,
                    Memo = isRedFlag ? "红冲单(被红冲单据编号[" + old.Id + "])" : (isCopyEntity ? "" : item.Memo)
                };
                entity.Details.Add(newItem);
            }
            return entity;
        }
    }
}
