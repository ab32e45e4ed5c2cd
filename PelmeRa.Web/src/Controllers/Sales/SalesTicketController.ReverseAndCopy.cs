/*
 * Builds reversal ("red") and copied sales tickets, and checks a customer for pending settlements.
 * OnReverse rejects tickets whose RedState is "1", tickets with settled business and tickets that
 * another document quotes. It then builds a negated duplicate through CopyEntity and hands both
 * the original and the duplicate to Approve. OnCopyBefore uses the same CopyEntity without
 * negation, so the copy keeps its quantities and amounts under a new sheet number.
 * CustomerApproveFlag reports Status 0 when the customer has unapproved settlement records, and
 * always attaches a sales figure for the given sheet and voucher.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Web.Controllers.Page;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Model.Account;
using PelmeRa.Bll.Account;
using System.Web.SessionState;


namespace PelmeRa.Web.Controllers.Sales
{
    public partial class SalesTicketController : SheetPageController<SalesTicket>
    {
        protected override ObjResult OnReverse(string id)
        {
            // Status starts at 0, so every early return reports failure; only the path that
            // reaches the end sets it to 1.
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            var entity = SalesTicketBiz.Proxy.Load(id);
            // RedState "1" marks a ticket that has already been reversed, and such tickets go to
            // the else branch and are rejected.
            if (entity.RedState != "1")
            {
                // 1.验证对应销售单是否有结算
                if (SupSheetStatusBiz.Proxy.IsExistsSettledSale(id))
                {
                    ret.Msg = "销售单已经存在结算业务，不能红冲，请重新选择!";
                    return ret;
                }
                // 2.验证对应销售单是否被引用
                var tab = SalesTicketBiz.Proxy.IsQuoted(entity.Id, entity.BranchId, entity.ApproveDate.ToString("yyyy-MM-dd HH:mm:ss"));
                if (tab.Rows.Count > 0)
                {
                    ret.Msg = tab.Rows[0]["Caption"].ToString() + ",不能红冲。";
                    return ret;
                }
                //验证通过,开始红冲
                //3.处理红冲销售单   产生一个对应的红冲销售单
                var redEntity = CopyEntity(entity, true);
                SalesTicketBiz.Proxy.Approve(id, Sess.User.ID, redEntity, entity);

                ret.Msg = "红冲成功,产生红冲单据[" + redEntity.Id + "]')";
            }
            else
            {
                ret.Msg = "该单已被红冲,不能多次红冲！";
                return ret;
            }
            // Reached only after Approve returns, so an exception thrown there never yields Status
            // 1.
            ret.Status = 1;
            return ret;
        }

        protected override void OnCopyBefore(ref SalesTicket entity)
        {
            entity = CopyEntity(entity, false);
        }

        /// <summary>
        /// 复制、红冲
        /// </summary>
        private SalesTicket CopyEntity(SalesTicket old, bool isRedFlag)
        {
            // When the source is itself a red ticket (RedState "2"), a plain copy drops its memo
            // instead of carrying it over.
            bool tempbool = old.RedState == "2";
            // Every copy gets a fresh "SI" sheet number for the current user's organ and is
            // stamped with the current user and time, unapproved and unprinted. For a reversal,
            // amounts flip sign (Amount 100 becomes -100), RedState becomes "2" and RedSheetId
            // points back at the original. A plain copy gets RedState "0", no RedSheetId, and the
            // customer's current pre-deposit amount instead of the old one.
            SalesTicket entity = new SalesTicket
            {
                Id = MiscBiz.Proxy.GetSheetNo("SI", Sess.User.OrganNo),
                Type = old.Type,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                CustomerId = old.CustomerId,
                Amount = isRedFlag ? -old.Amount : old.Amount,
                IndustryAmt = isRedFlag ? -old.IndustryAmt : old.IndustryAmt,
                TaxAmt = isRedFlag ? -old.TaxAmt : old.TaxAmt,
                PayWay = old.PayWay,
                PayDate = old.PayDate,
                SalesMan = old.SalesMan,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (tempbool ? "" : old.Memo),
                Address = old.Address,
                PrintCount = 0,
                LogisticsId = old.LogisticsId,
                UnpaidAccount = old.UnpaidAccount,
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
                PreDepositAmt= isRedFlag ? old.PreDepositAmt: BaseUtil.VarToFloat(this.GetPreDepositAmt(old.CustomerId))
            };

            // Each detail line is copied under the new sheet id. Quantities, SubAmt, CostAmt and
            // IndustryAmt flip sign for a reversal, while prices and rates are kept unchanged.
            foreach (var d in old.Details)
            {
                SalesTicketEntry subentity = new SalesTicketEntry
                {
                    SheetId = entity.Id,
                    Sequence = d.Sequence,
                    ItemId = d.ItemId,
                    UnitId = d.UnitId,
                    UnitFactor = d.UnitFactor,
                    SalesQty = isRedFlag ? -d.SalesQty : d.SalesQty,
                    PresentQty = isRedFlag ? -d.PresentQty : d.PresentQty,
                    ActualQty = isRedFlag ? -d.ActualQty : d.ActualQty,
                    OriginPrice = d.OriginPrice,
                    ActualPrice = d.ActualPrice,
                    SubAmt = isRedFlag ? -d.SubAmt : d.SubAmt,
                    TaxRate = d.TaxRate,
                    InTaxRate = d.InTaxRate,
                    Memo = d.Memo,
                    ProductionDate = d.ProductionDate,
                    ValidDate = d.ValidDate,
                    BatchNo = d.BatchNo,
                    PurchasePrice = d.PurchasePrice,
                    CostPrice = d.CostPrice,
                    CostAmt = isRedFlag ? -d.CostAmt : d.CostAmt,
                    RetailPrice = d.RetailPrice,
                    Barcode = d.Barcode,
                    PieceQty = isRedFlag ? -d.PieceQty : d.PieceQty,
                    PiecePrice = d.PiecePrice,
                    ItemDiscount = d.ItemDiscount,
                    IndustryAmt = isRedFlag ? -d.IndustryAmt : d.IndustryAmt,
                    BatchId = d.BatchId,
                    ItemShelfId = d.ItemShelfId
                };
                entity.Details.Add(subentity);
            }
            return entity;
        }


        /// <summary>
        /// 判断当前客户是否有未审核的单据
        /// </summary>
        [System.Web.Http.AcceptVerbs("Post")]
        public object CustomerApproveFlag(dynamic obj)
        {
            // Status defaults to 1, and only the presence of unapproved settlement records turns
            // it to 0.
            ObjResult ret = new ObjResult { Status = 1, Msg = "" };

            string customId = obj.CustomId;

            var entity = new EntityParams();
            // Single quotes in the id are doubled so the value stays inside the quoted literal,
            // and a null id is treated as empty.
            entity.SqlFilter = " 1=1 and ApproveFlag='0' and CustomerId='" + (customId ?? "").Replace("'", "''") + "'";
            var custSettleEntity = CustSettleBiz.Proxy.ListByParams(entity);
            if (custSettleEntity.Count > 0)
            {
                ret.Status = 0;
                ret.Msg = "客户有未审核的结算单，不进行自动结算！";
            }

            // Runs whether or not settlements were found, so the sales figure comes back even with
            // Status 0. The dynamic SheetId and VoucherId are turned into strings for the lookup,
            // and the result is converted to a float.
            object data = BaseUtil.VarToFloat(CustSheetStatusBiz.Proxy.GetSales(obj.SheetId.ToString(), obj.VoucherId.ToString()));
            ret.Data = new ResultData<object>(data);


            return ret;
        }


    }
}
