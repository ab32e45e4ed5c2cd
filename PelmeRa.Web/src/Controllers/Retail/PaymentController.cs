/*
 * Serves the list, edit, save and delete flow for payment methods by overriding hooks of a generic
 * list-page base controller, which decides when each hook runs; data work is delegated to
 * PaymentBiz. OnSqlFilter builds a SQL condition string from the query fields, and OnGetData loads
 * a page of rows with it. OnNewEntity and OnLoadPage prepare a record for editing, and OnValidate
 * must succeed before saving. OnSaveEntity copies flags from a parent record before the base save
 * and pushes flags to children after it. After each save or delete the cashier daily-summary
 * report setup is cleared and re-initialised, and SaveOrderSetting is a separate POST action for
 * reordering.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 付款方式维护
    /// Controller 类.
    /// </summary>
    public class PaymentController : PelmeRa.Web.Controllers.Page.ListPageController<PelmeRa.Model.Payment>
    {
        /// <summary>
        /// 显示付款方式列表
        /// </summary>
        protected override string GetFuncId()
        {
            return "0405";
        }

        /// <summary>
        /// 增加查询条件
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter always starts by excluding Id 'ZS', so that row never appears and later
            // conditions are appended through the And helpers.
            string sqlFilter = " Id!='ZS' ";
            // Id and Name are applied whenever the property is present, even when empty, while the
            // two flag filters are skipped on an empty string, so "" means any flag.
            if (obj.Id != null)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "Id", BaseUtil.VarToStr(obj.Id.Value));
            }
            if (obj.Name != null)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "Name", BaseUtil.VarToStr(obj.Name.Value));
            }
            if (obj.PaymentFlag != null && obj.PaymentFlag.Value != "")
            {
                SqlUtil.AndQSame(ref sqlFilter, "Flag", BaseUtil.VarToStr(obj.PaymentFlag.Value));
            }

            if (obj.PaymentPosFlag != null && obj.PaymentPosFlag.Value != "")
            {
                SqlUtil.AndQSame(ref sqlFilter, "PosFlag", BaseUtil.VarToStr(obj.PaymentPosFlag.Value));
            }

            // Unless the system value Retail_OpenYs is "1" (a missing value defaults to ""),
            // payment methods whose name starts with the fixed prefix are hidden.
            if (PelmeRa.Bll.DataBiz<PelmeRa.Bll.MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "") != "1")
            {
                sqlFilter += $" and name not like '有数%'";
            }
            return sqlFilter;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        protected override object OnGetData(EntityParams ps)
        {
            return PaymentBiz.Proxy.LoadPayMent(ps.PagerInfo, ps.SqlFilter);
        }

        /// <summary>
        /// 保存付款方式排序设置
        /// </summary>
        /// <param name="obj">排序参数对象</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult SaveOrderSetting(dynamic obj)
        {
            ObjResult result = new ObjResult();
            // obj.data must be a JSON array of Payment; both deserialization errors and update
            // errors are caught and returned as Status 0 with the exception message.
            if (obj.data != null)
            {
                try
                {
                    //付款方式排序字符串
                    List<Payment> payments = JsonConvert.DeserializeObject<List<Payment>>(obj.data.ToString());
                    PaymentBiz.Proxy.UpdateOrderSetting(payments);
                    result.Status = 1;
                }
                catch (Exception ex)
                {
                    result.Status = 0;
                    result.Msg = ex.Message;
                }
            }
            else
            {
                result.Status = 0;
                result.Msg = "没有请求数据。";
            }
            return result;
        }

        /// <summary>
        /// 加载付款方式页面
        /// </summary>
        protected override object OnLoadPage(Payment entity)
        {
            //进销存积分方式
            DataTable vipDt = PelmeRa.Bll.DictTable.DictTableBiz.Proxy.GetDict("VipIntegralFlag", "1=1");
            // New records default VipIntegralFlag to "0", and the dictionary table is returned as
            // VipIntegralFlagIList alongside the entity.
            if (entity.IsNewEntity)
            {
                entity.VipIntegralFlag = "0";
            }
            return new
            {
                VipIntegralFlagIList = vipDt
            };
        }

        /// <summary>
        /// 保存付款方式前先验证
        /// </summary>
        protected override ObjResult OnValidate(Payment entity)
        {
            ObjResult result = new ObjResult();
            // Status starts at 0, so every early return reports failure with its message; only
            // reaching the end sets Status 1.
            result.Status = 0;

            if (entity.IsNewEntity)
            {
                // orderNum must parse as an integer; int.Parse throws otherwise, and that
                // exception is not caught here.
                if (int.Parse(entity.orderNum) <= 0)
                {
                    result.Msg = "排序必须大于0。";
                    return result;
                }

                // The id rules (at most two characters, no X or Y in either case, not already
                // used) apply only to new records, so existing ids are not rechecked.
                if (entity.Id.Length > 2)
                {
                    result.Msg = "付款方式编码不能超过2位。";
                    return result;
                }

                // Because new ids cannot contain X, the X-child branch in OnSaveEntity is
                // reachable only for records that already exist, whereas a new id such as "T1"
                // passes here and inherits flags from parent "T" at save.
                if (entity.Id.ToUpper().Contains("X"))
                {
                    result.Msg = "付款方式编码不能包含X或x。。";
                    return result;
                }

                if (entity.Id.ToUpper().Contains("Y"))
                {
                    result.Msg = "付款方式编码不能包含Y或y。";
                    return result;
                }

                if (PaymentBiz.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "付款方式编码已经存在。";
                    return result;
                }
            }

            // Memo is normalised to "" so the Contains check below cannot hit null.
            if (entity.Memo == null)
            {
                entity.Memo = "";
            }

            // The memo is cleared on the entity before failure is returned, so the marker text is
            // not kept.
            if (entity.IsNewEntity && entity.Memo.Contains("系统默认，不能删除"))
            {
                entity.Memo = "";
                result.Msg = "备注不能包含\"系统默认，不能删除\"。";
                return result;
            }

            // The name, order and shortcut-key uniqueness checks run for new and edited records
            // alike, with the record's own Id passed along; an empty keyName skips its check.
            if (PaymentBiz.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name)))
            {
                result.Msg = "付款方式名称已经存在。";
                return result;
            }

            if (PaymentBiz.Proxy.OrderNom(entity.Id, BaseUtil.VarToStr(entity.orderNum)))
            {
                result.Msg = "排序已经存在。";
                return result;
            }

            if (!string.IsNullOrEmpty(entity.keyName) && PaymentBiz.Proxy.IsExistKeyName(entity.Id, BaseUtil.VarToStr(entity.keyName)))
            {
                result.Msg = "快捷键名称已经存在。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 新增时默认排序号
        /// </summary>
        /// <param name="entity">付款方式实体</param>
        /// <returns></returns>
        protected override void OnNewEntity(Payment entity)
        {
            //取最大排序号再加1
            int orderNum = PaymentBiz.Proxy.getIdByPayment() + 1;
            // If getIdByPayment returns 7, the new record gets orderNum "8".
            entity.orderNum = orderNum.ToString();
        }

        /// <summary>
        /// 保存付款方式
        /// </summary>
        /// <param name="entity">付款方式实体</param>
        /// <returns></returns>
        protected override void OnSaveEntity(Payment entity)
        {
            // The parent is chosen by id: ids starting with X other than "X" use "X", ids starting
            // with T other than "T" use "T", and "G" uses "A".
            string fatherId = "";

            //父付款方式ID，子付款方式ID都是以X，T开头
            if (entity.Id.StartsWith("X") && entity.Id != "X")
            {
                fatherId = "X";
            }
            if (entity.Id.StartsWith("T") && entity.Id != "T")
            {
                fatherId = "T";
            }

            if (entity.Id == "G")
            {
                fatherId = "A";
            }

            if (!string.IsNullOrEmpty(fatherId))
            {

                DataTable fatherInfoDt = PaymentBiz.Proxy.GetFatherPayInfo(fatherId);
                // When the parent row exists, the edited HandInFlag and VirtualPayFlag are
                // overwritten by the parent's values, where only "1" counts as true.
                if (fatherInfoDt != null && fatherInfoDt.Rows.Count > 0)
                {
                    entity.HandInFlag = fatherInfoDt.Rows[0]["HandInFlag"].ToString() == "1";
                    entity.VirtualPayFlag = fatherInfoDt.Rows[0]["VirtualPayFlag"].ToString() == "1";
                }
            }

            // The base save runs after the parent flags are copied, so the inherited values are
            // the ones stored.
            base.OnSaveEntity(entity);

            // For the three listed names, id "A" maps to childrenFlag "A", id "1" maps to "X" and
            // any other id maps to "T"; the saved flags are then sent as "1"/"0" to
            // UpdateChildrenInfo.
            var name = entity.Name.Trim();
            var childrenFlag = "";
            if (name == "享钱支付" || name == "团购券" || name == "现金")
            {
                if (entity.Id.Trim() == "A")
                {
                    childrenFlag = "A";
                }
                else
                {
                    childrenFlag = entity.Id.Trim() == "1" ? "X" : "T";
                }

                string virtualPay = entity.VirtualPayFlag ? "1" : "0";
                string handIn = entity.HandInFlag ? "1" : "0";
                //保存后，更新当前付款的类型对应的付款方式的父付款的虚拟付款，交接款方式
                PaymentBiz.Proxy.UpdateChildrenInfo(childrenFlag, virtualPay, handIn);
            }
        }

        /// <summary>
        /// 删除验证
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();
            // A blank or whitespace id skips the usage check and passes with Status 1; a used id
            // returns without setting Status.
            if (!string.IsNullOrWhiteSpace(id))
            {
                //检查数据是否已经使用，已使用的不允许删除
                if (!PaymentBiz.Proxy.CheckDelete(id))
                {
                    result.Msg = $"付款方式编码[{id}]已在业务中被使用，不能删除!";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 保存后
        /// </summary>
        protected override void OnSaveAfter(Payment entity)
        {
            // The stored setup for Rm_Query_CashierDaysum is deleted and then initialised again,
            // so it is regenerated after every saved payment method.
            DataBiz<ReportBiz>.Proxy.DeleteSysReportSetupByKey("Rm_Query_CashierDaysum");
            DataBiz<ReportBiz>.Proxy.ReportInit("Rm_Query_CashierDaysum");
        }

        /// <summary>
        /// 删除后
        /// </summary>
        protected override void OnDeleteAfter(string id)
        {
            // Deletion regenerates the same report setup in the same order as OnSaveAfter.
            DataBiz<ReportBiz>.Proxy.DeleteSysReportSetupByKey("Rm_Query_CashierDaysum");
            DataBiz<ReportBiz>.Proxy.ReportInit("Rm_Query_CashierDaysum");
        }
    }
}
