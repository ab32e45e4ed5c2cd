/*
 * Serves the customer records page on top of the generic ListPageController base. The base class
 * drives the hooks here: they build the list's SQL filter, fill defaults for a new customer, and
 * load a customer's extension property values. They also validate and save a record, check
 * deletes, and provide page dictionaries. Many branches depend on per-organisation SysSetting
 * values read with the user's OrganNo, compared as the strings "0" or "1". Extension values travel
 * in entity.CustomerProData, filled by GetCustomerProInfo on new or load and written back in
 * OnSaveEntity.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 客户档案
    /// </summary>
    public class CustomerController : ListPageController<Customer>
    {
        #region 功能编号
        /// <summary>
        /// 获取功能编号
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0502";
        }
        #endregion

        #region 过滤条件
        /// <summary>
        /// 过滤SQL
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // Starting with an always-true condition lets every helper below append its own AND
            // clause, whether or not any criteria are present.
            var sqlFilter = " 1 = 1  ";

            // With no criteria object, only the branch and salesman restrictions below apply.
            if (obj != null)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(((dynamic)obj).Id));
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Name", BaseUtil.VarToStr(((dynamic)obj).Name));
                SqlUtil.AndQSame(ref sqlFilter, "a.Status", BaseUtil.VarToStr(((dynamic)obj).Status));
                // Region and trade ids pass through BaseUtil.DecodeKeyAsStr before filtering,
                // unlike the other fields, which are used as given.
                SqlUtil.AndQSame(ref sqlFilter, "a.CustomerRegionId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(((dynamic)obj).CustomerRegionId)));
                SqlUtil.AndQSame(ref sqlFilter, "a.CustomerTradeId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(((dynamic)obj).CustomerTradeId)));
                SqlUtil.AndQSame(ref sqlFilter, "a.Status", BaseUtil.VarToStr(((dynamic)obj).Status));
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Mobile", BaseUtil.VarToStr(((dynamic)obj).Mobile));
            }

            // When this setting is "1", the list is restricted to the operator's branch tree; any
            // other value leaves branches unrestricted.
            SysSetting row = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Customer_BrowseCustomer_CurrentBranch", Sess.User.OrganNo);
            if (row.Value == "1")
            {
                // Customers with no branch stay visible. Otherwise the branch must be in the set
                // dbo.Bi_Fn_Get_Branch returns for 'AllChildOrgan' and the operator's branch.
                // Single quotes are doubled so the id stays inside its SQL string literal.
                sqlFilter = $"{sqlFilter} and (a.BranchId  is null or  a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','{BaseUtil.VarToStr(Sess.User.OperBranchId).Replace("'", "''")}')))";

            }


            // Appended on every call, so every listing is limited to the salesmen returned for the
            // current user's ID.
            sqlFilter += $" AND A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''")}')) "; //业务员控制


            return sqlFilter;

        }
        #endregion

        /// <summary>
        /// 创建实体
        /// </summary>
        /// <param name="entity"></param>
        #region protected override void OnNewEntity(Customer entity)
        protected override void OnNewEntity(Customer entity)
        {
            // Stamps the new record with the current operator's branch and identity; the next
            // lines set status, message and settle-flag defaults.
            entity.BranchId = user.OperBranchId;
            entity.BranchName = user.OperBranchName;
            entity.OperId = user.ID;
            entity.OperName = user.Name;
            // The current time is round-tripped through DateUtil.FormatDate and converted back to
            // a DateTime.
            entity.OperDate = Convert.ToDateTime(DateUtil.FormatDate(DateTime.Now));
            entity.SettleFlag = "0";
            entity.AcceptMessageFlag = true;
            entity.Status = true;
            entity.Addr = "";
            // For a new entity GetCustomerProInfo skips the database reads and returns the
            // property definitions as they are loaded.
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);
        }
        #endregion

        #region protected override void OnLoadEntity(Customer entity)
        /// <summary>
        /// 加载实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(Customer entity)
        {
            // Fills the extension property values before the base load logic runs.
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);

            base.OnLoadEntity(entity);
        }
        #endregion

        #region protected override ObjResult OnValidate(Customer entity)
        /// <summary>
        /// 保存之前验证实体
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns>错误信息</returns>
        protected override ObjResult OnValidate(Customer entity)
        {
            //新加判断ID是否存在
            if (entity.IsNewEntity)
            {
                // The id uniqueness check runs only on create; on edit the id is the record's own.
                if (CustomerBiz.Proxy.IsExistId(entity.Id))
                {
                    return new ObjResult() { Msg = "客户编码已经存在！", Status = 0 };
                }
            }


                // When the setting is "0", a non-empty name already used by another customer is
                // rejected. Any other value allows duplicate names.
                if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_NameDuplicated", Sess.User.OrganNo).Value == "0"
                    && CustomerBiz.Proxy.IsExistName(entity.Id, entity.Name)
                    && !string.IsNullOrEmpty(entity.Name))
                {
                    return new ObjResult() { Msg = "客户名称已经存在！", Status = 0 };
                }


                // With the setting at "0", a duplicate mobile is reported first. The telephone is
                // checked only if the mobile check passed.
                if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sale_Customer_Phone", Sess.User.OrganNo).Value == "0")
                {
                    if (CustomerBiz.Proxy.IsExistMobile(entity.Id, entity.Mobile)
                        && !string.IsNullOrEmpty(entity.Mobile))
                    {
                        return new ObjResult() { Msg = "手机号码已经存在！", Status = 0 };
                    }
                    else if (!string.IsNullOrEmpty(entity.Tel)
                        && CustomerBiz.Proxy.IsExistTel(entity.Id, entity.Tel))
                    {
                        return new ObjResult() { Msg = "电话已经存在！", Status = 0 };
                    }


                }
          
            

            // SettleFlag "1" needs a settle-days value and "2" needs a period day; a value whose
            // text is empty or "0" fails. Other flags need neither.
            if (entity.SettleFlag == "1")
            {
                if (string.IsNullOrEmpty(entity.SettleDays.ToString()) || entity.SettleDays.ToString() == "0")
                {
                    return new ObjResult() { Msg = "必须指定结算天数！", Status = 0 };
                }
            }

            if (entity.SettleFlag == "2")
            {
                if (string.IsNullOrEmpty(entity.SettlePeriod.ToString()) || entity.SettlePeriod.ToString() == "0")
                {
                    return new ObjResult() { Msg = "必须指定结账日！", Status = 0 };
                }
            }

            // Checks run in order and the first failure returns Status 0 with its message;
            // reaching the end returns Status 1.
            if (entity.CreditLine < 0)
            {
                return new ObjResult() { Msg = "信用额度必须大于等于0", Status = 0 };
            }

            return new ObjResult() { Msg = "", Status = 1 };
        }
        #endregion

        #region  protected override void OnSaveEntity(Customer entity)
        /// <summary>
        /// 保存实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(Customer entity)
        {


            // New records get a generated mnemonic code and an extension row. Edits only get
            // modifier stamps.
            if (entity.IsNewEntity)
            {
                #region 保存实体特有信息

                // The mnemonic is built from the name's spelling only when left empty, and cut to
                // at most 10 characters.
                if (BaseUtil.IsEmpty(entity.MnemonicCode))
                {
                    var mnemonicCode = ChineseConvertor.GetChineseSpell(BaseUtil.VarToStr(entity.Name));
                    if (mnemonicCode.Length > 10)
                    {
                        mnemonicCode = mnemonicCode.Substring(0, 10);
                    }
                    entity.MnemonicCode = mnemonicCode;
                }
                //添加扩展表记录
                if (CustomPropertyBiz.Proxy.GetSalesProInfo(entity.Id).Rows.Count == 0)
                {
                    // The extension row is created before the update below writes the property
                    // values to it.
                    CustomPropertyBiz.Proxy.InsertSalesProInfo(entity.Id);
                }

                #endregion
            }
            else
            {
                entity.ModifyOper = user.ID;
                entity.ModifyDate = Convert.ToDateTime(DateUtil.FormatDate(DateTime.Now));
            }
            //保存信息
            CustomPropertyBiz.Proxy.UpdateSalesProInfo2(entity.Id, entity.CustomerProData);
        }
        #endregion

        /// <summary>
        /// 获取客户档案编码
        /// </summary>
        /// <param name="customerRegionId">客户区域Id</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        #region public ObjResult customerRegionNext(string customerRegionId)
        public ObjResult customerRegionNext(string customerRegionId)
        {

            // Generates the next id only when AutoId is "1" and AutoId_Type is "0"; otherwise it
            // returns Status 1 with an empty Msg.
            SysSetting autoIdSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_AutoId", Sess.User.OrganNo);
            SysSetting autoIdTypeSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_AutoId_Type", Sess.User.OrganNo);
            SysSetting autoIdLengthSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_AutoId_Length", Sess.User.OrganNo);

            if (autoIdSetting.Value == "1" && autoIdTypeSetting.Value == "0")
            {
                string maxCustomerNo = "";
                int result = 0;


                // The numeric tail is the last Length characters of the current maximum. Example
                // with region "R01" and length 4: max "R010007" gives "0007", then 7, then "R01" +
                // "0008" = "R010008".
                maxCustomerNo = CustomerBiz.Proxy.GetMaxCustomerNo(customerRegionId, BaseUtil.VarToInt(autoIdLengthSetting.Value));
                if (maxCustomerNo.Length >= BaseUtil.VarToInt(autoIdLengthSetting.Value))
                {
                    maxCustomerNo = maxCustomerNo.Substring(maxCustomerNo.Length - BaseUtil.VarToInt(autoIdLengthSetting.Value), BaseUtil.VarToInt(autoIdLengthSetting.Value));
                }

                // An empty maximum leaves result at 0, so the first id ends in "0001" for length
                // 4. A tail that is not an integer throws.
                if (!string.IsNullOrEmpty(maxCustomerNo))
                {
                    if (!int.TryParse(maxCustomerNo, out result))
                    {
                        throw new Exception("已存在的数据不符合自动生成编码的规则。");
                    }
                }
                string id = customerRegionId + (result + 1).ToString().PadLeft(BaseUtil.VarToInt(autoIdLengthSetting.Value), '0');

                return new ObjResult() { Msg = id, Status = 1 };
            }

            return new ObjResult() { Msg = "", Status = 1 };
        }
        #endregion

        #region protected override object OnLoadPage(Customer entity)
        /// <summary>
        /// 返回页面数据
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadPage(Customer entity)
        {
            var dt1 = DictTableBiz.Proxy.GetDict("SettleFlag", "1=1");
            SysSetting customerIdRule = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_AutoId", user.OrganNo);
            // Any value other than "0" turns automatic ids on for the page.
            int isAutoId = customerIdRule.Value == "0" ? 0 : 1;
            return new { dtSettleFlag = dt1, isAutoId = isAutoId != 0 };
        }
        #endregion

        /// <summary>
        /// 删除校验
        /// </summary>
        /// <param name="id">记录ID</param>
        /// <returns></returns>
        #region protected override ObjResult OnDeleteValidate(string id)
        protected override ObjResult OnDeleteValidate(string id)
        {
            // Status stays 0 unless CustomerBiz.Proxy.CheckDelete passes; on failure its message
            // is returned to the caller.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            string strMsg;
            if (!CustomerBiz.Proxy.CheckDelete(id, out strMsg))
            {
                result.Msg = strMsg;
                return result;
            }
            result.Status = 1;
            return result;
        }
        #endregion

        #region 获取客户档案扩展数据(GetCustomerProInfo)
        /// <summary>
        /// 获取客户档案扩展数据
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="isNew">是否是新创建对象</param>
        /// <returns></returns>
        public List<CustomProperty> GetCustomerProInfo(string id, bool isNew)
        {

            // Returns the "SalesProInfo" property definitions, with each Value filled from the
            // customer's extension row when one exists.
            var lstInfo = CustomPropertyBiz.Proxy.GetTableInfo2("SalesProInfo");
            if (!isNew)
            {
                // The row count is taken before any insert, so a customer without a row gets a new
                // one but sees empty values in this call.
                DataTable dtPara = CustomPropertyBiz.Proxy.GetSalesProInfo(id);
                int rows = dtPara.Rows.Count;
                if (rows == 0)
                {
                    CustomPropertyBiz.Proxy.InsertSalesProInfo(id);
                }
                foreach (CustomProperty property in lstInfo)
                {
                    if (rows > 0)
                    {
                        string field = property.Id;
                        // Each property's Id is used as the column name, and the value is read
                        // from the first row only.
                        string value = dtPara.Rows[0][field].ToString();
                        property.Value = value;
                    }
                    else
                    {
                        property.Value = "";
                    }
                }
            }
            return lstInfo;
        }
        #endregion
    }
}
