/*
 * Serves a card-dispensing list page. It builds the SQL filter for the list, supplies card-flag
 * lists and validity settings when the page loads, and handles batch dispensing, IC card writing,
 * deleting undispensed cards and reading IC card settings. Several actions read per-organ settings
 * through SysSettingBiz, keyed by the current user's OrganNo. Success codes differ by action:
 * DoSendCard and DoDelete report success as status 0, while UpdateICCard reports it as Status 1.
 */
using System;
using System.Web.Http;
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using LanteTec;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Quanerel.Core;
namespace PelmeRa.Web.Controllers.Vip
{
    public class DispenseVipController : ListPageController<VipM>
    {
        protected override string GetFuncId()
        {
            return "0608";
        }

        /// <summary>
        /// Takes the base permissions and turns off insert and export for this page, leaving every
        /// other flag as the base set it.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            var powerItem = base.GetLoadPower();
            powerItem.CanInsert = false;
            powerItem.CanExport = false;
            return powerItem;
        }

        /// <summary>
        /// Returns a WHERE fragment that always begins with the Status 1-or-5 condition, so no
        /// filter input can widen the list beyond those rows. Single quotes in the Id bounds are
        /// doubled so they stay inside the SQL literal.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string vipIdB = obj.BeginId;
            string vipIdE = obj.EndId;
            var vipClsId = BaseUtil.DecodeKeyAsStr(obj.VipCls);
            var operDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
            var operDateTo =BaseUtil. VarToStr(obj.OperDateTo);
            var CardType = BaseUtil.VarToStr(obj.CardFlag);

            string sAndSql = "";

            //筛选条件发卡状态默认为：（a.Status = '1' or a.Status = '5'）
            sAndSql = @" (a.Status = '1' or a.Status = '5') ";

            // With both bounds, BETWEEN is used on trimmed values. With one bound, the value is
            // used untrimmed. For example, BeginId "A01" with an empty EndId yields " and a.Id >=
            // 'A01'".
            if (!string.IsNullOrEmpty(vipIdB) && !string.IsNullOrEmpty(vipIdE))
            {
                sAndSql += " and a.Id BETWEEN '" + vipIdB.Trim().Replace("'", "''") + "' and '" + vipIdE.Trim().Replace("'", "''") + "'";
            }

            if (!string.IsNullOrEmpty(vipIdB) && string.IsNullOrEmpty(vipIdE))
            {
                sAndSql += " and a.Id >= '" + vipIdB.Replace("'", "''") + "'";
            }

            if (string.IsNullOrEmpty(vipIdB) && !string.IsNullOrEmpty(vipIdE))
            {
                sAndSql += " and a.Id <= '" + vipIdE.Replace("'", "''") + "'";
            }

