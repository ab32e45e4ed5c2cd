/*
 * Serves the customer advance-receipt sheet page by filling in the sheet-page base class's
 * override hooks. It builds list query filters, supplies list and edit page defaults, stamps new
 * sheets with operator and branch data, resolves pay-way names on load, totals detail amounts and
 * assigns a sheet number on save, validates, and approves. Two extra endpoints serve the page:
 * GetCustInfo returns a customer's contact text, and GetMustPay validates a sheet and reports
 * whether a single X1 or X2 payment line needs the Evtatix pay flow. GetMustPay calls OnValidate,
 * so the same rules apply before payment as before save.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using GalvaVio.Web;
using MireLio.Common;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using MireLio.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// CustAdvReceiptController 控制器类。
    /// </summary>
    public class CustAdvReceiptController: PelmeRa.Web.Controllers.Page.SheetPageController<CustAdvReceipt>
    {
        #region Override

        /// <summary>
        /// 获取本表单的功能编号
        /// </summary>
        protected override string GetFuncId()
        {
            return "0909";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts as an always-true condition so each helper call has something to
            // join onto; with a null query object the filter matches every row.
            string sqlFilter = " 1=1 ";

            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";

                // The dynamic query object must be a JObject or this cast throws; keys are
                // compared exactly, including case.
                foreach (var item in (JObject)obj)
                {
                    // Date keys are only held here and applied after the loop; listed keys get
                    // exact or like matching, any other key that is a plain identifier becomes a
                    // like condition on that column, and keys failing the pattern are dropped.
                    if (item.Key == "OperDateFrom") operDateFrom = item.Value.ToString();
                    else if (item.Key == "OperDateTo") operDateTo = item.Value.ToString();
                    else if (item.Key == "Id") SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "BranchId") SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "OperId") SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "CustomerId") SqlUtil.AndQSame(ref sqlFilter, "a.CustomerId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "ApproveFlag") SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));                   
                    else if (System.Text.RegularExpressions.Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$")) SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }

                // A missing From falls back to a fixed early date and a missing To to ten years
                // from today, so a date range is always added when a query object is present.
                var dateFrom = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                var dateTo = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);

                // Both bounds are formatted as yyyy-MM-dd, so any time part of the supplied values
                // is discarded.
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            }

            return sqlFilter;
        }

        protected override object OnLoadListPage()
        {
            //日期默认使用设置
            string operDateFrom = user.SheetQueryDaysBegin;
            string operDateTo = user.SheetQueryDaysEnd;

            // Seeds the list page's date fields from the current user's sheet query settings.
            return new { OperDateFrom = operDateFrom, OperDateTo = operDateTo };
        }

        /// <summary>
        /// 加载单据编辑页时由服务端提供的初始数据，格式由双方自由约定
        /// </summary>
        protected override object OnLoadPage(CustAdvReceipt entity)
        {
            EntityParams p = new EntityParams();
            // In SQL, AND binds tighter than OR, so the Flag and name exclusions limit only the
            // first branch; a row with an X-prefixed id and a matching name is listed whatever its
            // Flag.
            p.SqlFilter = " a.Flag = '1'"
                        + "and a.Name <> '享钱支付'  "
                        + "and a.Name <> '团购券' or "
                        + "  (a.id like 'X%' and "
                        + "(a.Name like '享钱-微信支付%'   "
                        + "or a.Name like '享钱-支付宝支付%'))";


            return new
            {
                DefaultPayWayList = PaymentBiz.Proxy.ListByParams(p)
            };
        }      

        /// <summary>
        /// 常规初始化新单据对象，绑定默认值
        /// </summary>
        protected override void OnNewEntity(CustAdvReceipt entity)
        {
            //对于新增单据，如果用户设置了默认门店，则设在单据上(对于总部用户，操作门店就是总部)
            if (entity.IsNewEntity && !string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                // Both the branch id and the branch name are decoded from the one DefaultBranch
                // value.
                entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                entity.BranchName = ZalvoRa.Core.StrUtil.DecodeName(Sess.User.DefaultBranch);
            }

            // PayDate keeps only today's date, while OperDate records the current time.
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;

            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = 1;
        }
    

        /// <summary>
        /// 常规加载单据时，绑定联合单据上需要显示的联合属性
        /// </summary>
        protected override void OnLoadEntity(CustAdvReceipt entity)
        {
            // All payments are loaded once with empty params and then matched per detail by id; a
            // detail with no matching payment keeps its existing PayWayName.
            var PaymentList = PaymentBiz.Proxy.ListByParams(new EntityParams());

            foreach (var entry in entity.Details)
            {
                var payment = PaymentList.Find(i => i.Id == entry.PayWay);
                if (payment != null)
                    entry.PayWayName = payment.Name;
            }
        }

        /// <summary>
        /// 常规保存单据时，由服务端做计算、设置非用户录入的属性
        /// </summary>
        protected override void OnSaveEntity(CustAdvReceipt entity)
        {
            // SheetAmt is recomputed from the details, replacing any value sent by the client; for
            // example, details of 100 and 50.5 give 150.5, and no details give 0.
            double TOTAL = 0;
            foreach (var entry in entity.Details)
            {

                TOTAL += entry.PayAmt; 
            }
            
            entity.SheetAmt = TOTAL;

            //新增时由服务端提供单据号
            if (entity.IsNewEntity)
            {
                // A number is requested only for new sheets, built from the CY type and the
                // sheet's branch, so saving an existing sheet never changes its id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CY", entity.BranchId);
                entity.Type = "CY";
            }         
        }

        /// <summary>
        /// 常规校验保存的单据，要求数据合法，可以是对各字段的校验，也可以整单校验
        /// </summary>
        protected override ObjResult OnValidate(CustAdvReceipt entity)
        {
            // Status stays 0 with a message on the first failed check; checks run in order: memo,
            // voucher, pay date, empty details, amounts.
            var rt = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rt.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return rt;
            }
            if (!WebUI.LenValidate(entity.VoucherId, 16))
            {
                rt.Msg = "业务单号不能超过16位字符（8个汉字）！";
                return rt;
            }
            // Round-tripping PayDate through a date string drops its time, so any time today
            // passes but tomorrow is rejected.
            if (BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd")) > DateTime.Today)
            {
                rt.Msg = "付款日期不能大于当天！";
                return rt;
            }
            if (entity.Details.Count == 0)
            {
                rt.Msg = "单据明细不能为空！";
                return rt;
            }
            foreach (var entry in entity.Details)
            {
                // A single detail with a zero or negative amount rejects the whole sheet.
                if (entry.PayAmt <= 0)
                {
                    rt.Msg = "付款金额必须大于0！";
                    return rt;
                }
            }
            
            rt.Status = 1;
            return rt;
        }

        /// <summary>
        /// 常规响应点击审核按钮的请求
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult rt = new ObjResult { Status = 0 };

            // Approval is recorded with true and the current user's id; success is reported
            // without checking a result, and any exception propagates.
            CustAdvReceiptBiz.Proxy.Approve(id, true, Sess.User.ID);
            rt.Status = 1;
            return rt;
        }


        [System.Web.Http.HttpGet]
        public object GetCustInfo(string CustomerId)
        {

            // Stays empty when no id is given or no customer is found; otherwise it becomes
            // trimmed mobile and address joined by two spaces, e.g. " M " and "A " give "M  A".
            string CustomerAddr = "";
            if (!string.IsNullOrEmpty(CustomerId))
            {
   
                var cust = PelmeRa.Bll.CustomerBiz.Proxy.Load(CustomerId);

                if(cust!=null)
                {

                    CustomerAddr = BaseUtil.VarToStr(cust.Mobile, "").Trim() + "  " + BaseUtil.VarToStr(cust.Addr, "").Trim();
                }
            }
            return new { CustomerAddr=CustomerAddr };
        }

        //是否开启享钱
        public bool Retail_OpenYs = PelmeRa.Bll.SysSettingBiz.Proxy.LoadByKey("Retail_OpenYs", "").Value == "1" ? true : false;

        [System.Web.Http.HttpPost]
        public object GetMustPay(CustAdvReceipt entity)
        {
            var rt = new ObjResult();
            rt.Status = 0;

            // Full sheet validation runs first so a payment is never set up for a sheet that could
            // not be saved.
            var result = OnValidate(entity);
            if (result.Status != 1)
            {
                rt.Status = 0;
                rt.Msg = result.Msg;
                return rt;
            }
             

            bool useEvtatixPay = false;
            double Amt = 0;
            string CustomerBranchId = "";
            string xddkey = "";
            string DefaultType = "";

            #region 享钱支付
            // Pay ways are trimmed before matching; two X lines are rejected even when both use
            // the same code.
            var xqpaymentlist = entity.Details.Where(x => BaseUtil.VarToStr(x.PayWay).Trim() == "X1" || BaseUtil.VarToStr(x.PayWay).Trim() == "X2").ToList();
            if (xqpaymentlist != null && xqpaymentlist.Count > 1)
            {
                rt.Msg = "不允许使用多种享钱支付方式进行支付";
                rt.Status = 0;
                return rt;
            }
   
            if (xqpaymentlist != null && xqpaymentlist.Count == 1)
            {
                Amt = BaseUtil.VarToFloat(xqpaymentlist[0].PayAmt);
                if (Amt <= 0)
                {
                    rt.Msg = "付款金额大于0才能使用享钱付款";
                    rt.Status = 0;
                    return rt;
                }
                if (string.IsNullOrEmpty(entity.BranchId))
                {
                    rt.Msg = "结算门店为空，不允许使用享钱支付";
                    rt.Status = 0;
                    return rt;
                }

                // These three system values are read only when exactly one X line exists,
                // defaulting to empty, empty and "0".
                CustomerBranchId = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_CustBranchId", "");
                xddkey = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_CustKey", "");
                DefaultType = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_DefaultType", "0");
                useEvtatixPay = true;
            }
            #endregion

            // Without an X line the result still has Status 1, with UseEvtatixPay false, an amount
            // of 0 and empty settings.
            rt.Data = new
            {
                UseEvtatixPay = useEvtatixPay,
                NeedPayAmt = Amt,
                CustomerBranchId= CustomerBranchId,
                xddkey= xddkey,
                DefaultType = DefaultType
            };
    
            rt.Status = 1;

            return rt;
        }



  


        #endregion






    }


}
