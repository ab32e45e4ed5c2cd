/*
 * Loads and saves the points cash-conversion settings and the gradient conversion rows. Settings
 * are read for the user's organ from SysSetting keys into a ViewIntegralSetting view model, and
 * the list of VipGradientIntegral rows is returned with them. Saving first validates the input. It
 * then writes only the three cash-conversion settings that differ from the stored values, logging
 * each with its old value, and finally replaces the whole gradient table inside a
 * TransactionScope.
 */
using LanteTec.Model;
using VellaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Vip;
using System;
using System.Collections.Generic;
using System.Transactions;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    public class IntegralSettingExchangeController : BasePageController
    {
        #region implement abstract members of PageController
        protected override string GetFuncId()
        {
            return "0662";
        }
        #endregion

        [HttpGet]
        public Object GetLoadData()
        {
            return new
            {
                setting = GetBaseSysSetting(),
                vipGradientIntegralList = EntityBiz<VipGradientIntegralBiz, VipGradientIntegral>.Proxy.ListAll()
            };
        }

        /// <summary>
        /// Each key is loaded for the user's organ, and a missing row leaves the view model's
        /// default in place. Flags become true only for the value "1", numbers are read with
        /// VarToFloat, and Retail_IntegralChangeCash_Flag stays a string.
        /// </summary>
        public ViewIntegralSetting GetBaseSysSetting()
        {
            ViewIntegralSetting entity = new ViewIntegralSetting();
            SysSetting sysSetting = null;

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_GiftCertificate", user.OrganNo);
            if (sysSetting != null) entity.Vip_Integral_GiftCertificate = (sysSetting.Value == "1");

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_PromotionItem", user.OrganNo);
            if (sysSetting != null) entity.Vip_Integral_PromotionItem = (sysSetting.Value == "1");

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_Integer", user.OrganNo);
            if (sysSetting != null) entity.Vip_Integral_Integer = (sysSetting.Value == "1");

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_ChangePrice", user.OrganNo);
            if (sysSetting != null) entity.Vip_Integral_ChangePrice = (sysSetting.Value == "1");

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Flag", user.OrganNo);
            if (sysSetting != null) entity.Retail_IntegralChangeCash_Flag = sysSetting.Value;

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Limit", user.OrganNo);
            if (sysSetting != null) entity.Retail_IntegralChangeCash_Limit = BaseUtil.VarToFloat(sysSetting.Value);

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Modulus", user.OrganNo);
            if (sysSetting != null) entity.Retail_IntegralChangeCash_Modulus = BaseUtil.VarToFloat(sysSetting.Value);

            sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Intergral_ToBalance", user.OrganNo);
            if (sysSetting != null) entity.Vip_Intergral_ToBalance = BaseUtil.VarToFloat(sysSetting.Value);

            return entity;
        }

        //保存积分折现设置
        [HttpPost]
        public ObjResult DoSaveEntity(ViewIntegralSetting entity)
        {
            // A failed validation result is returned as it is, before any setting or row is
            // written.
            ObjResult obj = OnValidate(entity);
            if (obj.Status != 1)
            {
                return obj;
            }
            obj.Status = 0;
            string LogStr = "积分规则";

            //保存参数            
            ViewIntegralSetting un = GetBaseSysSetting();
            // This one SysSetting object is reused for the three keys below: Id, Name and Value
            // are overwritten before each SaveSet.
            SysSetting setEntity = new SysSetting();

            //设置默认值
            if (entity.Retail_IntegralChangeCash_Flag == "1")
            {
                // When the flag is "1", limit and modulus are saved as 0, so values left over from
                // before do not stay stored.
                entity.Retail_IntegralChangeCash_Limit = 0;
                entity.Retail_IntegralChangeCash_Modulus = 0;
            }

            //积分折现率积分使用标识
            setEntity.Id = "Retail_IntegralChangeCash_Flag";
            setEntity.Name = "积分折现率积分使用标识";
            setEntity.Value = entity.Retail_IntegralChangeCash_Flag;//转换字符串
            // Old and new values are compared as strings. For example, a stored limit of 100 and a
            // submitted 100 match, so nothing is written or logged. A change is saved and logged
            // with the previous value.
            if (BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Flag) != setEntity.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setEntity);
                Share.InsertLog(setEntity, BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Flag), LogStr);
            }

            //积分折现率积分使用下限
            setEntity.Id = "Retail_IntegralChangeCash_Limit";
            setEntity.Name = "积分折现率积分使用下限";
            setEntity.Value = BaseUtil.VarToStr(entity.Retail_IntegralChangeCash_Limit);//转换字符串
            if (BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Limit) != setEntity.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setEntity);
                Share.InsertLog(setEntity, BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Limit), LogStr);
            }

            //积分折现率换算值
            setEntity.Id = "Retail_IntegralChangeCash_Modulus";
            setEntity.Name = "积分折现率换算关系";
            setEntity.Value = BaseUtil.VarToStr(entity.Retail_IntegralChangeCash_Modulus);//转换字符串
            if (BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Modulus) != setEntity.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setEntity);
                Share.InsertLog(setEntity, BaseUtil.VarToStr(un.Retail_IntegralChangeCash_Modulus), LogStr);
            }

            // The submitted rows are copied into a new list before the table is truncated.
            List<VipGradientIntegral> setList = new List<VipGradientIntegral>();
            setList.AddRange(entity.VipGradientIntegralList);

            //保存梯度折现规则
            try
            {
                // TrunCate and every Insert run in one scope, and Complete is called only after
                // the last insert. An exception before that leaves the scope uncompleted, so its
                // enlisted work is rolled back when the scope is disposed.
                using (var scope = new TransactionScope())
                {
                EntityBiz<VipGradientIntegralBiz, VipGradientIntegral>.Proxy.TrunCate();

                foreach (var t in setList)
                {
                    EntityBiz<VipGradientIntegralBiz, VipGradientIntegral>.Proxy.Insert(t);
                }
                scope.Complete();
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            // This log entry is written only after the gradient rows commit. The setting changes
            // above were saved outside the scope and stay saved even if the row replacement fails.
            Share.Log("积分折现规则", "修改积分折现规则成功");
            obj.Status = 1;
            return obj;
        }

        /// <summary>
        /// When the flag is "1", every gradient row must have a non-negative PointLimit and Point.
        /// Otherwise the limit and the modulus must be non-negative. Zero passes both checks.
        /// </summary>
        protected ObjResult OnValidate(ViewIntegralSetting entity)
        {
            ObjResult objRet = new ObjResult();
            objRet.Status = 0;

            if (entity.Retail_IntegralChangeCash_Flag == "1")
            {
                var g = entity.VipGradientIntegralList.Exists(p => BaseUtil.VarToFloat(p.PointLimit) < 0 || BaseUtil.VarToFloat(p.Point) < 0);
                if (g)
                {
                    objRet.Msg = "积分梯度兑现规则必须大于0";
                    return objRet;
                }
            }
            else
            {
                if (BaseUtil.VarToFloat(entity.Retail_IntegralChangeCash_Limit) < 0)
                {
                    objRet.Msg = "积分折现率积分使用下限必须大于0";
                    return objRet;
                }
                if (BaseUtil.VarToFloat(entity.Retail_IntegralChangeCash_Modulus) < 0)
                {
                    objRet.Msg = "积分折现率换算值必须大于0";
                    return objRet;
                }
            }

            objRet.Status = 1;
            return objRet;
        }

        /// <summary>
        /// All four time-of-day strings are placed on today's date. The method returns false when
        /// the ranges overlap, meaning the first range contains the second's start or the first's
        /// start falls inside the second. Touching ends count as overlap: 08:00-09:00 against
        /// 09:00-10:00 gives false. Unparsable times make Convert.ToDateTime throw.
        /// </summary>
        private bool TimeCompare(string begin1, string end1, string begin2, string end2)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            DateTime time1 = Convert.ToDateTime(today + " " + begin1);
            DateTime time2 = Convert.ToDateTime(today + " " + end1);
            DateTime time3 = Convert.ToDateTime(today + " " + begin2);
            DateTime time4 = Convert.ToDateTime(today + " " + end2);
            if ((time1 <= time3 && time2 >= time3) || (time1 >= time3 && time1 <= time4))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null user fields are written as the text "null", and an empty BranchId or VipClsId is
        /// shown with the all-organs or all-classes label. FuncName uses the brand label for any
        /// type other than "0" and "1", but Description uses brand text only for "2".
        /// </summary>
        private void InsertLog(string IntegralRangeType, string IntegralRangeCode, double ConsAmt, double IntegralScore, string VipClsId, string BranchId)
        {
            SysLog log = new SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            if (IntegralRangeType == "0")
            {
                log.FuncName = "积分规则-基础积分";
            }
            else
            {
                string type = IntegralRangeType == "1" ? "按类别" : "按品牌";
                log.FuncName = "积分规则-基础积分：类型:" + type;
            }
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string strBranch = BranchId == "" ? "所有机构" : BranchId;
            string strvip = VipClsId == "" ? "所有类别" : VipClsId;
            if (IntegralRangeType == "1")
            {
                log.Description = "基础积分：机构：" + strBranch + "，会员类别：" + strvip + "，按商品类别" + IntegralRangeCode + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + DateTime.Now.ToString();
            }
            else if (IntegralRangeType == "2")
            {
                log.Description = "基础积分：机构：" + strBranch + "，会员类别：" + strvip + "，按商品品牌，" + IntegralRangeCode + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + DateTime.Now.ToString();
            }
            else
            {
                log.Description = "基础积分：机构：" + strBranch + "，会员类别：" + strvip + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + DateTime.Now.ToString();
            }
            EntityBiz<SysLogBiz, SysLog>.Proxy.Insert(log);


        }

    }
}
