/*
 * Reads and saves an organization's settlement and payment-channel settings, each stored as one
 * keyed SysSetting text value. GetViewAccountSetting loads every key for the session user's
 * OrganNo into one ViewAccountSetting and turns yes/no flags into 1 or 0. DoSaveEntity first runs
 * OnValidate, then reloads the stored view as the old state. For each field it writes the setting
 * and an audit row through InsertLog, but only when the new text differs from the old. Each save
 * happens right away, so a failure partway through keeps the earlier writes and skips the later
 * ones.
 */
using System;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Model.Account;
using ZalvoRa.Core;
using PelmeRa.Web.ViewModel;
using System.Web.Http;


namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// Controller for the settlement settings page; every read and write goes through the
    /// SysSettingBiz proxy rather than touching storage directly.
    /// </summary>
    public class AccountSettingController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// The same code, "0901", is written into the FuncId of the first setting object saved in
        /// DoSaveEntity.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0901";
        }

        /// <summary>
        /// GET entry point for the page; it returns the same view that DoSaveEntity uses as its
        /// old-value baseline.
        /// </summary>
        [HttpGet]
        public Object GetLoadData()
        {
            return GetViewAccountSetting();
        }

        /// <summary>
        /// 获取VIEW模型
        /// </summary>
        /// <returns></returns>
        public ViewAccountSetting GetViewAccountSetting()
        {
            // Every field starts at the view's defaults, and a key with no stored row keeps that
            // default instead of failing.
            ViewAccountSetting view = new ViewAccountSetting();

            //Account_Dzwc_Value 对账误差值
            SysSetting ssAccount_Dzwc_Value = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Dzwc_Value", Sess.User.OrganNo);
            // LoadByKey returning null means this organization has no row for the key yet, so the
            // view field is left unset.
            if (ssAccount_Dzwc_Value != null)
            {
                view.Account_Dzwc_Value = ssAccount_Dzwc_Value.Value;
            }

            //Account_Dzwc_Settlement 对账完成才能结算
            SysSetting ssAccount_Dzwc_Settlement = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Dzwc_Settlement", Sess.User.OrganNo);
            if (ssAccount_Dzwc_Settlement != null)
            {
                // Flag mapping: stored "1" becomes 1, and any other text, such as "0", "true" or
                // an empty string, becomes 0.
                view.Account_Dzwc_Settlement = ssAccount_Dzwc_Settlement.Value == "1" ? 1 : 0;
            }

            //Account_League_Settlement允许加盟商下面的加盟店进行独立结算
            SysSetting ssAccount_League_Settlement = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_League_Settlement", Sess.User.OrganNo);
            if (ssAccount_League_Settlement != null)
            {
                view.Account_League_Settlement = ssAccount_League_Settlement.Value == "1" ? 1 : 0; ;
            }

            //AccountSheetAmtEqualPayAmt实付金额等于未付金额
            SysSetting sSetting_EqualPayAmt = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("AccountSheetAmtEqualPayAmt", Sess.User.OrganNo);
            if (sSetting_EqualPayAmt != null)
            {
                view.AccountSheetAmtEqualPayAmt = sSetting_EqualPayAmt.Value == "1" ? 1 : 0; ;
            }

            //AccountSupplierSettlementByBranchAndDate 供应商结算可以按机构及混合时间段统计
            SysSetting sSetting_AccountSupplierSettlementByBranchAndDate = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("AccountSupplierSettlementByBranchAndDate", Sess.User.OrganNo);
            if (sSetting_AccountSupplierSettlementByBranchAndDate != null)
            {
                view.AccountSupplierSettlementByBranchAndDate = sSetting_AccountSupplierSettlementByBranchAndDate.Value == "1" ? 1 : 0; ;
            }

            //客户结算可以按机构结算
            SysSetting sSetting_CustomerSettlementByBranch = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("CustomerSettlementByBranch", Sess.User.OrganNo);
            if (sSetting_CustomerSettlementByBranch != null)
            {
                view.CustomerSettlementByBranch = sSetting_CustomerSettlementByBranch.Value == "1" ? 1 : 0; ;
            }
            //联营商品结算方式
            SysSetting sSetting_AlliedSupplierAccountPattern = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("AlliedSupplierAccountPattern", Sess.User.OrganNo);
            if (sSetting_AlliedSupplierAccountPattern != null)
            {
                // Free-text settings like this one are copied as stored, with no conversion or
                // trimming.
                view.AlliedSupplierAccountPattern = sSetting_AlliedSupplierAccountPattern.Value;
            }

            //全渠道支付设置
            //商户ID
            SysSetting sSetting_Account_Evtatix_ShopId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_ShopId", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_ShopId != null)
            {
                view.Account_Evtatix_ShopId = sSetting_Account_Evtatix_ShopId.Value;
            }

            //品牌ID
            SysSetting sSetting_Account_Evtatix_CustId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_CustId", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_CustId != null)
            {
                view.Account_Evtatix_CustId = sSetting_Account_Evtatix_CustId.Value;
            }

            //分店ID
            SysSetting sSetting_Account_Evtatix_CustBranchId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_CustBranchId", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_CustBranchId != null)
            {
                view.Account_Evtatix_CustBranchId = sSetting_Account_Evtatix_CustBranchId.Value;
            }

            //总部ID
            SysSetting sSetting_Account_Evtatix_BranchId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_BranchId", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_BranchId != null)
            {
                view.Account_Evtatix_BranchId = sSetting_Account_Evtatix_BranchId.Value;
            }

            //IP代理
            SysSetting sSetting_Account_Evtatix_ProxyIP = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_ProxyIP", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_ProxyIP != null)
            {
                view.Account_Evtatix_ProxyIP = sSetting_Account_Evtatix_ProxyIP.Value;
            }

            //代理端口
            SysSetting sSetting_Account_Evtatix_ProxyPort = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_ProxyPort", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_ProxyPort != null)
            {
                view.Account_Evtatix_ProxyPort = sSetting_Account_Evtatix_ProxyPort.Value;
            }

            //密钥
            SysSetting sSetting_Account_Evtatix_CustKey = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_CustKey", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_CustKey != null)
            {
                view.Account_Evtatix_CustKey = sSetting_Account_Evtatix_CustKey.Value;
            }
            //默认的支付类型
            SysSetting sSetting_Account_Evtatix_DefaultType = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Account_Evtatix_DefaultType", Sess.User.OrganNo);
            if (sSetting_Account_Evtatix_DefaultType != null)
            {
                view.Account_Evtatix_DefaultType = sSetting_Account_Evtatix_DefaultType.Value;
            }
            // The options for the default payment type are loaded on every call, whether or not
            // any setting rows exist.
            view.listEVTATIXDefaultType = DataBiz<DictBiz>.Proxy.ListEVTATIXDefaultType();
            return view;
        }
        /// <summary>
        /// 保存实体
        /// </summary>
        /// <param name="entity"></param>
        [System.Web.Http.AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewAccountSetting entity)
        { 
            // A failed check returns the validation result (Status 0 plus a message) before
            // anything is read or written. On success the same object, with Status 1, becomes the
            // response.
            ObjResult ret = OnValidate(entity);
            if (ret.Status != 1)
            {
                return ret;
            }

            // Reloads the stored values so each field is saved and logged only when it really
            // changed; the old text also goes into the log description.
            ViewAccountSetting viewOld = GetViewAccountSetting();

            // Every SaveSet and log insert runs right away inside this block, with no rollback. If
            // the third save throws, the first two stay saved and the rest are skipped.
            try
            {
                // This one object is reused for the next six keys by overwriting Id, Name and
                // Value. The FuncId set below therefore carries over to all of them.
                SysSetting ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.FuncId = "0901";
                ssAccount_Dzwc_Settlement.Id = "Account_Dzwc_Settlement";
                ssAccount_Dzwc_Settlement.Name = "对账完成才能结算";
                // A flag of 1 becomes "1", and anything else, including 0 or 2, becomes "0", which
                // matches how GetViewAccountSetting reads the flag back.
                ssAccount_Dzwc_Settlement.Value = entity.Account_Dzwc_Settlement == 1 ? "1" : "0";
                // Both sides are normalized to "1"/"0" before comparing. Example: stored "1" loads
                // as 1 and becomes "1"; a posted 0 becomes "0"; they differ, so the setting is
                // saved and "1" is logged as the old value.
                if ((viewOld.Account_Dzwc_Settlement == 1 ? "1" : "0" )!= ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);//结算对账
                    // The log is written after the save, so an insert failure here is reported
                    // even though the setting has already changed.
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Dzwc_Settlement == 1 ? "1" : "0");//保存日志
                    
                }

                ssAccount_Dzwc_Settlement.Id = "Account_Dzwc_Value";
                ssAccount_Dzwc_Settlement.Name = "允许对账误差值";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Dzwc_Value;
                // This is plain string equality on the raw text, so "0.5" against a stored "0.50"
                // counts as a change and is saved, even though both pass OnValidate.
                if (viewOld.Account_Dzwc_Value != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);//对账误差
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Dzwc_Value);//保存日志
                }

                ssAccount_Dzwc_Settlement.Id = "Account_League_Settlement";
                ssAccount_Dzwc_Settlement.Name = "允许加盟商下面的加盟店进行独立结算";
                ssAccount_Dzwc_Settlement.Value = entity.Account_League_Settlement == 1 ? "1" : "0";
                if ((viewOld.Account_League_Settlement == 1 ? "1" : "0") != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_League_Settlement == 1 ? "1" : "0");//保存日志
                }

                ssAccount_Dzwc_Settlement.Id = "AccountSheetAmtEqualPayAmt";
                ssAccount_Dzwc_Settlement.Name = "实付金额等于未付金额";
                ssAccount_Dzwc_Settlement.Value = entity.AccountSheetAmtEqualPayAmt == 1 ? "1" : "0";
                if ((viewOld.AccountSheetAmtEqualPayAmt == 1 ? "1" : "0") != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.AccountSheetAmtEqualPayAmt == 1 ? "1" : "0");//保存日志
                }

                ssAccount_Dzwc_Settlement.Id = "AccountSupplierSettlementByBranchAndDate";
                // This Name text becomes the log label through InsertLog's FuncName.
                ssAccount_Dzwc_Settlement.Name = "供应商结算可以按机构";
                ssAccount_Dzwc_Settlement.Value = entity.AccountSupplierSettlementByBranchAndDate == 1 ? "1" : "0";
                if ((viewOld.AccountSupplierSettlementByBranchAndDate == 1 ? "1" : "0") != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.AccountSupplierSettlementByBranchAndDate == 1 ? "1" : "0");//保存日志
                }

                ssAccount_Dzwc_Settlement.Id = "AlliedSupplierAccountPattern";
                ssAccount_Dzwc_Settlement.Name = "联营商品结算方式";
                ssAccount_Dzwc_Settlement.Value = entity.AlliedSupplierAccountPattern;
                // The pattern is compared and stored as free text; no check against allowed values
                // is made here.
                if (viewOld.AlliedSupplierAccountPattern != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);//联营商品结算方式
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.AlliedSupplierAccountPattern);//保存日志
                }

                ssAccount_Dzwc_Settlement.Id = "CustomerSettlementByBranch";
                ssAccount_Dzwc_Settlement.Name = "客户结算可以按机构结算";
                ssAccount_Dzwc_Settlement.Value = entity.CustomerSettlementByBranch == 1 ? "1" : "0";
                if ((viewOld.CustomerSettlementByBranch == 1 ? "1" : "0") != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.CustomerSettlementByBranch == 1 ? "1" : "0");//保存日志
                }

                //全渠道支付设置
                //商户ID
                ssAccount_Dzwc_Settlement = new SysSetting();
                // From here each payment-channel key gets a fresh SysSetting, so FuncId is not set
                // on these objects in this method.
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_ShopId";
                ssAccount_Dzwc_Settlement.Name = "享钱商户ID";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_ShopId;
                // A stored row that is missing leaves the old view value unset. Posting an empty
                // value still counts as a change whenever the two strings are not equal.
                if (viewOld.Account_Evtatix_ShopId != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_ShopId);
                }

                //品牌ID
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_CustId";
                ssAccount_Dzwc_Settlement.Name = "享钱品牌编码";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_CustId;
                if (viewOld.Account_Evtatix_CustId != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_CustId);
                }

                //分店ID
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_CustBranchId";
                ssAccount_Dzwc_Settlement.Name = "享钱分店编码";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_CustBranchId;
                if (viewOld.Account_Evtatix_CustBranchId != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_CustBranchId);
                }

                //总部ID
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_BranchId";
                ssAccount_Dzwc_Settlement.Name = "总部编码";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_BranchId;
                if (viewOld.Account_Evtatix_BranchId != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_BranchId);
                }
                //代理IP
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_ProxyIP";
                ssAccount_Dzwc_Settlement.Name = "代理IP";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_ProxyIP;
                if (viewOld.Account_Evtatix_ProxyIP != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_ProxyIP);
                }
                //代理端口
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_ProxyPort";
                ssAccount_Dzwc_Settlement.Name = "代理端口";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_ProxyPort;
                if (viewOld.Account_Evtatix_ProxyPort != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_ProxyPort);
                }
                //享钱密钥
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_CustKey";
                ssAccount_Dzwc_Settlement.Name = "享钱密钥";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_CustKey;
                // Compared like the other text fields; only the log entry treats this key
                // differently.
                if (viewOld.Account_Evtatix_CustKey != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    // InsertLog writes asterisks for both the old and new value of this key
                    // instead of the real text.
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_CustKey);
                }
                //默认的支付类型
                ssAccount_Dzwc_Settlement = new SysSetting();
                ssAccount_Dzwc_Settlement.Id = "Account_Evtatix_DefaultType";
                ssAccount_Dzwc_Settlement.Name = "默认支付类型";
                ssAccount_Dzwc_Settlement.Value = entity.Account_Evtatix_DefaultType;
                if (viewOld.Account_Evtatix_DefaultType != ssAccount_Dzwc_Settlement.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(ssAccount_Dzwc_Settlement);
                    InsertLog(ssAccount_Dzwc_Settlement, viewOld.Account_Evtatix_DefaultType);
                }
            }
            catch (Exception ex)
            {
                // Any exception from a save or log insert ends up here. The caller gets Status 0
                // with the exception message, and the writes already made stay in place.
                ret.Msg = ex.Message;
                ret.Status = 0;
            }

            // Without an exception this is the validation result, still carrying Status 1.
            return ret;
        }
        /// <summary>
        /// 插入日志
        /// </summary>
        /// <param name="ss"></param>
        /// <param name="StrOldValue"></param>
        private void InsertLog(SysSetting ss, string StrOldValue)
        {
            // Builds one audit row from the session user. A null ID, name, IP or organization is
            // stored as the literal text "null" instead of an empty value.
            var s = new PelmeRa.Model.SysManagement.SysLog();
            s.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            s.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            s.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            s.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            s.LogType = "0";
            // The label is a fixed prefix plus the setting's Name, so the log wording follows the
            // Name strings set in DoSaveEntity.
            s.FuncName ="结算设置-"+ ss.Name;
            // Local server time formatted as text, down to milliseconds.
            s.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"); ;
            // The check is on Id only; every other key logs its old and new values in readable
            // form.
            if (ss.Id == "Account_Evtatix_CustKey")
            {
                s.Description = "原值:******;新值:******";
            }
            else
            {
                s.Description = "原值:" + StrOldValue + ";新值:" + ss.Value;
            }
            // Nothing is caught here, so an insert failure goes back to DoSaveEntity's catch block
            // and stops the remaining saves.
            PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SysManagement.SysLogBiz, PelmeRa.Model.SysManagement.SysLog>.Proxy.Insert(s);//insert sys_log
        }
        /// <summary>
        ///  保存前的验证
        /// </summary>
        protected ObjResult OnValidate(ViewAccountSetting entity)
        {
            // Status starts at 0 so every early return signals failure without setting it again.
            ObjResult ret = new ObjResult();
            ret.Status = 0;

            // An empty, missing or non-numeric value is rejected with a message.
            float f;
            if (!float.TryParse(entity.Account_Dzwc_Value, out f))
            {
                ret.Msg = "保存失败，对账误差值必须是数字。";
                return ret;
            }
            // Limits the value to one decimal by splitting the parsed float's string form at '.'.
            // Example: "12.5" gives ["12","5"] and passes; "1.25" gives ["1","25"] and is
            // rejected; "1.50" parses to 1.5 and passes; "3" has no dot and passes.
            string[] ary = f.ToString().Split('.');
            if (ary.Length > 1)
            {
                if (ary[1].Length > 1)
                {
                    ret.Msg = "保存失败，对账误差值只能有一位小数。";
                    return ret;
                }
            }

            // Only the error value is checked; every other field in the entity goes through
            // unchecked.
            ret.Status = 1;
            return ret;
        }
    }
}
