/*
 * Serves the member-category page through SheetPageController hooks: it builds list filters,
 * supplies dictionaries when the page loads, validates saves and deletes, fills defaults on new
 * entities, and normalizes entities before saving. For categories limited to chosen branches or
 * item classes, the grant rows live in separate tables. OnLoadEntity joins those rows into
 * semicolon-separated BranchId/ItemClsId strings, and OnSaveEntity splits the same strings again
 * before passing them to Save_Before. Listing and saving share the PaidFlag rule: only categories
 * with PaidFlag '0' are listed, and saving forces every value other than "1" to "0".
 */
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using LanteTec.Model;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipClsController : SheetPageController<VipCls>
    {
        protected override string GetFuncId()
        {
            return "0602";
        }

        /// <summary>
        /// 查询过滤
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            // Starting with " 1=1 " lets each later condition begin with "and". The PaidFlag '0'
            // term keeps categories with any other PaidFlag out of this list.
            string sqlWhere = " 1=1  and a.PaidFlag = '0' ";
            if (obj != null)
            {
                // The object is cast to JObject. Only the keys "Id" and "Name" add conditions, and
                // any other key is ignored.
                foreach (KeyValuePair<string, JToken> jObject in (JObject)obj)
                {
                    if (jObject.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Id", jObject.Value.VarToStr());
                    }
                    else if (jObject.Key == "Name")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Name", jObject.Value.VarToStr());
                    }
                }
            }

            // Each VipClsId in the table returned for the current user's ID is quoted, with single
            // quotes doubled. The values are joined with commas, so rows A1 and B'2 give
            // 'A1','B''2'. Categories not limited to branches (flag '0') always show, and limited
            // ones show only when one of these ids matches.
            System.Data.DataTable dt = EntityBiz<VipClsBranchGrantBiz, Model.Vip.VipClsBranchGrant>.Proxy.GetDT(Sess.User.ID);
            string where = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    where += "'" + dt.Rows[i]["VipClsId"].ToString().Replace("'", "''") + "',";
                }
                where = where.TrimEnd(',');
                sqlWhere += " and (a.SuperBranchGrantFlag='0' or a.Id in (" + where + ") ) ";
            }
            else
            {
                sqlWhere += " and a.SuperBranchGrantFlag='0' ";
            }

            return sqlWhere;
        }

        protected override object OnLoadPage(VipCls entity)
        {
            var priceTypeDss = EntityBiz<DictTableBiz, Model.DictTable>.Proxy.GetDict("PriceType", "1=1");
            var returnCardFlag = EntityBiz<DictTableBiz, Model.DictTable>.Proxy.GetDict("ReturnCardFlag", "1=1");
            // The client receives the two dictionaries under the property names priceTypeDss and
            // returnCards.
            var objResult = new { priceTypeDss = priceTypeDss, returnCards = returnCardFlag };

            return objResult;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, returning Status 0 with a message.
        /// Status becomes 1 only after every check passes.
        /// </summary>
        protected override ObjResult OnValidate(VipCls entity)
        {
            ObjResult objResult = new ObjResult();
            objResult.Status = 0;
            // The duplicate-Id check applies only to new entities, so an existing category can be
            // saved with its own Id.
            if (VipClsBiz.Proxy.IsExistId(entity.Id) == true && entity.IsNewEntity == true)
            {
                objResult.Msg = "会员类别编码已存在，请更换。";
                return objResult;
            }

            if (VipClsBiz.Proxy.IsExistName(entity.Id, entity.Name.VarToStr()) == true)
            {
                objResult.Msg = "会员类别名称已存在，请更换。";
                return objResult;
            }

            // Length is counted in GB2312 bytes, not characters. Two ASCII letters or digits give
            // exactly 2 bytes.
            if (!SameLenValidate(entity.Id, 2))
            {
                objResult.Msg = "编码长度必须为2位字符（英文、数字）。";
                return objResult;
            }

            // The limit is 100 GB2312 bytes, which is 100 ASCII characters or 50 Chinese
            // characters, as the message says.
            if (!LenValidate(entity.Memo, 100))
            {
                objResult.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return objResult;
            }


            // PriceType is required only when preferential pricing is on with type "0". Type "1"
            // instead needs a Discount that Dequal does not treat as 0.
            if (entity.PreferentialFlag && entity.PreferentialType == "0" && string.IsNullOrEmpty(entity.PriceType))
            {
                objResult.Msg = "价格不能为空。";
                return objResult;
            }

            if (entity.PreferentialType == "1" && entity.Discount.Dequal(0, 4) && entity.PreferentialFlag)
            {
                objResult.Msg = "折扣不允许为空或者0。";
                return objResult;
            }

            // This check runs whatever the preferential type is. For example, a Discount of 1.2 is
            // rejected.
            if (entity.Discount.VarToFloat() > 1)
            {
                objResult.Msg = "折扣必须大于0小于等于1。";
                return objResult;
            }

            if (entity.IntegralFlag && entity.IntegralCondition < 0)
            {
                objResult.Msg = "消费达到？元才积分必须大于或等于0";
                return objResult;
            }

            // Either both times are empty or both are set.
            if ((entity.BeginTime == "" && entity.EndTime != "") ||
                (entity.BeginTime != "" && entity.EndTime == ""))
            {
                objResult.Msg = "请完善使用时段。";
                objResult.Status = 0;
                return objResult;
            }


            // Colons are removed and the times compared as numbers: "09:30" becomes 930 and
            // "18:00" becomes 1800. Equal times fail as well.
            if (entity.EndTime != "" && entity.BeginTime != "")
            {
                string strEnd = entity.EndTime.Replace(":", "");
                if (entity.BeginTime.Replace(":", "").VarToFloat() >= strEnd.VarToFloat())
                {
                    objResult.Msg = "开始时段不能晚于结束时段。";
                    return objResult;
                }
            }

            // Flag "1" means a chosen list, and the list comes from the semicolon string that
            // OnLoadEntity fills.
            if (entity.SuperBranchGrantFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                objResult.Msg = "机构范围选择指定门店时，机构列表不能为空。";
                return objResult;
            }

            if (entity.SuperItemClsGrantFlag == "1" && string.IsNullOrEmpty(entity.ItemClsId))
            {
                objResult.Msg = "储值使用范围选择指定类别时，类别列表不能为空。";
                return objResult;
            }
            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// ValiteDelete returns the reason a delete is blocked. A null or empty result allows the
        /// delete, and any other text becomes the error message.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult objResult = new ObjResult();
            objResult.Msg = VipClsBiz.Proxy.ValiteDelete(id);
            if (!string.IsNullOrEmpty(objResult.Msg))
            {
                objResult.Status = 0;
                return objResult;
            }
            objResult.Status = 1;
            return objResult;
        }

        public static bool SameLenValidate(string txt, int Length)
        {
            byte[] charArr = System.Text.Encoding.GetEncoding("gb2312").GetBytes(txt.VarToStr());
            if (charArr.Length != Length)
            {
                return false;
            }
            return true;
        }

        public static bool LenValidate(string txt, int length)
        {
            byte[] charArr = System.Text.Encoding.GetEncoding("gb2312").GetBytes(txt.VarToStr());
            if (charArr.Length > length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every string is set to "" instead of left null, so comparisons such as BeginTime == ""
        /// in OnValidate behave as expected on a fresh entity. Discount starts at 1.
        /// </summary>
        protected override void OnNewEntity(VipCls entity)
        {
            entity.PriceType = "1";
            entity.VipClsCardFlag = "0";
            entity.PreferentialType = "0";
            entity.IntegralCondition = 0.0;
            entity.SuperBranchGrantFlag = "0";
            entity.SuperItemClsGrantFlag = "0";
            entity.ReturnCardFlag = "0";
            entity.Discount = 1;
            entity.PaidFlag = "0";
            entity.RebateType = "0";
            entity.DiscountType = "0";
            entity.RebateScopeType = "0";
            entity.IsPosOpenCard = true;
            entity.GiftTicketFlag = false;
            entity.OpenCardGiftFlag = false;
            entity.PresentGiftFlag = false;
            entity.GiftAmtRuleType = "0";
            entity.HigherId = "";
            entity.DownVipClsId = "";
            entity.OverDownVipClsId = "";
            entity.GiftAmtRuleFull = "";
            entity.GiftAmtRuleGive = "";
            entity.BeginTime = "";
            entity.EndTime = "";
            entity.Memo = "";
        }

        /// <summary>
        /// When a grant flag is "1", the grant rows for this Id are loaded and their ids and names
        /// are joined with ";". Substring(1) drops the leading separator, so B01 and B02 give
        /// "B01;B02". If no rows exist, BranchId and ItemClsId stay unchanged.
        /// </summary>
        protected override void OnLoadEntity(VipCls entity)
        {
            if (entity.SuperBranchGrantFlag == "1")
            {
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " 1=1 and VipClsId =" + SqlUtil.GetSQLValue(entity.Id);
                List<Model.Vip.VipClsBranchGrant> CBList = (EntityBiz<VipClsBranchGrantBiz, Model.Vip.VipClsBranchGrant>.Proxy).ListByParams(ep);
                //添加门店
                if (CBList != null && CBList.Count > 0)
                {
                    string branchId = "";
                    string branchName = "";
                    foreach (Model.Vip.VipClsBranchGrant vb in CBList)
                    {
                        branchId = branchId + ";" + vb.BranchId;
                        branchName = branchName + ";" + vb.BranchName;
                    }
                    entity.BranchId = branchId.Substring(1, branchId.Length - 1);
                    entity.BranchName = branchName.Substring(1, branchName.Length - 1);
                }
            }

            if (entity.SuperItemClsGrantFlag == "1")
            {
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " 1=1 and VipClsId =" + SqlUtil.GetSQLValue(entity.Id);
                List<Model.Vip.VipClsItemClsGrant> vipClsItemClsGrant = (EntityBiz<VipClsItemClsGrantBiz, Model.Vip.VipClsItemClsGrant>.Proxy).ListByParams(ep);
                //添加类别
                if (vipClsItemClsGrant != null && vipClsItemClsGrant.Count > 0)
                {
                    string itemClsId = "";
                    string itemClsName = "";
                    foreach (Model.Vip.VipClsItemClsGrant ji in vipClsItemClsGrant)
                    {
                        itemClsId = itemClsId + ";" + ji.ItemClsId;
                        itemClsName = itemClsName + ";" + ji.ItemClsName;
                    }
                    entity.ItemClsId = itemClsId.Substring(1, itemClsId.Length - 1);
                    entity.ItemClsName = itemClsName.Substring(1, itemClsName.Length - 1);
                }
            }

            // These defaults are applied after the grant lookups, so a null flag has already
            // skipped them.
            if (entity.SuperItemClsGrantFlag == null)
            {
                entity.SuperItemClsGrantFlag = "0";
            }

            if (entity.SuperBranchGrantFlag == null)
            {
                entity.SuperBranchGrantFlag = "0";
            }

            //赠送券
            if (entity.OpenCardGiftFlag)
            {
                // Gifts2 holds SendType "1" records for this category and Gifts1 holds SendType
                // "0" records. ListAll loads every record and the filter runs in memory. When a
                // flag is off, the list is empty instead of null.
                entity.Gifts2 = EntityBiz<PaidVipSendGiftBiz, Model.Vip.PaidVipSendGift>.Proxy.ListAll().Where(a => a.SendType == "1" && a.VipClsId == entity.Id).ToList();
            }
            else
            {
                entity.Gifts2 = new List<Model.Vip.PaidVipSendGift>();
            }
            if (entity.GiftTicketFlag)
            {
                entity.Gifts1 = EntityBiz<PaidVipSendGiftBiz, Model.Vip.PaidVipSendGift>.Proxy.ListAll().Where(a => a.SendType == "0" && a.VipClsId == entity.Id).ToList();
            }
            else
            {
                entity.Gifts1 = new List<Model.Vip.PaidVipSendGift>();
            }
        }

        /// <summary>
        /// When preferential pricing is off, PriceType is cleared and PreferentialType becomes "0",
        /// which also sets Discount to 0. Type "1" keeps Discount and clears PriceType, and any
        /// other type sets Discount to 0.
        /// </summary>
        protected override void OnSaveEntity(VipCls entity)
        {

            if (!entity.PreferentialFlag || entity.PriceType == "")
            {
                entity.PriceType = null;
            }

            if (!entity.PreferentialFlag || entity.PreferentialType == "")
            {
                entity.PreferentialType = "0";
            }

            if (entity.PreferentialType == "1")
            {
                entity.PriceType = null;
            }
            else
            {
                entity.Discount = 0;
            }


            // Flag "0" calls Save_Before with an empty list. Otherwise the semicolon string is
            // split, empty pieces are skipped, and each piece is trimmed and quoted, so "B01;
            // B02;" becomes 'B01','B02'. If the string is empty under flag "1", Save_Before is not
            // called.
            if (entity.SuperBranchGrantFlag == "0")
            {
                EntityBiz<VipClsBranchGrantBiz, Model.Vip.VipClsBranchGrant>.Proxy.Save_Before(entity.Id, "");
            }
            else
            {
                string strBranchId = "";
                string branchId = entity.BranchId.VarToStr();
                if (branchId != "")
                {
                    for (int i = 0; i < branchId.Split(';').Length; i++)
                    {
                        if (branchId.Split(';')[i] != "")
                        {
                            strBranchId += "'" + branchId.Split(';')[i].Trim().Replace("'", "''") + "',";
                        }
                    }
                    // This removes the trailing comma left by the loop.
                    if (strBranchId.Length > 1)
                    {
                        strBranchId = strBranchId.Substring(0, strBranchId.Length - 1);
                    }
                    EntityBiz<VipClsBranchGrantBiz, Model.Vip.VipClsBranchGrant>.Proxy.Save_Before(entity.Id, strBranchId);
                }
            }


            // Item-class grants follow the same split-and-quote steps as the branch grants above.
            if (entity.SuperItemClsGrantFlag == "0")
            {
                EntityBiz<VipClsItemClsGrantBiz, Model.Vip.VipClsItemClsGrant>.Proxy.Save_Before(entity.Id, "");
            }
            else
            {
                string strItemClsId = "";
                string itemClsId = entity.ItemClsId.VarToStr();
                if (itemClsId != "")
                {
                    for (int i = 0; i < itemClsId.Split(';').Length; i++)
                    {
                        if (itemClsId.Split(';')[i] != "")
                        {
                            strItemClsId += "'" + itemClsId.Split(';')[i].Trim().Replace("'", "''") + "',";
                        }
                    }
                    if (strItemClsId.Length > 1)
                    {
                        strItemClsId = strItemClsId.Substring(0, strItemClsId.Length - 1);
                    }
                    EntityBiz<VipClsItemClsGrantBiz, Model.Vip.VipClsItemClsGrant>.Proxy.Save_Before(entity.Id, strItemClsId);
                }
            }
            // Forcing every value other than "1" to "0" keeps the category inside the PaidFlag '0'
            // filter used by OnSqlFilter.
            if (entity.PaidFlag != "1")
            {
                entity.PaidFlag = "0";
            }

            // Nulls become "" first so that Replace cannot throw. The times are stored without
            // colons, so "09:30" is saved as "0930".
            entity.BeginTime = (entity.BeginTime == null ? "" : entity.BeginTime);
            entity.EndTime = (entity.EndTime == null ? "" : entity.EndTime);
            entity.BeginTime = entity.BeginTime.Replace(":", "");
            entity.EndTime = entity.EndTime.Replace(":", "");
        }
    }
}
