/*
 * Manages paid member classes: it filters the class list, validates edits, saves them and supplies
 * brand or category rows for rebate settings. OnSqlFilter limits the list to classes with PaidFlag
 * '1', and OnSaveEntity sets that flag on every save, so classes saved here show up in this list.
 * OnValidate runs its own checks first and calls the base validation only when they all pass.
 * OnSaveEntity writes a gift ticket activity under the class Id before the base save. The pick
 * methods use pickName to choose between ItemBrandPick and ItemClsPick.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.Promotion;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Promotion;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// Reuses the member class editing flow of VipClsController, overriding only filtering,
    /// validation, saving and pick handling.
    /// </summary>
    public class VipFeeClsController : VipClsController
    {
        protected override string GetFuncId()
        {
            return "0681";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The PaidFlag condition keeps unpaid classes, which OnSaveEntity never produces, out
            // of this list.
            var criteria = " 1=1 and a.PaidFlag = '1' ";
            if (obj != null)
            {
                JObject jObject = obj;
                // Only the Id and Name keys add conditions; any other key in the query object is
                // ignored.
                foreach (var p in jObject)
                {
                    if (p.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref criteria, "a.Id", p.Value.VarToStr());
                    }
                    if (p.Key == "Name")
                    {
                        SqlUtil.AndQDoubleLike(ref criteria, "a.Name", p.Value.VarToStr());
                    }
                }
            }

            //区分公司没有超级授权
            DataTable dt = VipClsBranchGrantBiz.Proxy.GetDT(Sess.User.ID);
            string vipclsids = "";
            // With grant rows A and B the filter becomes "(a.SuperBranchGrantFlag='0' or a.Id in
            // ('A','B'))", so the user also sees super-granted classes listed for them. Single
            // quotes inside ids are doubled so each value stays one SQL literal.
            if (dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    vipclsids += "'" + dt.Rows[i]["VipClsId"].ToString().Replace("'", "''") + "',";
                }
                vipclsids = vipclsids.TrimEnd(',');
                criteria = criteria + " and (a.SuperBranchGrantFlag='0' or a.Id in (" + vipclsids + ") ) ";
            }
            else
            {
                // With no grant rows only classes without the super grant flag are visible.
                criteria += " and a.SuperBranchGrantFlag='0' ";
            }

            return criteria;
        }

        protected override ObjResult OnValidate(VipCls entity)
        {
            // Status stays 0 until every check passes, so each early return reports failure along
            // with its message.
            ObjResult result = new ObjResult { Status = 0 };

            //限定有效期必须为大于0的整数
            if (!Regex.IsMatch(entity.Validity.VarToStr(), @"^[+-]?\d*$") || entity.Validity.VarToFloat() <= 0)
            {
                result.Msg = "有效期必须是大于0的整数。";
                return result;
            }

            // A consumption limit counts as set unless it is empty or "0", and then a downgrade
            // class is required.
            if (entity.MaxConsAmt.VarToStr() != "" && entity.MaxConsAmt.VarToStr() != "0")
            {
                if (entity.OverDownVipClsId.VarToStr() == "")
                {
                    result.Msg = "您设置了消费限额，请设置超额度后降级类别。"; return result;
                }
            }
            //检测是否开启服务器服务
            if (entity.OverDownVipClsId.VarToStr() != "")
            {
                string overDownClsSerOpen = GetOpenSerMsg();
                if (!string.IsNullOrEmpty(overDownClsSerOpen))
                {
                    result.Msg = overDownClsSerOpen;
                    return result;
                }
            }

            if (entity.PresentAmtFlag && entity.PresentAmt.VarToFloat() <= 0)
            {
                result.Msg = "请输入赠送金额,赠送金额必须大于0。";
                return result;
            }
            if (entity.PresentIntegralFlag && entity.PresentIntegral.VarToFloat() <= 0)
            {
                result.Msg = "请输入赠送积分,赠送积分必须大于0。";
                return result;
            }
            if (entity.GiftTicketFlag == true)
            {
                // Returns on the first bad gift row. "3" continues; "", "0" and "abc" all reach
                // the error message.
                foreach (var item in entity.Gifts1)
                {
                    if (item.GiftNumber.ToString() == "") { }
                    else if (Regex.IsMatch(item.GiftNumber.ToString(), @"^[+-]?\d*$"))
                    {
                        if (item.GiftNumber.ToString().VarToFloat() > 0) { continue; }
                    }
                    result.Msg = "张数必须为大于0的整数。";
                    return result;
                }
            }

            if (entity.OpenCardGiftFlag == true)
            {
                foreach (var item in entity.Gifts2)
                {
                    if (item.GiftNumber.ToString() == "") { }
                    else if (Regex.IsMatch(item.GiftNumber.ToString(), @"^[+-]?\d*$"))
                    {
                        if (item.GiftNumber.ToString().VarToFloat() > 0) { continue; }
                    }
                    result.Msg = "张数必须为大于0的整数。";
                    return result;
                }
            }
            // Base validation runs only after every local check passes, and its failure result is
            // returned unchanged.
            result = base.OnValidate(entity);
            if (result.Status != 1)
            {
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 检测开启服务器数据库服务
        /// </summary>
        private string GetOpenSerMsg()
        {
            string resultMsg = string.Empty;
            try
            {
                if (IntegralResetPlanBiz.Proxy.IsOpenService().ToString().Length < 1)
                {
                    resultMsg = "请打开服务器数据库SQL Server代理服务,否则无法自动生效会员权益及降级任务。<br>";
                }
            }
            catch
            {
                resultMsg = "请打开服务器数据库SQL Server代理服务,否则无法自动生效会员权益及降级任务。<br>";

            }
            return resultMsg;
        }

        protected override void OnNewEntity(VipCls entity)
        {
            base.OnNewEntity(entity);
        }

        protected override void OnLoadEntity(VipCls entity)
        {
            base.OnLoadEntity(entity);

        }
        protected override void OnSaveEntity(VipCls entity)
        {
            // Every save marks the class as paid, which keeps it inside OnSqlFilter's result.
            entity.PaidFlag = "1";
            // The open card gift flag is cleared when no amount, integral or gift present is
            // enabled, so it is never stored on alone.
            if (entity.PresentAmtFlag == false && entity.PresentIntegralFlag == false && entity.PresentGiftFlag == false)
            {
                entity.OpenCardGiftFlag = false;
            }

            // The activity shares the class Id and Name and gets a fixed, wide date window, so one
            // activity row follows each paid class.
            GiftTicketActivityM M = new GiftTicketActivityM();
            M.Id = entity.Id;
            M.Name = entity.Name;
            M.ActivityType = "0";
            M.ActivityStatus = "0";
            M.ActivityBeginDate = "2000-01-01".VarToDate();
            M.ActivityEndDate = "2050-12-31".VarToDate();
            M.GiftTicketClsId = "";
            M.GiftValidDays = 0;
            M.GiftValidPeriodFlag = "0";
            M.OperId = Sess.User.ID;
            M.OperDate = DateTime.Now;
            M.OperBranchId = Sess.User.OperBranchId;

            // Update or insert depends on whether an activity with this Id exists, so saving a
            // class again does not add a second activity.
            if (GiftTicketActivityMBiz.Proxy.IsExistId(entity.Id))
            {
                GiftTicketActivityMBiz.Proxy.Update(M);
            }
            else
            {
                GiftTicketActivityMBiz.Proxy.Insert(M);
            }
            base.OnSaveEntity(entity);
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // An unknown pickName, or an Id that loads nothing, returns an empty PaidVipRebateSet.
            var data = new PaidVipRebateSet();
            string pickName = param.pickName.Value;
            switch (pickName)
            {
                case "ItemBrandPick":
                    ItemBrand itemBrand = ItemBrandBiz.Proxy.Load(queryParam.Id.Value);
                    if (itemBrand != null)
                    {
                        data.ClsOrBrandId = itemBrand.Id;
                        data.ClsOrBranName = itemBrand.Name;
                        data.Rate = 0;
                    }
                    break;
                case "ItemClsPick":
                    ItemCls itemCls = ItemClsBiz.Proxy.Load(queryParam.Id.Value);
                    if (itemCls != null)
                    {
                        data.ClsOrBrandId = itemCls.Id;
                        data.ClsOrBranName = itemCls.Name;
                        data.Rate = 0;
                    }
                    break;
            }
            return data;
        }

        public override dynamic OnGetDataByIds(dynamic obj)
        {
            string idsText = obj.Param.Ids;
            // Ids are separated by semicolons: "B1;B2" gives two rows, each with Rate "0".
            string[] Ids = idsText.Split(';');
            DataTable dt = GetTable();

            for (int i = 0; i < Ids.Length; i++)
            {
                DataRow dr = dt.NewRow();
                // Any other pickName still adds a row, with only Rate filled.
                string pickName = obj.Param.pickName;
                if (pickName == "ItemBrandPick")
                {
                    ItemBrand itemBrand = ItemBrandBiz.Proxy.Load(Ids[i]);
                    dr["ClsOrBrandId"] = itemBrand.Id;
                    dr["ClsOrBranName"] = itemBrand.Name;
                }
                else if (pickName == "ItemClsPick")
                {
                    ItemCls itemCls = ItemClsBiz.Proxy.Load(Ids[i]);
                    dr["ClsOrBrandId"] = itemCls.Id;
                    dr["ClsOrBranName"] = itemCls.Name;
                }
                dr["Rate"] = "0";
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Column names match the PaidVipRebateSet properties, including the spelling
        /// ClsOrBranName, so rows and objects carry the same fields.
        /// </summary>
        protected DataTable GetTable()
        {

            DataTable dtMXB = new DataTable();
            dtMXB.Columns.Add("ClsOrBrandId");

            dtMXB.Columns.Add("ClsOrBranName");

            dtMXB.Columns.Add("Rate");

            return dtMXB;
        }

        protected override dynamic GetPickData(dynamic obj)
        {
            PagedList lstResult = new PagedList();

            dynamic state = obj.Param;
            dynamic queryParams = obj.QueryParam;

            string pickName = state.pickName.Value;

            // The full request object is passed to the matching pick controller. Any other
            // pickName returns an empty PagedList.
            if (pickName == "ItemBrandPick")
            {

                lstResult = new ItemBrandPickController().GetListData(obj);
            }
            else if (pickName == "ItemClsPick")
            {
                lstResult = new ItemClsPickController().GetListData(obj);
            }
            return lstResult;
        }
    }
}
