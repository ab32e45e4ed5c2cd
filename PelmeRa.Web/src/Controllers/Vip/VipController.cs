/*
 * Backs the VIP member maintenance page. It builds the list's SQL filter, including
 * store-visibility rules driven by system settings. It fills the edit form with dictionaries,
 * flags, credit branches, custom properties and labels, then validates and saves the member. It
 * also serves the purchase, recharge and visit flow tabs, photo upload and an external link. The
 * ListPageController<VipM> base calls the On* overrides. Three pieces of state are shared: the
 * Upload folder, written by Upload and read back in OnSaveEntity; the per-VIP custom-property row,
 * created on load or save and updated on save; and the ';'-joined branch list held in
 * GrantBranchId.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using PelmeRa.Model.Vip;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipController : ListPageController<VipM>
    {

        protected override string GetFuncId()
        {
            return "0607";
        }

        /// <summary>
        /// Supplies the card-flag and status dictionaries the list page uses for its filter
        /// drop-downs; "1=1" asks GetDict for every entry.
        /// </summary>
        protected override object OnLoadListPage()
        {
            DataTable dt = VipMBiz.Proxy.GetVipCardFlagDictionary();
            DataTable dtStatus = DictTableBiz.Proxy.GetDict("Status", "1=1");
            
            return new
            {
                cards = dt,
                status = dtStatus,
            };
        }
         
        /// <summary>
        /// Builds the WHERE text for the list query. It starts from a tautology so every later
        /// piece can be appended with "and". It then adds per-field conditions from the JSON filter
        /// object, then branch-visibility restrictions based on settings.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string strWhere = " 1 = 1  ";
            if (obj != null)
            {
                string beginDateFrom = "";
                string beginDateTo = "";
                string endDateFrom = "";
                string endDateTo = "";
                // Named keys get dedicated operators: exact match, one-or-many branch ids, and a
                // like match on the introducer's name. Any other key made only of letters, digits
                // and underscores becomes a like condition on the same-named column of alias a;
                // keys with other characters are dropped.
                foreach (KeyValuePair<string, JToken> kv in (JObject)obj)
                {
                    if (kv.Key == "VipClsId")
                        SqlUtil.AndQSame(ref strWhere, "a.VipClsId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(kv.Value)));
                    else if (kv.Key == "BranchId")
                        SqlUtil.AndOneOrManySql(ref strWhere, "a.BranchId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(kv.Value)));
                    else if (kv.Key == "IntroduceCardName")
                        SqlUtil.AndQDoubleLike(ref strWhere, "Vip.Name", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(kv.Value)));
                    else if (kv.Key == "BeginDateFrom")
                        beginDateFrom = BaseUtil.VarToStr(kv.Value);
                    else if (kv.Key == "BeginDateTo")
                        beginDateTo = BaseUtil.VarToStr(kv.Value);
                    else if (kv.Key == "EndDateFrom")
                        endDateFrom = BaseUtil.VarToStr(kv.Value);
                    else if (kv.Key == "EndDateTo")
                        endDateTo = BaseUtil.VarToStr(kv.Value);
                    else if (Regex.IsMatch(kv.Key, "^[A-Za-z0-9_]+$"))
                        SqlUtil.AndQDoubleLike(ref strWhere, "a." + kv.Key, BaseUtil.VarToStr(kv.Value));
                }

                // A date range is applied only when its "From" value is present. A missing "To"
                // falls back to ten years after today, so a lone From value filters from that day
                // onward.
                if (!string.IsNullOrEmpty(beginDateFrom))
                {
                    DateTime bDate = string.IsNullOrEmpty(beginDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(beginDateFrom);
                    DateTime eDate = string.IsNullOrEmpty(beginDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(beginDateTo);
                    SqlUtil.AndQSmallDate(ref strWhere, "a.BeginDate", bDate.ToString("yyyy-MM-dd"), eDate.ToString("yyyy-MM-dd"));
                }

                if (!string.IsNullOrEmpty(endDateFrom))
                {
                    DateTime bDate = string.IsNullOrEmpty(endDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(endDateFrom);
                    DateTime eDate = string.IsNullOrEmpty(endDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(endDateTo);
                    SqlUtil.AndQSmallDate(ref strWhere, "a.EndDate", bDate.ToString("yyyy-MM-dd"), eDate.ToString("yyyy-MM-dd"));
                }


            }
            //门店查看范围处理

            PelmeRa.Model.SysSetting model = SysSettingBiz.Proxy.LoadByKey("Retail_Vip_BrowseVip_CurrentBranch", user.OrganNo);
            PelmeRa.Model.SysSetting vipAllotType = SysSettingBiz.Proxy.LoadByKey("Vip_VipManageMode_Type", user.OrganNo);
            if (model.Value == "1")
            {
                strWhere = strWhere + " and a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','" + user.OperBranchId + "'))";
            }
            PelmeRa.Model.Branch currentUserBranch = new PelmeRa.Model.Branch();
            currentUserBranch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            // Mode "0", or an operator branch whose Property is "0", skips this block and adds no
            // branch restriction.
            if (vipAllotType.Value != "0" && currentUserBranch.Property != "0")//当权限不是：总部可见所有会员
            {
                // "1=2" seeds the OR chain so each rule can start with "or". VIPs without a
                // BranchId stay visible in every restricted mode.
                string strFilterCond = " 1=2 or ISNULL(a.BranchId,'')='' ";
                if (vipAllotType.Value == "1")//同级门店相互可见，下级不可见
                {
                    strFilterCond = strFilterCond + " or a.BranchId ='" + Sess.User.OperBranchId + "'";
                }
                // Mode "2" adds rows by the operator branch's Property. For "8" whose parent is
                // "6", it adds branches sharing that parent and the parent itself. For "6", it
                // adds the branch's direct children. For anything else, it adds every branch whose
                // Property is neither "6" nor "8". These conditions use alias c, so the list query
                // must join the branch table under that alias.
                if (vipAllotType.Value == "2")//同级门店相互可见，下级可见
                {
                    strFilterCond = strFilterCond + " or a.BranchId ='" + Sess.User.OperBranchId + "'";
                    if (Sess.User.OperBranchProperty == "8")//当节点为"配送中心"时
                    {
                        PelmeRa.Model.Branch parentBranch = new PelmeRa.Model.Branch();
                        parentBranch = BranchBiz.Proxy.Load(Sess.User.OperBranchParentId);
                        if (parentBranch.Property == "6")//当其父节点为"配送中心"
                        {
                            strFilterCond = strFilterCond + " or c.ParentId='" + Sess.User.OperBranchParentId + "' or a.BranchId='" + Sess.User.OperBranchParentId + "'";
                        }
                    }
                    else if (Sess.User.OperBranchProperty == "6")//当节点为"加盟店"时
                    {
                        strFilterCond = strFilterCond + " or c.ParentId = '" + Sess.User.OperBranchId + "'";
                    }
                    else//非加盟店
                    {
                        strFilterCond += " or (c.Property !='6' and c.Property !='8')";
                    }
                }
                strWhere = strWhere + "and (" + strFilterCond + ")";
            }
            return strWhere;
        }

        /// <summary>
        /// Prepares the edit form. It returns the dictionaries and the required-field flags from
        /// settings. It also loads the member's credit branches and use scope, fills
        /// custom-property values, and finds the labels and groups already assigned. The seven
        /// default dates give the flow tabs a last-30-days window.
        /// </summary>
        protected override object OnLoadPage(VipM entity)
        {
            DataTable dt = DictTableBiz.Proxy.GetDict("CardFlag", "1=1");
            DataTable dtsex = DictTableBiz.Proxy.GetDict("SexFlag", "1=1");
            List<Status> listStatus = DictBiz.Proxy.ListStatusByFlag();
            var vipCreateFlag = SysSettingBiz.Proxy
                .LoadByKey("Vip_DispenseVip_Valid_Flag", user.OrganNo).Value;

            var PhoneFileFlag = SysSettingBiz.Proxy
                .LoadByKey("Retail_Vip_Phone_NotNull", user.OrganNo).Value;

            var IdCardFileFlag = SysSettingBiz.Proxy
                .LoadByKey("Retail_Vip_IDCard_NotNull", user.OrganNo).Value;

            // vipNameOnly is true when the Vip_VipClsName_Only setting equals "0".
            bool vipNameOnlyset = "0" == SysSettingBiz.Proxy.LoadByKey("Vip_VipClsName_Only", Sess.User.OrganNo).Value ? true : false;
            if (entity.VipCreditBranchGrantFlag == "0")
            {
                entity.GrantBranchId = string.Empty;
            }


            EntityParams paramAuditConfig = new EntityParams();
            paramAuditConfig.SqlFilter = " 1=1 and VipId =" + SqlUtil.GetSQLValue(entity.Id);
            var arrBranchId = VipCreditBranchGrantBiz.Proxy.ListByParams(paramAuditConfig);//查找信用值适用门店
            string vipIDS = "";
            if (arrBranchId != null)
            {
                // Each branch id is prefixed with ';', so rows B01 and B02 give ";B01;B02". The
                // Trim(';').Split(';') below turns that back into ["B01", "B02"] to look up the
                // names.
                foreach (var model in arrBranchId)
                {
                    vipIDS = vipIDS + ";" + model.BranchId;
                }
                entity.GrantBranchId = vipIDS;
            }
            else
            {
                entity.GrantBranchId = string.Empty;
            }

            if (entity.GrantBranchId != null)
            {
                entity.GrantBranchName = CommonBiz.Proxy.GetPickNamesByIds3("Branch", "Name", entity.GrantBranchId.Trim(';').Split(';'));
            }
            DataTable useScopeList = new DataTable();
            QueryVipParams queryParams = new QueryVipParams();
            // Use scope is looked up by the member's class, so a new member with an empty Id gets
            // an empty table.
            if (entity.Id != "")
            {
                string vipClsId = VipMBiz.Proxy.GetVipClsId(entity.Id);
                useScopeList = VipMBiz.Proxy.InitUseScope(vipClsId);
            }

            List<CustomProperty> proList = new List<CustomProperty>();
            proList = Bll.EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.GetCustomPropertyByTableName("VipProInfo");
            List<string> proidList = new List<string>();
            if (proList != null && proList.Count > 0)//当有自定义属性时
            {
                // When the member has no custom-property row, a blank one is inserted here. Later
                // UpdateVipInfo calls in OnSaveEntity then find an existing row. The values still
                // come out empty on this load because ro was read before the insert.
                DataTable dtInfo = CustomPropertyBiz.Proxy.GetVipInfo(entity.Id);
                int ro = dtInfo.Rows.Count;//如果为0则没有数据
                if (ro == 0)
                {
                    CustomPropertyBiz.Proxy.InsertVipInfo(entity.Id);
                }
                for (int i = 0; i < proList.Count; i++)
                {
                    if (ro > 0)
                    {
                        // Each property's value is read from the first info row, in the column
                        // named by the property's Id. Date-typed values are reformatted to
                        // yyyy-MM-dd.
                        string voucherCode = BaseUtil.VarToStr(dtInfo.Rows[0][proList[i].Id]);
                        if (proList[i].DataType == "日期")//如果是时间
                        {
                            proList[i].Value = BaseUtil.VarToDate(voucherCode).ToString("yyyy-MM-dd");
                        }
                        else if (proList[i].DataType == "文本")//如果是文本
                        {
                            proList[i].Value = BaseUtil.VarToStr(voucherCode);
                        }
                        else
                        {
                            proList[i].Value = voucherCode;
                        }

                    }
                    else
                    {
                        proList[i].Value = "";
                    }


                }
            }


            List<VipLabel> labelList = new List<VipLabel>();
            labelList = Bll.EntityBiz<VipLabelBiz, VipLabel>.Proxy.GetVipLabelList("");

            DataSet dsrelation = VipLabelBiz.Proxy.GetVipLabelAndGroupRelation(entity.Id);
            List<string> labelShowList = new List<string>();
            List<string> groupShowList = new List<string>();
            // The relation DataSet holds labels in table 0 and groups in table 1. A label is shown
            // only when its CheckedState text is exactly "true", while every group row is shown.
            if (dsrelation != null)
            {
                DataTable dtLabel = dsrelation.Tables[0];
                DataTable dtGroup = dsrelation.Tables[1];
                if (dtLabel != null && dtLabel.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtLabel.Rows)
                    {
                        if (BaseUtil.VarToStr(dr["CheckedState"]) == "true")
                        { labelShowList.Add(BaseUtil.VarToStr(dr["VipLabelName"])); }
                    }

                }
                if (dtGroup != null && dtGroup.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtGroup.Rows)
                    {
                        groupShowList.Add(BaseUtil.VarToStr(dr["VipGroupName"]));
                    }
                }
            }


            return new
            {
                cards = dt,
                sex = dtsex,
                status = listStatus,
                isVipCardNotNull = vipCreateFlag,
                isVipPhoneNotNull = PhoneFileFlag,
                isVipIDCardNotNull = IdCardFileFlag,
                vipNameOnly = vipNameOnlyset,
                BeginDate1 = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd"),
                EndDate1 = DateTime.Now.ToString("yyyy-MM-dd"),
                BeginDate2 = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd"),
                EndDate2 = DateTime.Now.ToString("yyyy-MM-dd"),
                BirthDay = DateTime.Now.ToString("yyyy-MM-dd"),
                UseScopeList = useScopeList,
                CustomPropertyList = proList,
                LabelList = labelList,
                LabelShowList = labelShowList,
                GroupShowList = groupShowList,
            };
        }

        /// <summary>
        /// Returns Status 0 with the first failing rule's message, or Status 1 once every check
        /// passes. Checks run in a fixed order, so only one message is reported at a time.
        /// </summary>
        protected override ObjResult OnValidate(VipM entity)
        {
            ObjResult res = new ObjResult();
            res.Status = 0;
            if (entity.IsNewEntity)
            {
                // New members may not use the prefix reserved for automatically generated ids,
                // compared without case. With prefix "W", an Id of "w100" is rejected.
                string strPrefWord = MiscBiz.Proxy.GetSystemValue("Vip_VipAutoId_Char", string.Empty).ToUpper();
                if (!string.IsNullOrEmpty(entity.Id) && entity.Id != "" && !BaseUtil.IsEmpty(strPrefWord) && entity.Id.Trim().ToUpper().StartsWith(strPrefWord))
                {
                    res.Msg = "网上商城会员编码前缀字符已设置为" + strPrefWord + ",不能保存，请重新输入卡号！";
                    return res;
                }
            }
            // End dates on or before 2000-01-01 are treated as unset, so the end-before-begin
            // check is skipped for them.
            if (entity.EndDate > Convert.ToDateTime("2000-01-01"))
            {

                if (entity.EndDate < entity.BeginDate)
                {
                    res.Msg = "结束有效期不能小于开始有效期！";
                    return res;
                }
            }
            if (!string.IsNullOrEmpty(entity.Id))
            {
                bool isExistId = false;
                // Id duplication is checked only for new members; an existing member keeps its own
                // Id.
                if (entity.IsNewEntity)
                {
                    isExistId = VipMBiz.Proxy.IsExistId(entity.Id);
                }

                if (isExistId)
                {
                    res.Msg = "会员编码已存在，请更换。";
                    return res;
                }

            }
            
            // New members are checked with IsExistMobile, and edited ones with IsExistMobile2,
            // which also receives the member's Id. A duplicate blocks saving only when the
            // Retail_Vip_Phone_Repeat setting is "0".
            if (!string.IsNullOrEmpty(entity.Mobile))
            {
                bool isExistMobile = false;
                if (entity.IsNewEntity)
                {
                    isExistMobile = VipMBiz.Proxy.IsExistMobile(entity.Mobile);
                }
                else
                {
                    isExistMobile = VipMBiz.Proxy.IsExistMobile2(entity.Mobile, entity.Id);
                }
                string allowPhoneReatFlag = SysSettingBiz.Proxy.LoadByKey("Retail_Vip_Phone_Repeat", "").Value;

                if (isExistMobile && allowPhoneReatFlag == "0")
                {
                    res.Msg = "手机号码已经存在,不可以重复，请修改!";
                    return res;
                }

            }
            if (!string.IsNullOrEmpty(entity.IdentityCardId))
            {
                if (VipMBiz.Proxy.IsExistIDCard(entity.Id, entity.IdentityCardId))
                {
                    res.Msg = "身份证号码已经存在。";
                    return res;
                }
            }

            // The limits are 4000, 200 and 20; the messages count a Chinese character as two.
            if (!WebUI.LenValidate(entity.Addr, 4000))
            {
                res.Msg = "会员地址长度不能超过4000位字符（2000个汉字）。";
                return res;
            }

            if (!WebUI.LenValidate(entity.Memo, 200))
            {
                res.Msg = "备注长度不能超过200位字符（100个汉字）。";
                return res;
            }


            if (!WebUI.LenValidate(entity.Id, 20))
            {
                res.Msg = "卡号长度不能超过20位字符。";
                return res;
            }

            double tmpNumber = 0;

            // Height and weight are free text but must parse as a double when given; blank values
            // pass.
            if (!string.IsNullOrEmpty(entity.Height) && !double.TryParse(entity.Height, out tmpNumber))
            {
                res.Msg = "身高不能输入非数字。";
                return res;
            }

            if (!string.IsNullOrEmpty(entity.Weight) && !double.TryParse(entity.Weight, out tmpNumber))
            {
                res.Msg = "体重不能输入非数字。";
                return res;
            }

            if (entity.VipCreditBranchGrantFlag == "1" && string.IsNullOrEmpty(entity.GrantBranchId))
            {
                res.Msg = "机构范围选择指定门店时，机构列表不能为空。";
                return res;
            }

            // Besides failing, this clears IntroduceCard on the entity.
            if (entity.Id == entity.IntroduceCard)
            {
                res.Msg = "介绍人卡号不能和会员卡号相同。";
                entity.IntroduceCard = "";
                return res;
            }
             
            res.Status = 1;
            return res;
        }

        /// <summary>
        /// Delete is allowed only when ValiteDelete returns an empty message; any text becomes the
        /// refusal reason with Status 0.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult res = new ObjResult();
            res.Msg = VipMBiz.Proxy.ValiteDelete(id);
            if (!string.IsNullOrEmpty(res.Msg))
            {
                res.Status = 0;
                return res;
            }
            res.Status = 1;
            return res;
        }

        protected override void OnNewEntity(VipM entity)
        {
            entity.MakeDate = DateTime.Now;
            // Formatting to a date-only string and parsing it back sets BeginDate to today at
            // midnight.
            entity.BeginDate = DateTime.Parse(DateTime.Today.ToString("yyyy-MM-dd"));
            entity.AcceptMessageFlag = true;
        }

        /// <summary>
        /// Persists the extras around the member record. It computes valid credit first, then
        /// applies new-member defaults or restores stored fields on edit. After that it stores the
        /// photo, credit branches, custom properties and labels, in that order.
        /// </summary>
        protected override void OnSaveEntity(VipM entity)
        {
            changeCreditAmtValue(entity);

            if (entity.IsNewEntity)
            {
                entity.LoginAccount = entity.Id;
                // The initial login password is the last four characters of the Id, or the whole
                // Id when it has four or fewer. For example, "80012345" gives "2345" before
                // encryption.
                entity.LoginPassword = entity.Id.Length > 4 ? entity.Id.Substring(entity.Id.Length - 4, 4) : entity.Id;
                entity.LoginPassword = StreamUtil.Encrypt(entity.LoginPassword, "12345679");
                entity.VipCreditBranchGrantFlag = string.IsNullOrEmpty(entity.VipCreditBranchGrantFlag) ? "0" : entity.VipCreditBranchGrantFlag;
                var vipCreateFlag = SysSettingBiz.Proxy
                .LoadByKey("Vip_DispenseVip_Valid_Flag", Sess.User.OrganNo);
                // When the dispense setting is "1" and CardFlag is not "2", the new card is
                // assigned to the operator's branch and stamped as issued now. Status "2" below
                // has the same effect on its own.
                if (vipCreateFlag != null && vipCreateFlag.Value == "1" && entity.CardFlag != "2")
                {
                    entity.BranchId = user.OperBranchId;
                    entity.SendDate = DateTime.Now;//有效日期
                }

                if (CustomPropertyBiz.Proxy.GetVipInfo(entity.Id).Rows.Count == 0)
                {
                    CustomPropertyBiz.Proxy.InsertVipInfo(entity.Id);
                }
                if (entity.Status == "2")
                {
                    entity.BranchId = Sess.User.OperBranchId;
                    entity.SendDate = DateTime.Now;//有效日期
                }
                if (!string.IsNullOrEmpty(entity.SalesMan))
                {
                    // A salesman flow row is written with an empty previous salesman, since a new
                    // member has none.
                    VipMBiz.Proxy.insertVipSaleManFlow(entity.Id,
                        "", entity.SalesMan, Sess.User.ID);
                }
            }
            else
            {
                // On edit, balances, points, totals, status, password, dates, branch, original id
                // and deposit are copied from the stored record. The values posted by the form
                // never change these fields.
                VipM tempVip = VipMBiz.Proxy.Load(entity.Id);
                entity.TotalConsTimes = tempVip.TotalConsTimes;
                entity.TotalConsAmt = tempVip.TotalConsAmt;
                entity.TotalIntegral = tempVip.TotalIntegral;
                entity.Integral = tempVip.Integral;
                entity.RechargingAmt = tempVip.RechargingAmt;
                entity.Balance = tempVip.Balance;
                entity.EncryptBalance = tempVip.EncryptBalance;
                entity.Other1 = tempVip.Other1;
                entity.PresentBalance = tempVip.PresentBalance;
                entity.Status = tempVip.Status;
                entity.Password = tempVip.Password;
                entity.MakeDate = tempVip.MakeDate;
                entity.SendDate = tempVip.SendDate;
                entity.BranchId = tempVip.BranchId;
                entity.OriginalId = tempVip.OriginalId;
                entity.Deposit = tempVip.Deposit;
            }

             
            string picName = entity.VipPhotoName;
            if (!string.IsNullOrEmpty(picName))
            {
                // The photo name is resolved to a full path and used only when it stays under the
                // Upload folder and the file exists. A name such as "..\x.png" that resolves
                // outside it is ignored.
                string uploadDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload"));
                var phyPath = Path.GetFullPath(Path.Combine(uploadDir, picName));
                string uploadPrefix = uploadDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (phyPath.StartsWith(uploadPrefix, StringComparison.OrdinalIgnoreCase) && File.Exists(phyPath))
                {
                    using (FileStream fs = File.OpenRead(phyPath))
                    {
                        SaveVipPhoto(entity.Id, fs);
                    }
                }
            }

            List<string> listVipIDS = new List<string>();
            // Flag "0" means all branches, so Save_Before is called with an empty list. Otherwise
            // the ';'-joined ids are split with empty pieces dropped: ";B01;B02" gives [B01, B02].
            // When the flag is not "0" and GrantBranchId is empty, no Save_Before call is made.
            if (entity.VipCreditBranchGrantFlag == "0")//如果为"全部机构门店"，则先删除VipCreditBranchGrant表中原来的信息
            {
                VipCreditBranchGrantBiz.Proxy.Save_Before(entity.Id, listVipIDS);
            }
            else if (entity.GrantBranchId != "")
            {
                for (int i = 0; i < entity.GrantBranchId.Split(';').Length; i++)
                {
                    if (entity.GrantBranchId.Split(';')[i] != "")
                    {
                        listVipIDS.Add(entity.GrantBranchId.Split(';')[i]);
                    }
                }
                VipCreditBranchGrantBiz.Proxy.Save_Before(entity.Id, listVipIDS);
            }
            CustomPropertyBiz.Proxy.UpdateVipInfo(entity.Id, entity.PropertyListInfo);

            //保存会员标签与会员的关系
            string dataStr = entity.LabelListInfo;
            // LabelListInfo arrives as a JSON-style array. Brackets and quotes are replaced with
            // spaces and the rest is split on commas, so ["L1","L2"] becomes [L1, L2]. Null, empty
            // or "[]" skips the call, so no label relation is written.
            if (dataStr != null && dataStr != "" && dataStr != "[]")
            {
                dataStr = dataStr.Replace('[', ' ').Replace(']', ' ').Trim();
                dataStr = dataStr.Replace('"', ' ').Trim();
                List<string> labelList = new List<string>();
                for (int i = 0; i < dataStr.Split(',').Length; i++)
                {
                    if (dataStr.Split(',')[i].Trim() != "")
                    {
                        labelList.Add(dataStr.Split(',')[i].Trim());
                    }
                }
                if (labelList != null && labelList.Count > 0)
                {
                    VipLabelBiz.Proxy.SaveVipLabelRelationValue(entity.Id, labelList);
                }
            }

        }

        /// <summary>
        /// 处理VIP信用额度及控制
        /// </summary>
        /// <param name="entity"></param>
        private void changeCreditAmtValue(VipM entity)
        {
            // CreditAmt is converted to decimal and passed with the member id to
            // GetVipValidCreditAmt. The result is stored as ValidCreditAmt before the rest of the
            // save runs.
            string vipId = BaseUtil.VarToStr(entity.Id);

            decimal tmpdeposit = new decimal();
            if (string.IsNullOrEmpty(BaseUtil.VarToStr(entity.CreditAmt)))
            {
                tmpdeposit = 0;
            }
            tmpdeposit = BaseUtil.VarToDecimal(entity.CreditAmt);
            entity.ValidCreditAmt = BaseUtil.VarToFloat(VipCreditBranchGrantBiz.Proxy.GetVipValidCreditAmt(vipId, tmpdeposit));
        }

        //会员流水信息
        [HttpPost]
        public ObjResult GetSalesData(QueryCondition query)
        {
            // The flow endpoints all return Status 1. When no member Id is given, they return an
            // empty table with no query.
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = new DataTable();
            QueryRetailParams queryParams = new QueryRetailParams();
            if (query.Id != null && query.Id != "")
            {
                queryParams.VipId = query.Id;
                queryParams.OperId = Sess.User.ID;
                queryParams.OperBranchId = Sess.User.OperBranchId;
                queryParams.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
                // Appending day-start and day-end times makes the date-only inputs cover both
                // whole days. The first page of 30 rows is requested.
                queryParams.BeginDate = query.BeginDate + " 00:00:00";
                queryParams.EndDate = query.EndDate + " 23:59:59";
                // RptId names the report whose operator permissions are applied to the query.
                queryParams.RptId = "Rm_Query_SaleFlow";//操作员权限控制 

                DataTableRef dataTableRef = new DataTableRef();
                PagerInfo pagerInfo = new PagerInfo();
                pagerInfo.PageSize = 30;
                dt = ReportBiz.Proxy.GetQueryRetail(pagerInfo, queryParams, dataTableRef);

            }
            res.Status = 1;
            res.Data = dt;
            return res;
        }

        //会员会员充值信息
        [HttpPost]
        public ObjResult GetRechrgFlowData(QueryCondition query)
        {
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = new DataTable();
            QueryVipParams queryParams = new QueryVipParams();

            if (query.Id != null && query.Id != "")
            {
                queryParams.VipId = query.Id;
                queryParams.OperId = Sess.User.ID;
                queryParams.OperBranchId = Sess.User.OperBranchId;
                queryParams.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
                queryParams.BeginDate = query.BeginDate + " 00:00:00";
                queryParams.EndDate = query.EndDate + " 23:59:59";
                queryParams.RptId = "Vip_Query_CashFlow";//操作员权限控制 
                // CashFlag "0" is passed only for the recharge flow query.
                queryParams.CashFlag = "0";
                DataTableRef dataTableRef = new DataTableRef();
                PagerInfo pagerInfo = new PagerInfo();
                pagerInfo.PageSize = 30;
                dt = ReportBiz.Proxy.GetQueryVIP(pagerInfo, queryParams, dataTableRef);

            }
            res.Status = 1;
            res.Data = dt;
            return res;
        }

        //会员会员交往信息
        [HttpPost]
        public ObjResult GetVisitFlowData(QueryCondition query)
        {
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = new DataTable();
            QueryVipParams queryParams = new QueryVipParams();

            if (query.Id != null && query.Id != "")
            {
                queryParams.VipId = query.Id;
                queryParams.OperId = Sess.User.ID;
                queryParams.OperBranchId = Sess.User.OperBranchId;
                queryParams.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
                queryParams.BeginDate = query.BeginDate + " 00:00:00";
                queryParams.EndDate = query.EndDate + " 23:59:59";
                queryParams.RptId = "Vip_Query_VipVisitFlow";//操作员权限控制 

                DataTableRef dataTableRef = new DataTableRef();
                PagerInfo pagerInfo = new PagerInfo();
                pagerInfo.PageSize = 30;
                dt = ReportBiz.Proxy.GetQueryVIP(pagerInfo, queryParams, dataTableRef);

            }
            res.Status = 1;
            res.Data = dt;
            return res;
        }

        //会员会员使用范围
        [HttpPost]
        public ObjResult GetInitUseScopeList(QueryCondition query)
        {
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = new DataTable();
            QueryVipParams queryParams = new QueryVipParams();

            if (query.Id != null && query.Id != "")
            {
                // Same lookup as in OnLoadPage: class first, then that class's use scope.
                string vipClsId = VipMBiz.Proxy.GetVipClsId(query.Id);
                dt = VipMBiz.Proxy.InitUseScope(vipClsId);
            }
            res.Status = 1;
            res.Data = dt;
            return res;
        }

        [HttpGet]
        public string LoadVipPhoto(string vipId)
        {
            return "";
        }


        /// <summary>
        /// Only the first posted file is handled. Its extension, the text after the last '.', must
        /// be jpg, jpeg, png, gif or bmp in any case. The saved name appends a timestamp down to
        /// ten-thousandths of a second, so "a.png" becomes "a" + yyyyMMddHHmmssffff + ".png".
        /// OnSaveEntity looks up VipPhotoName in the same Upload folder, so the returned name can
        /// be used there.
        /// </summary>
        [HttpPost]
        public object Upload()
        {
            HttpFileCollection fileCol = HttpContext.Current.Request.Files;

            if (fileCol.Count > 0)
            {
                var fileName = Path.GetFileName(fileCol[0].FileName);
                int head = fileName.LastIndexOf('.') + 1;
                string fileType = fileName.Substring(head, fileName.Length - head);
                if (!Regex.IsMatch(fileType, "^(jpg|jpeg|png|gif|bmp)$", RegexOptions.IgnoreCase))
                    return new { code = 1, msg = "请选择图片文件。" };

                string newFileName = fileName.Substring(0, head - 1) + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "." + fileType;
                var r = new byte[fileCol[0].ContentLength];
                fileCol[0].InputStream.Read(r, 0, fileCol[0].ContentLength);

                CreateUploadDirectoryIfNotExists();
                File.WriteAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("Upload\\{0}", newFileName)), r);

                return new { code = 0, msg = "", data = newFileName };
            }

            return new { code = 1, msg = "请选择文件。" };
        }

        /// <summary>
        /// Creates the Upload folder under the application base directory when it is absent; Upload
        /// calls it before writing.
        /// </summary>
        void CreateUploadDirectoryIfNotExists()
        {
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload");
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Any existing photo row for the member is deleted before a new one is inserted. The bytes
        /// are then written against the inserted row's FlowId, so the stream is read only after
        /// Insert. The whole stream length is read into one buffer.
        /// </summary>
        private void SaveVipPhoto(string vipId, Stream fileStream)
        {
            int len = (int)fileStream.Length;
            var model = new VipPhoto();
            model.VipId = vipId;
            if (VipPhotoBiz.Proxy.SearchById(vipId) != null)
            {
                VipPhotoBiz.Proxy.Delete(vipId);
            }
            VipPhotoBiz.Proxy.Insert(model);
            var photo = new byte[len];
            fileStream.Read(photo, 0, len);
            VipPhotoBiz.Proxy.UpPicture(model.FlowId, photo);
        }

        [HttpGet]
        public string LoadYsParam()
        {
            // Returns an empty string unless Retail_OpenYs is "1". Otherwise it appends the
            // operator and store ids and names, plus the brand number and customer key settings,
            // as query parameters to the configured address.
            string usingYsFlag = BaseUtil.VarToStr(SysSettingBiz.Proxy.Load("Retail_OpenYs").Value);
            if (usingYsFlag == "1")
            {
                string ysPath = ConfigurationManager.AppSettings["YouShuXQTAddr"];
                return ysPath + "?clerkCode=" + Sess.User.ID + "&clerkName=" + Sess.User.Name + "&mid=" + MiscBiz.Proxy.GetSystemValue("Retail_YS_BrandNo", "") + "&strKey=" + MiscBiz.Proxy.GetSystemValue("Retail_YS_CustKey", "") + "&storeCode=" + Sess.User.OperBranchId + "&storeName=" + Sess.User.OperBranchName;
            }
            return "";
        }
    }
}
