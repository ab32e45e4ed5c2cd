/*
 * Overrides the SheetPageController hooks for advance-receipt sheets of allied shops. OnSqlFilter
 * turns a JSON query into a WHERE fragment for the list. OnLoadListPage and OnLoadPage supply the
 * user's query-day settings and the active payment methods. OnNewEntity fills in defaults, and
 * OnLoadEntity resolves payment-method names for the detail rows. OnValidate checks lengths, the
 * date and the detail amounts. OnSaveEntity totals the details and assigns a sheet number to new
 * sheets, and OnApprove passes approval to the business layer.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using LanteTec.Bll;
using GalvaVio.Web;
using LanteTec.Model;
using ZalvoRa.Core;
using ElleRio;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Models;


namespace PelmeRa.Web.Controllers.Account
{
    public class AlliedShopAdvReceiptController : PelmeRa.Web.Controllers.Page.SheetPageController<AlliedShopAdvReceipt>
    {
        protected override string GetFuncId()
        { return "0912"; }

        /// <summary>
        /// The fragment starts as " 1=1 " so that each helper can append AND clauses. A null query
        /// returns " 1=1 " with no date limit.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            //初始条件
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                // The date bounds are collected during the loop and applied once, after it.
                string operdate_from = "";
                string operdate_to = "";

                JObject objJson = obj as JObject;
                foreach (var item in objJson)
                {
                    if (item.Key == "OperDateFrom")
                    {

                        operdate_from = item.Value.ToString();
                        continue;
                    }
                    if (item.Key == "OperDateTo")
                    {

                        operdate_to = item.Value.ToString();
                        continue;
                    }

                    if (item.Key == "Id")
                    {
                        // Id uses AndQDoubleLike, while the name keys below compare their value
                        // exactly against the matching id column. For example, BranchName filters
                        // on a.BranchId, so the client must send the id under that key.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(item.Value));
                        continue;
                    }
                    else if (item.Key == "BranchName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", BaseUtil.VarToStr(item.Value));
                        continue;
                    }
                    else if (item.Key == "AlliedShopName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.AlliedShopId", BaseUtil.VarToStr(item.Value));
                        continue;
                    }
                    else if (item.Key == "OperName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value));
                        continue;
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                        continue;
                    }

                    // Any other key becomes a column name only if it matches the identifier
                    // pattern. For example, "Memo" is used as a.Memo with AndQDoubleLike, while
                    // "a.Memo" or "x;y" is skipped.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        continue;
                    }
                    SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }


                //日期限制
                DateTime dmin = string.IsNullOrEmpty(operdate_from) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operdate_from);
                // A missing lower bound defaults to 2000-01-01 and a missing upper bound to ten
                // years after today. Both bounds are formatted as yyyy-MM-dd, so any time part is
                // dropped.
                DateTime dmax = string.IsNullOrEmpty(operdate_to) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operdate_to);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", dmin.ToString("yyyy-MM-dd"), dmax.ToString("yyyy-MM-dd"));
            }

            return sqlFilter;
        }

        protected override dynamic OnLoadListPage()
        {
            string days_b = user.SheetQueryDaysBegin;
            string days_e = user.SheetQueryDaysEnd;
            return new { QueryDaysBegin = days_b, QueryDaysEnd = days_e };
        }
        protected override dynamic OnLoadPage(AlliedShopAdvReceipt entity)
        {
            EntityParams bill = new EntityParams();
            // Only payment methods whose Flag is '1' are offered in the pay-way list.
            bill.SqlFilter = " a.Flag = '1'";
            List<Payment> ent = PaymentBiz.Proxy.ListByParams(bill);

            return new { PaywayList = ent};
        }

        protected override void OnNewEntity(AlliedShopAdvReceipt entity)
        {
            // The branch is defaulted only for a new entity whose user has a default branch. Its
            // key and its name are decoded separately from that same stored value.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
            }
            // These fields are set on every call, whether or not the entity is new.
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = 1; //1付款单
        }

        protected override void OnLoadEntity(AlliedShopAdvReceipt entity)
        {
            // All payment methods are loaded with no filter, so names still resolve for methods
            // whose Flag is not '1'. A detail row with no matching Id keeps its current
            // PayWayName.
            List<Payment> pysList = PaymentBiz.Proxy.ListByParams(new EntityParams());
            foreach (var item in entity.Details)
            {
                Payment pay = pysList.Find(i => i.Id == item.PayWay);
                if (pay!= null)
                {
                    item.PayWayName = pay.Name;
                }
            }
        }

        protected override ObjResult OnValidate(AlliedShopAdvReceipt entity)
        {
            // Status 0 means rejected. The first check that fails returns at once with its
            // message, and Status becomes 1 only after every check passes.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }
            if (!WebUI.LenValidate(entity.VoucherId, 16))
            {
                result.Msg = "业务单号不能超过16位字符（8个汉字）！";
                return result;
            }

            // PayDate is reduced to its date part, so any time of day today is allowed and only
            // later days fail.
            if (BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd")) > DateTime.Today)
            {
                result.Msg = "付款日期不能大于当天！";
                return result;
            }

            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            foreach (var item in entity.Details)
            {
                // A single detail with an amount of zero or less rejects the whole sheet.
                if (item.PayAmt <= 0.0)
                {
                    result.Msg = "付款金额必须大于0！";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
        protected override void OnSaveEntity(AlliedShopAdvReceipt entity)
        {
            // SheetAmt is always recomputed from the details, overwriting whatever was posted. For
            // example, details of 30.5 and 20 give 50.5.
            double payAmt = 0;
            foreach (AlliedShopAdvReceiptEntry item in entity.Details)
            {
                payAmt += item.PayAmt;
            }
            entity.SheetAmt = payAmt;
            // Only new sheets get a number from GetSheetNo with prefix "AY" and their branch, so
            // existing sheets keep their Id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("AY", entity.BranchId);
                entity.Type = "AY";
            }
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult() { Status = 0 };
            // Status is set to 1 as soon as Approve returns. Any exception from Approve propagates
            // out of this method.
            AlliedShopAdvReceiptBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }
    }


}
