/*
 * Loads and saves member discount rules, kept as two lists told apart by ClsBrandType: "1" for
 * rules by goods category and "2" for rules by brand. GetLoadData reads all stored rules and
 * splits them into the two lists. DoSaveEntity runs OnValidate first, which stops at the first
 * failing check. Only if validation passes does it, in one transaction, clear all stored rules,
 * reset the member classes' discount setting, and reinsert every submitted rule. A save therefore
 * replaces the whole rule set rather than merging into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll.Vip;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using System.Transactions;

namespace PelmeRa.Web.Controllers.Vip
{

    public class QueryCondition
    {
        public string Id { get; set; }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

    }

    /// <summary>
    /// 会员折扣设置控制器
    /// </summary>
    public class VipDiscountSettingController : BasePageController
    {
        /// <summary>
        /// Returns the fixed function id this page reports to BasePageController.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0613";
        }

        [HttpGet]
        public object GetLoadData()
        {
            // The returned model always starts with VipDiscountType "1", whatever rules are
            // stored.
            ViewModel.Vip.VipDiscountSetting vipDiscountSetting = new ViewModel.Vip.VipDiscountSetting();
            vipDiscountSetting.VipDiscountType = "1";
            // ListAll is called once per list, so the stored rules are read twice.
            vipDiscountSetting.VipClsDiscountList = VipDiscountSettingBiz.Proxy.ListAll().Where(a => a.ClsBrandType == "1").ToList();
            vipDiscountSetting.VipBrandDiscountList = VipDiscountSettingBiz.Proxy.ListAll().Where(a => a.ClsBrandType == "2").ToList();
            return vipDiscountSetting;
        }

        [AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewModel.Vip.VipDiscountSetting entity)
        {
            // The validation result object is reused as the response, so any failure message goes
            // back to the caller unchanged.
            ObjResult objResult = OnValidate(entity);
            if (objResult.Status != 1) return objResult;

            // The submitted rules are copied into new lists before the save loops run.
            List<VipClsDiscount> vipClsDiscountList = new List<VipClsDiscount>();
            vipClsDiscountList.AddRange(entity.VipClsDiscountList);

            List<VipClsDiscount> vipBrandDiscountList = new List<VipClsDiscount>();
            vipBrandDiscountList.AddRange(entity.VipBrandDiscountList);

            // If Complete is not reached, disposing the scope rolls back the transaction. This
            // undoes the truncate, reset and inserts together, so a failure part way leaves the
            // old rules in place.
            using (TransactionScope scope = new TransactionScope())
            try
            {
                // Clearing and resetting must come before the loops, or the reinserted rules would
                // add to the old ones.
                VipDiscountSettingBiz.Proxy.TrunCate();
                VipClsBiz.Proxy.ResetVipclsDiscount("");
                foreach (var item in vipClsDiscountList)
                {
                    VipCls vipCls = new VipCls();
                    // Each rule reloads its member class and marks it with DiscountType "1", so
                    // the class records which list its rules came from.
                    vipCls = VipClsBiz.Proxy.Load(item.VipClsId);
                    vipCls.DiscountType = "1";
                    VipClsBiz.Proxy.SetVipclsDiscount(vipCls);
                    VipDiscountSettingBiz.Proxy.Insert(item);
                }
                foreach (var item in vipBrandDiscountList)
                {
                    VipCls vipCls = new VipCls();
                    vipCls = VipClsBiz.Proxy.Load(item.VipClsId);
                    // Brand rules mark their member class with DiscountType "2"; OnValidate keeps
                    // a class from appearing in both lists.
                    vipCls.DiscountType = "2";
                    VipClsBiz.Proxy.SetVipclsDiscount(vipCls);
                    VipDiscountSettingBiz.Proxy.Insert(item);
                }
                scope.Complete();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The log entry and success status are only reached when the transaction block did not
            // throw.
            Share.Log("权益折扣规则", "修改权益折扣规则成功");
            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        protected ObjResult OnValidate(ViewModel.Vip.VipDiscountSetting entity)
        {
            ObjResult errResult = new ObjResult();
            errResult.Status = 0;

            // An empty list skips all its checks, so saving two empty lists passes and clears
            // every rule.
            if (entity.VipClsDiscountList.Count > 0)
            {
                if (entity.VipClsDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.ClsOrBrandId)))
                {
                    errResult.Msg = "按商品类别时，商品类别不能为空。";
                    return errResult;
                }

                if (entity.VipClsDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.VipClsId)))
                {
                    errResult.Msg = "按商品类别时，会员类别不能为空。";
                    return errResult;
                }

                // The discount must lie in (0, 1] after VarToFloat: 0.85 passes, while 0 or 1.2 is
                // rejected.
                if (entity.VipClsDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.Discount.ToString()) || p.Discount.VarToFloat() <= 0 || p.Discount.VarToFloat() > 1))
                {
                    errResult.Msg = "按商品类别时，折扣必须大于0小于等于1";
                    return errResult;
                }

                // The anonymous pairs compare by value. Three rules where two share VipClsId "A"
                // and ClsOrBrandId "X" give 3 against 2 distinct, so the list is rejected. Class
                // "A" with different categories is allowed.
                if (entity.VipClsDiscountList.Count >
                    entity.VipClsDiscountList.Select(x => new { VipClsId = x.VipClsId, ClsOrBrandId = x.ClsOrBrandId }).Distinct().Count())
                {
                    errResult.Msg = "按商品类别时，折扣规则不能重复设置。";
                    return errResult;
                }
            }

            if (entity.VipBrandDiscountList.Count > 0)
            {

                if (entity.VipBrandDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.ClsOrBrandId)))
                {
                    errResult.Msg = "按商品品牌时，商品类别不能为空。";
                    return errResult;
                }

                if (entity.VipBrandDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.VipClsId)))
                {
                    errResult.Msg = "按商品品牌时，会员类别不能为空。";
                    return errResult;
                }

                if (entity.VipBrandDiscountList.Exists(p => string.IsNullOrWhiteSpace(p.Discount.ToString()) || p.Discount.VarToFloat() <= 0 || p.Discount.VarToFloat() > 1))
                {
                    errResult.Msg = "按商品品牌时，折扣必须大于0小于等于1";
                    return errResult;
                }

                if (entity.VipBrandDiscountList.Count >
                    entity.VipBrandDiscountList.Select(x => new { VipClsId = x.VipClsId, ClsOrBrandId = x.ClsOrBrandId }).Distinct().Count())
                {
                    errResult.Msg = "按商品品牌时，折扣规则不能重复设置。";
                    return errResult;
                }
            }

            // A member class may have rules in only one list. For example, class "A" in both the
            // category and brand lists is rejected, matching the single DiscountType set per class
            // on save.
            if (entity.VipClsDiscountList.Count > 0 && entity.VipBrandDiscountList.Count > 0)
            {
                foreach (var vipClsItem in entity.VipClsDiscountList)
                {
                    if (entity.VipBrandDiscountList.Exists(p => p.VipClsId==vipClsItem.VipClsId))
                    {
                        errResult.Msg = "一个会员类别只能有一个折扣规则。";
                        return errResult;
                    }
                }
               
            }

            // Status becomes 1 only after every check above has passed.
            errResult.Status = 1;
            return errResult;
        }

    }
}