            //会员类系_C
            SqlUtil.AndQSame(ref sAndSql, "a.VipClsId", vipClsId);
            //制卡日期
            SqlUtil.AndQSmallDate(ref sAndSql, "a.MakeDate", operDateFrom, operDateTo);
            //加上会员类型
            SqlUtil.AndQSame(ref sAndSql, "a.CardFlag", CardType);
            return sAndSql;
        }

        protected override object OnLoadListPage()
        {
            // Both lists come from the same ListCardFlag call. The first drops flag Ids "2" and
            // "3", and the second keeps them all.
            var cardFalgNoCaclITCard = DataBiz<DictBiz>.Proxy.ListCardFlag().Where(p=>p.Id!="2"&&p.Id!="3");
            var cardFalgs = DataBiz<DictBiz>.Proxy.ListCardFlag();
            var sysdate = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipCard_ValidDate", Sess.User.OrganNo);
            var sysday = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipCard_ValidDay", Sess.User.OrganNo);
            // A missing setting becomes an empty string, so the page always receives strings.
            var strsysdate = sysdate == null ? "" : sysdate.Value;
            var strsysday = sysday == null ? "" : sysday.Value;
            return new { cardNocaclic=cardFalgNoCaclITCard,cardFalgs=cardFalgs,OpenWriteCardDate=strsysdate,DefultValidDay=strsysday};
        }

        #region
        /// <summary>
        /// Checks the validity period, rejects batches that contain CardFlag "2", then dispenses
        /// every selected id in one business call and logs the batch.
        /// </summary>
        public object DoSendCard(DoSendCardModel model)
        {
            //如果开启发卡时的有效期限控制 则必须指定有效期限
            var sysValidVipDate = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipCard_ValidDate", Sess.User.OrganNo);
            double ValidDays = 0;
            // A period is required only when the setting value is exactly "1". Otherwise ValidDays
            // stays 0 and 0 is passed to DispenseVip.
            if (sysValidVipDate != null && sysValidVipDate.Value == "1")
            {
                if (string.IsNullOrEmpty(model.ValidDays))
                {
                    return new { status = 1, msg = "已设置发卡时启用有效期限控制，请输入有效期限。" };
                }
                else
                {
                    // Unparseable and non-positive values get the same message. For example, "30"
                    // passes, while "abc" and "-5" are both rejected.
                    if (!double.TryParse(model.ValidDays, out ValidDays))
                    {
                        return new { status = 1, msg = "请重新选择有效日期！" };
                    }
                    if (ValidDays <= 0)
                    {
                        return new { status = 1, msg = "请重新选择有效日期！" };
                    }
                }
            }

            //验证被选中发卡卡号的IC卡类型
            foreach (string vipid in model.VipIdList)
            { 
                var vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(vipid);
                if (vip != null)
                {
                    if (vip.CardFlag == "2")
                    {
                        return new { status = 1, msg = "此发卡中有IC卡类型的卡号，不能发卡成功，请重新选择卡号。" };
                    }
                }
                
            }

            // Builds an IN list such as ('A1','O''B') from ["A1","O'B"]. A null id becomes ''.
            string sVipId = "(" + string.Join(",", model.VipIdList.Select(i => "'" + (i ?? "").Replace("'", "''") + "'")) + ")";
            EntityBiz<VipMBiz, VipM>.Proxy.DispenseVip(sVipId, Sess.User.OrganNo, Sess.User.ID,ValidDays);
            Share.LogAction("发卡管理", "批量发卡，卡号: " + string.Join(",",model.VipIdList), "", "");
            return new { status = 0 };
        }
        #endregion

        #region IC卡写卡
        /// <summary>
        /// An empty ValidDateDay means 0 days; otherwise the value is converted with VarToFloat.
        /// DispenseVipByIC runs before UpdateICCard. If either throws, the exception message is
        /// returned with Status 0.
        /// </summary>
        public ObjResult UpdateICCard(dynamic param)
        {

            var result = new ObjResult() {Status=0};
            string cardId = param.CardId;
            string sValidDateDay = param.ValidDateDay;
            double ValidDays = string.IsNullOrEmpty(sValidDateDay) ? 0d : BaseUtil.VarToFloat(sValidDateDay);
             
            //写卡
            try
            {
                EntityBiz<VipMBiz, VipM>.Proxy.DispenseVipByIC(cardId, Sess.User.OrganNo, Sess.User.ID, ValidDays);
                EntityBiz<VipMBiz, VipM>.Proxy.UpdateICCard(cardId);
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }
            result.Status = 1;
            return result;
        }
        #endregion

        #region 删除未发卡的会员卡
        public object DoDelete(DoDeleteModel model)
        {
            // A null or empty selection is rejected before any lookup.
            if (model.VipIdList == null || model.VipIdList.Count == 0)
            {
                return new { status = 1, msg = "请选择需删除的行。" };
            }
            // All ids are joined with ";" into one string. That string goes to both GetVipInfo and
            // deleteVipbyId and appears in the in-use message.
            string vipId = string.Join(";",model.VipIdList);
            try
            {
               var viptmp= EntityBiz<VipMBiz, VipM>.Proxy.GetVipInfo(vipId, false);
               // Status "5" blocks deletion. Any other status proceeds to delete.
               if (viptmp.Status !="5")
               {
                   var isSuccess = EntityBiz<VipMBiz, VipM>.Proxy.deleteVipbyId(vipId);
                   if (isSuccess) { return new { status = 0 }; }
                   else
                   {
                       return new { status = 1, msg = "删除失败" };
                   }
               
               }else
               {
                   return new { status = 1, msg = "会员卡["+vipId+"]已在业务中被使用，不能删除。" }; 
               }
               
                
            }
            catch (Exception ex)
            {
                // Any exception from lookup or delete is returned as status 1 with its message.
                return new { status = 1, msg = ex.Message };
            }
        }
        #endregion

        #region
        /// <summary>
        /// 查看 ic卡参数设置
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object ICCardSettings()
        {
            // Returns three settings for the current organ, each as an empty string when missing.
            var ICCard_InitPassword = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_ICCard_InitPassword", Sess.User.OrganNo);
            var ICCard_Discharge = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_DischargeCard_Area", Sess.User.OrganNo);
            var ICCard_WriteCardType = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_WriteCard_Type", Sess.User.OrganNo);
            return new { PassWord = ICCard_InitPassword == null ? "" : ICCard_InitPassword.Value, DischargeArea = ICCard_Discharge == null ? "" : ICCard_Discharge.Value,WriteCardType=ICCard_WriteCardType==null?"":ICCard_WriteCardType.Value };

        }
        #endregion
    }


    public class DoDeleteModel
    {
        public List<string> VipIdList { get; set; }
    }
    /// <summary>
    /// ValidDays is a string so DoSendCard can tell an empty value apart from an unparseable one.
    /// </summary>
    public class DoSendCardModel
    {
        public List<string> VipIdList { get; set; }

        public string ValidDays { get; set; }
    }
}
