/*
 * Serves the operator (user account) maintenance page by overriding ListPageController hooks. It
 * builds the list filter and rows, prepares an operator for the edit form, validates it, and saves
 * the operator with its grants. It also blocks deletes of operators already in use and binds or
 * unbinds an operator's Weixin account through a remote API. Passwords are decrypted with
 * StreamUtil when loaded and encrypted with the same key on save. The cashier grant gains a
 * leading "1" on save, which OnLoadPage strips off again. Grants for roles, item classes,
 * suppliers, branches, salesmen and delivery branches travel between these methods as
 * semicolon-separated ID lists.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.IO;
using System.IO.Ports;
using log4net;
using log4net.Config;

using GalvaVio.Web;
using ZalvoRa.Core;
using LanteTec.Model;
using LanteTec.Bll;

using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Sys
{
    public class OperatorController : ListPageController<Operator>
    {
        /// <summary>
        /// Identifies this page to ListPageController through a fixed function ID string.
        /// </summary>
        protected override string GetFuncId()
        {
            return "1204";
        }

        /// <summary>
        /// Builds the WHERE fragment for the list from the dynamic query object. Starting from "
        /// 1=1 " lets every SqlUtil helper append with AND without tracking whether a condition
        /// already exists. Text fields apply only when present and non-empty. The four flags apply
        /// only when true, so a false flag means no restriction rather than a match on 0.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string customSqlFilter = " 1=1 ";

            // The (bool) casts turn the dynamic comparisons into plain bools so && short-circuits:
            // when obj.Id is null, obj.Id.Value is never read.
            if ((bool)(obj.Id != null) && (bool)(obj.Id.Value != ""))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.Id", BaseUtil.VarToStr(obj.Id.Value));  
            }
            if ((bool)(obj.Name != null) && (bool)(obj.Name.Value != ""))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.Name", BaseUtil.VarToStr(obj.Name.Value));  
            }
            if ((bool)(obj.Branch != null) && (bool)(obj.Branch.Value != ""))
            {
                // Branch is matched exactly through AndQSame after passing through
                // StrUtil.DelBracket, unlike the like-matches used for the other text fields.
                SqlUtil.AndQSame(ref customSqlFilter, "a.BranchId", BaseUtil.VarToStr(StrUtil.DelBracket(obj.Branch.Value)));
            }
            if ((bool)(obj.Status != null) && (bool)(obj.Status.Value != ""))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.Status", BaseUtil.VarToStr(obj.Status.Value));
            }
            if ((bool)(obj.OperatorFlag != null) && (bool)(obj.OperatorFlag))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.OperatorFlag", BaseUtil.VarToStr("1"));
            }
            if ((bool)(obj.SalesmanFlag != null) && (bool)(obj.SalesmanFlag))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.SalesmanFlag", BaseUtil.VarToStr("1"));
            }
            if ((bool)(obj.CashierFlag != null) && (bool)(obj.CashierFlag))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.CashierFlag", BaseUtil.VarToStr("1"));
            }
            if ((bool)(obj.PickerFlag != null) && (bool)(obj.PickerFlag))
            {
                SqlUtil.AndQDoubleLike(ref customSqlFilter, "a.PickerFlag", BaseUtil.VarToStr("1"));
            }

            // This clause is added on every call, limiting rows to branches returned by
            // Sys_Fn_Select_OperatorBranch for the session user. Single quotes in the user ID are
            // doubled so it stays inside the SQL string literal (a'b becomes 'a''b'), and a null
            // session ID is sent as an empty string.
            customSqlFilter = customSqlFilter + " AND a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + (Sess.User.ID ?? "").Replace("'", "''") + "')) ";
            return customSqlFilter.ToString();
        }

        protected override object OnGetData(EntityParams ps)
        {
            // GrantBranch on each listed operator is overwritten with the comma-joined names of
            // its roles, so the list column carries role names, not the stored branch grant. This
            // costs one role query per operator.
            List<Operator> operators = OperatorBiz.Proxy.ListByParams(ps);
            foreach (Operator o in operators)
            {
                List<RoleOperRelation> roleList =  RoleOperRelationBiz.Proxy.ListRoleByOper(o.Id);
                o.GrantBranch = "";
                foreach (RoleOperRelation r in roleList) {
                    o.GrantBranch = o.GrantBranch + r.RoleName + ",";
                }
                // TrimEnd drops the last comma, so roles named Admin and Clerk give "Admin,Clerk".
                // An operator with no roles gets an empty string.
                o.GrantBranch = o.GrantBranch.TrimEnd(',');
            }
            return operators;
        }

        /// <summary>
        /// Prepares a stored operator for editing. It rebuilds grant lists, decrypts the password,
        /// rounds the two rates to two decimals and resolves ID lists to display names.
        /// </summary>
        protected override void OnLoadEntity(Operator entity)
        {
            // When salesman browsing is restricted, only IDs that SearchByKey still finds are
            // kept. For example, "A;B" with operator B gone becomes "A;". Each kept ID gets a
            // trailing semicolon.
            if (!entity.BrowserAllSaleMansFlag && !entity.GrantSaleMans.IsEmpty())
            {
                string temp = "";
                foreach (string mobile in entity.GrantSaleMans.Split(';'))
                {
                    Operator op = OperatorBiz.Proxy.SearchByKey(mobile);
                    if (op != null)
                    {
                        temp = temp + mobile + ";";
                    }
                }
                entity.GrantSaleMans = temp;
            }

            
            // Decrypts with the same key OnSaveEntity uses to encrypt, so the form works with the
            // plain value.
            entity.Password = StreamUtil.Decrypt(entity.Password, "CHANGEME");
            // Formatting with "f2" and parsing back rounds to two decimals, e.g. 1.23456 becomes
            // 1.23.
            entity.PurchasePriceRaiseRate = BaseUtil.VarToFloat(entity.PurchasePriceRaiseRate.ToString("f2"));
            entity.SalesPriceLowerRate    = BaseUtil.VarToFloat(entity.SalesPriceLowerRate.ToString("f2"));


            // RoleId is rebuilt from the role relations as "R1;R2;", the semicolon form the role
            // multi-pick and Save_Before take. With no roles it is set to an empty string.
            List<RoleOperRelation> roleOperList = RoleOperRelationBiz.Proxy.ListRoleByOper(entity.Id);
            string temp1 = "";
            foreach (RoleOperRelation roleOper in roleOperList) 
            {
                temp1 = temp1 + roleOper.RoleId + ";";
            }
            if (BaseUtil.VarToStr(temp1) != "")
            {
                entity.RoleId = temp1;
            }
            else
            {
                entity.RoleId = "";
            }
            if (entity.RoleId != null)
            {
                // Trim(';') removes the outer separators before splitting, so "R1;R2;" yields two
                // IDs for the name lookup.
                entity.RoleName = CommonBiz.Proxy.GetPickNamesByIds3("Role", "Name", entity.RoleId.Trim(';').Split(';'));
            }

            #region 新的分类授权逻辑
            // 先处理分类授权
            if (entity.GrantItemClsFlag)
            {
                // 不限定
                entity.GrantItemCls = string.Empty;
            }
            else
            {
                // 限定
                var dtItemCls = OperatorBiz.Proxy.GetOperatorItemClsGrant(entity.Id);
                // A true GrantItemClsFlag means no restriction, which OnSaveEntity derives from an
                // empty list. Otherwise, when rows exist, the class IDs are joined with ";" and no
                // trailing separator. With no rows, GrantItemCls keeps its loaded value.
                if (dtItemCls != null && dtItemCls.Rows.Count > 0)
                {
                    entity.GrantItemCls = string.Join(";", dtItemCls.AsEnumerable().Select(dr => dr["ItemClsId"].ToString()));
                }
            }
            #endregion

            #region 新的供应商分类授权逻辑
            // 先处理供应商分类授权
            if (entity.GrantSupplierFlag)
            {
                // 不限定
                entity.GrantSupplier = string.Empty;
            }
            else
            {
                // 限定
                var dtItemCls = OperatorBiz.Proxy.GetOperatorSupplierGrant(entity.Id);
                // Same rule as the item-class grant: a true flag means unrestricted, and rows
                // become a ";"-joined supplier ID list without a trailing separator.
                if (dtItemCls != null && dtItemCls.Rows.Count > 0)
                {
                    entity.GrantSupplier = string.Join(";", dtItemCls.AsEnumerable().Select(dr => dr["SupplierId"].ToString()));
                }
            }
            #endregion

            #region 授权仓库默认名字
            // The stored branch grant ends with ";" (see OnSaveEntity), so it is trimmed before
            // splitting into IDs for the name lookup.
            if (entity.GrantBranch != null)
            {
                entity.GrantBranchName = CommonBiz.Proxy.GetPickNamesByIds3("Branch", "Name", entity.GrantBranch.Trim(';').Split(';'));
            }
            #endregion

            #region 业务员默认名字
            // This uses the salesman list filtered above, so names are looked up only for
            // operators that still exist when browsing is restricted.
            if (entity.GrantSaleMans != null)
            {
                entity.GrantSaleMansName = CommonBiz.Proxy.GetPickNamesByIds3("Operator", "Name", entity.GrantSaleMans.Trim(';').Split(';'));
            }
            #endregion
        }
        /// <summary>
        /// Builds the extra view data for the edit form: masked passwords, cashier settings,
        /// multi-pick values for roles, item classes and suppliers, delivery branches and a
        /// demo-account flag.
        /// </summary>
        protected override object OnLoadPage(Operator entity)
        {
            #region 设置口令
            // The page gets a fixed mask whenever a password exists and an empty string when there
            // is none.
            string password = string.IsNullOrEmpty(entity.Password) ? "" : "●●●●●●";

            string evtatixReturnPwd = string.IsNullOrEmpty(entity.EvtatixReturnPwd) ? "" : "●●●●●●";
            #endregion

            #region 收银权限
            bool limitCashier = false;
            string cashierGrant = string.Empty;
            // CashierGrant is stored with a leading "1" added by OnSaveEntity, and Substring(1)
            // removes it, e.g. "1ABC" gives "ABC". A value of one character or less is passed
            // through as it is.
            if (entity.CashierFlag)
            {
                limitCashier = false;
                string tempCashierGrant = BaseUtil.VarToStr(entity.CashierGrant);
                if (tempCashierGrant.Length > 1)
                {
                    cashierGrant = tempCashierGrant.Substring(1);
                }
                else
                {
                    cashierGrant = tempCashierGrant;
                }
            }
            // Lists every cashier permission from the comma-separated Cashier_Grant system value,
            // with the member-query entry (会员查询,) removed before splitting.
            string[] arrCashierAllClick = BaseUtil.VarToStr(MiscBiz.Proxy.GetSystemValue("Cashier_Grant", "").Replace("会员查询,", "")).Split(',');
            var cashier = new { limitCashier, cashierGrant, arrCashierAllClick };
            #endregion

            #region 角色
            // Turns the semicolon-separated RoleId into multi-pick values for the role picker.
            var roleMP = RoleBiz.GetMultiPickValue(entity.RoleId);
            #endregion

            #region 项目分类
            // Repeats the item-class grant lookup from OnLoadEntity for the picker. With
            // GrantItemClsFlag set, the picker starts empty, which stands for no restriction.
            string itemClsGrant = string.Empty;
            // 先处理分类授权
            if (entity.GrantItemClsFlag)
            {
                itemClsGrant = string.Empty;
            }
            else
            {
                // 限定
                var dtItemCls = OperatorBiz.Proxy.GetOperatorItemClsGrant(entity.Id);
                if (dtItemCls != null && dtItemCls.Rows.Count > 0)
                {
                    itemClsGrant = string.Join(";", dtItemCls.AsEnumerable().Select(dr => dr["ItemClsId"].ToString()));
                }
            }
            var itemClsMP = ItemClsBiz.GetMultiPickValue(itemClsGrant);
            #endregion

            #region 供应商授权设置
            // Same pattern as the item-class grant, feeding the supplier picker. A true
            // GrantSupplierFlag leaves it empty.
            string supplierGrant = string.Empty;
            // 先处理供应商授权
            if (entity.GrantSupplierFlag)
            {
                supplierGrant = string.Empty;
            }
            else
            {
                // 限定
                var dtItemCls = OperatorBiz.Proxy.GetOperatorSupplierGrant(entity.Id);
                if (dtItemCls != null && dtItemCls.Rows.Count > 0)
                {
                    supplierGrant = string.Join(";", dtItemCls.AsEnumerable().Select(dr => dr["SupplierId"].ToString()));
                }
            }
            var supplierMP = SupplierBiz.GetMultiPickValue(supplierGrant);
            #endregion

            #region 送货仓库数据处理
            // Each delivery-branch row becomes a Branch with only Id and Name set, placed in
            // entity.Details for the form. OnSaveEntity writes Details back as a ";"-joined ID
            // list.
            DataTable dtDeliveryBranchGrant = OperatorBiz.Proxy.GetDeliveryBranchGrant(entity.Id);
            DataTable dtDeliveryBranchGrant1 = new DataTable();
            List<Branch> Details = new List<Branch>();
            for (int i = 0; i < dtDeliveryBranchGrant.Rows.Count; i++)
            {
                Branch branch = new Branch();
                branch.Id = dtDeliveryBranchGrant.Rows[i]["BranchId"].ToString();
                branch.Name = dtDeliveryBranchGrant.Rows[i]["BranchName"].ToString();
                Details.Add(branch);
            }
            entity.Details = Details;
            #endregion

            #region 演示账套
            // IsFlag is true only for operator "9001" and only when GetRunningOnQuanerel reports
            // true.
            bool IsFlag = false;
            if (entity.Id == "9001" && AppIsRuningOnQuaneRel )
            {
                IsFlag = true;
            }
            #endregion

            // The property names of this anonymous object are what the page receives, so renaming
            // one changes the response.
            return new { itemClsMP, supplierMP, cashier, deliveryBrangchMP = dtDeliveryBranchGrant1, roleMP, password, evtatixReturnPwd, IsFlag };
        }

        /// <summary>
        /// 是否在指定环境运行
        /// </summary>
        public static bool AppIsRuningOnQuaneRel
        {
            // Calls CustomWebConfigRetriever on every access rather than storing the value.
            get
            {
                return CustomWebConfigRetriever.GetRunningOnQuanerel();
            }
        }
        /// <summary>
        /// Checks run in order, and the first failure returns with Status 0 and a message. Status 1
        /// is set only after every check passes.
        /// </summary>
        protected override ObjResult OnValidate(Operator entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            // Duplicate IDs are only checked for new entities, since an edited operator keeps its
            // existing ID.
            if (entity.IsNewEntity && OperatorBiz.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "用户编码已存在。";
                return result;
            }
            // A blank or whitespace-only mobile skips the check. Otherwise the trimmed number is
            // checked together with entity.Id.
            if (!string.IsNullOrEmpty((entity.Mobile ?? "").Trim()) && OperatorBiz.Proxy.IsExistsMobile(entity.Id, entity.Mobile.Trim()))
            {
                result.Msg = "手机号码已存在,请更换。";
                return result;
            }

            // Password checks run only when System_Oper_WeakPwdCheck is "1"; the default "0" skips
            // them.
            string SystemFilterPwd = MiscBiz.Proxy.GetSystemValue("System_Oper_WeakPwdCheck", "0");
            if (SystemFilterPwd=="1")
            {
                //口令密码过滤功能
                string pwd = entity.Password.Trim();
                //判断口令密码的复杂度
                if (StrUtil.IsWeakPwd(pwd))
                {
                    result.Msg = "口令必须包含字母和数字且大于6位。";
                    return result;
                }
                // The list of common passwords is read from filterPwd.txt in the site root.
                string strFilterPwd = HttpContext.Current.Server.MapPath("~/") + "filterPwd.txt";
                //判断口令密码是否为常用的密码
                if (StrUtil.IsFilterPwd(pwd, strFilterPwd))
                {
                    result.Msg = "口令密码为常用密码已被过滤，请重新输入。";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Saves the operator and its grants, reversing what the load methods do. It re-adds the
        /// leading "1" to CashierGrant, encrypts the password and turns empty grant lists back into
        /// unrestricted flags.
        /// </summary>
        protected override void OnSaveEntity(Operator entity)
        {
            // OnLoadPage removes this leading "1" again when the form is loaded.
            entity.CashierGrant = "1" + entity.CashierGrant;
            entity.Password = StreamUtil.Encrypt(entity.Password.Trim(), "CHANGEME");
            #region 新的分类授权逻辑
            // An empty or whitespace grant list is saved as unrestricted (flag true), while any
            // listed class makes the grant restricted.
            entity.GrantItemClsFlag = string.IsNullOrWhiteSpace(entity.GrantItemCls);
            #endregion
            #region 新的供应商授权逻辑
            entity.GrantSupplierFlag = string.IsNullOrWhiteSpace(entity.GrantSupplier);
            #endregion

            // Going through the short date string drops the time, so only the date of the save is
            // kept.
            entity.LastModifyPwdDate = BaseUtil.VarToDate(System.DateTime.Now.ToShortDateString());

            // New operators get IsFirstLoginFlag set and RequireValidateMacAddr "1".
            if (entity.IsNewEntity)
            {
                entity.IsFirstLoginFlag = true;
                entity.RequireValidateMacAddr = "1";
            }

            if (!string.IsNullOrEmpty(entity.GrantBranch))
            {
                // Leaves exactly one trailing semicolon, e.g. "B1;B2;;" becomes "B1;B2;".
                entity.GrantBranch = entity.GrantBranch.TrimEnd(';') + ";";
            }

            #region 授权仓库名字(界面界面保存仓库名字为空不保存数据)
            entity.GrantBranchName = entity.GrantBranchName == "" ? null : entity.GrantBranchName;
            #endregion

            #region 零售仓库默认值
            // A null branch grant is stored as an empty string.
            entity.GrantBranch = entity.GrantBranch != null ? entity.GrantBranch : "";
            #endregion
            if (entity.Details != null && entity.Details.Count > 0)
            {
                // Drops delivery-branch rows without an Id before they are saved.
                entity.Details = entity.Details.Where(a => !string.IsNullOrEmpty(a.Id)).ToList();
            }

            // Save_Before receives the role list wrapped in ";" on both sides.
            OperatorBiz.Proxy.Save_Before(entity, ";" + entity.RoleId + ";");

            // The flag and the ID list are saved together. The list is wrapped in ";" even when
            // empty, giving ";;".
            OperatorBiz.Proxy.SaveOperatorItemClsGrant(entity.GrantItemClsFlag, entity.Id, ";" + entity.GrantItemCls + ";");

            OperatorBiz.Proxy.SaveOperatorSupplierGrant(entity.GrantSupplierFlag, entity.Id, ";" + entity.GrantSupplier + ";");

            if ( entity.Status == "0")
            {
                entity.RequireValidateMacAddr = "1";
            }

            // When the edited operator is the logged-in user (IDs compared case-insensitively),
            // the session is refreshed through Share.UpdateSession.
            if (user.ID.ToUpper()==entity.Id.ToUpper()) // 修改的是当前登陆用户的信息
            {
                Share.UpdateSession(user.ID, this.SessionExt());
            }

            #region 送货仓库保存
            StringBuilder buider = new StringBuilder();
            
           
            // Each delivery branch adds "Id;", so two branches give "B1;B2;" and none gives an
            // empty string.
            foreach (var deliveryBranch in entity.Details)
            {
                buider.Append(deliveryBranch.Id + ";");

            }
            string BranchStr = buider.ToString();
            OperatorBiz.Proxy.SaveDeliveryBanchGrant(BranchStr, entity.Id);
            #endregion
        }

        /// <summary>
        /// A blank id passes without the usage check. Otherwise a false CheckDelete returns early
        /// with a message naming the ID, before Status is set to 1.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();

            if (!string.IsNullOrWhiteSpace(id) && !OperatorBiz.Proxy.CheckDelete(id))
            {
                result.Msg = "用户编码[" + id + "]已在业务中被使用，不能删除!";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 获取当前登录的用户
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public Operator getOpertor() {
            // Loads the operator whose ID is held in the session.
            return OperatorBiz.Proxy.Load(Sess.User.ID);
        }

        /// <summary>
        /// Returns the Weixin binding state of an operator: the stored photo when bound, otherwise
        /// a QR code to scan for binding. An empty OperatorId returns every field empty.
        /// </summary>
        [HttpGet]
        public dynamic OperatorWeixin(string OperatorId) 
        {
            string WeihinPhoto = "";
            string WeihinStr = "";
            string scodeId = "";
            string qrString = "";
            if (!string.IsNullOrEmpty(OperatorId))
            {
                var o = OperatorBiz.Proxy.SearchByKey(OperatorId);
                if (o != null)
                {
                    // Here a stored WeixinPhoto is what counts as bound, while Untying checks
                    // WeixinId instead.
                    if (!string.IsNullOrEmpty(o.WeixinPhoto))
                    {
                        WeihinPhoto = o.WeixinPhoto;
                        WeihinStr = "微信已绑定";
                    }
                    else
                    {
                        string Random = "1";
                        if (Random == "1")
                        {
                            string requestUrl = "";
                            string method1 = "https://erpapi.example/api/ERPApi/ScanEntry/PageGrantAuth";
                            string requestUrl1 = "?parameter=";
                            string parameter1;
                            #region 生成代码
                            //第一位: 1
                            //第一个逗号后第36位: 32位GUID
                            //第二个逗号后第1-10位: CustNo
                            //第二个逗号后第11-12位: BranchNo
                            //第二个逗号后第13-16位: AccountName

                            string strGUID = System.Guid.NewGuid().ToString();
                            string strBranchNo = "00";
                            // Without a Boss_CustNo system value no code is built, and only a
                            // message and an empty qrString are returned.
                            string strCustNo = MiscBiz.Proxy.GetSystemValue("Boss_CustNo", "");
                            if (string.IsNullOrEmpty(strCustNo))
                            {
                                WeihinStr = "请配置最新云商助手。";
                                return new { WeihinStr, qrString };
                            }

                            string strAccountName = OperatorId;

                            // The parameter has five comma-separated parts: "1", a new GUID, the
                            // customer number, branch "00" and the operator ID. It is appended to
                            // the API address, and the whole address becomes the QR text.
                            parameter1 = "1," + strGUID + "," + strCustNo + "," + strBranchNo + "," + strAccountName;
                            requestUrl = method1 + requestUrl1 + parameter1;

                            // 生成二维码
                            ThoughtWorks.QRCode.Codec.QRCodeEncoder qrCodeEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
                            qrCodeEncoder.QRCodeVersion = 0; //设置二维码版本(解决二维码中汉字个数引起的问题)
                            System.Drawing.Bitmap image = qrCodeEncoder.Encode(requestUrl, Encoding.UTF8);
                            MemoryStream ms = new MemoryStream();
                            //System.Drawing.Image共有以下格式： 　　　　
                            //1.Bmp：位图格式。
                            //2.Emf：增强图元文件格式。
                            //3.Exif：可交换的图象文件格式。
                            //4.Gif：图形交换格式。
                            //5.Icon：表示windows图标格式。
                            //6.Jpeg：联合照片专家组格式。
                            //7.MemoryBmp：位于内存中的位图。
                            //8.Png：可移植网络图形格式。
                            //9.Tiff：标签图象文件格式。
                            //10.Wmf：Windows元文件格式。        
                            image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                            // The image bytes are copied out of the stream and base64-encoded into
                            // a data URI that the page can show directly.
                            Byte[] bt = new Byte[ms.Length];
                            ms.Position = 0;
                            ms.Read(bt, 0, (int)(ms.Length));
                            ms.Close();
                            string base64Str = Convert.ToBase64String(bt);
                            ms.Dispose();
                            // The GUID placed in the code is also returned as scodeId.
                            scodeId = strGUID;
                            qrString = "data:image/png;base64," + base64Str;
                            #endregion
                        }
                        WeihinStr = "微信扫码绑定";
                    }
                }
                else
                {
                    WeihinStr = "找不到该用户";
                }
            }
            return new { WeihinPhoto, WeihinStr, scodeId, qrString };
        }

        /// <summary>
        /// Unbinds an operator's Weixin account through the remote UnBindAccount call. The stored
        /// WeixinId is removed only when the API answers with code "0000".
        /// </summary>
        [HttpGet]
        public dynamic Untying(string OperatorId)
        {
            string returnStr = "";
            string WeihinPhoto = "";
            string WeihinStr = "";
            if (!string.IsNullOrEmpty(OperatorId))
            {
                Operator o = OperatorBiz.Proxy.Load(OperatorId);
                // Binding is judged by WeixinId here; without one, the reply says the operator is
                // already unbound.
                if (!string.IsNullOrEmpty(o.WeixinId))
                {
                    WeihinPhoto = o.WeixinPhoto;
                    WeihinStr = "微信已绑定";
                    string Random = "1";
                    if (Random == "1")
                    {
                        #region 解绑
                        //post访问
                        string url = "https://erpapi.example/api/ERPApi/ScanEntry/UnBindAccount";
                        string branchNo = "00";
                        string custNo = MiscBiz.Proxy.GetSystemValue("Boss_CustNo", "");
                        if (string.IsNullOrEmpty(custNo))
                        {
                            returnStr = "请配置最新云商助手。";
                            return new { returnStr };
                        }
                        string openId = o.WeixinId;
                        string accountName = o.Id;
                        // The form body carries four fields: account name, customer number, branch
                        // "00" and the Weixin OpenId.
                        string postDataStr = "AccountName=" + accountName + "&CustId=" + custNo + "&BranchNo=" + branchNo + "&OpenId=" + openId;
                        string path = HttpPost(url, postDataStr);
                        if (!string.IsNullOrEmpty(path))
                        {
                            // The reply arrives as a quoted JSON string with escaped content.
                            // Removing the outer quotes, the escaped line breaks and the
                            // backslashes before quotes leaves plain JSON that
                            // JavaScriptSerializer can read.
                            path = path.Trim('"').Replace("\\r\\n", "").Replace("\\\"", "\"");
                            System.Web.Script.Serialization.JavaScriptSerializer j = new System.Web.Script.Serialization.JavaScriptSerializer();
                            UnBindResult unBindResult = j.Deserialize<UnBindResult>(path);
                            // Only code "0000" counts as success. Otherwise the API's msg is shown
                            // when present, or else a generic failure message.
                            if (unBindResult.code == "0000")
                            {
                                OperatorBiz.Proxy.DeleteWeixinId(o.Id);
                                OperatorWeixin(o.Id);
                                returnStr = "解绑成功";
                            }
                            else if(!string.IsNullOrEmpty(unBindResult.msg))
                            {
                                returnStr = unBindResult.msg;
                            }
                            else
                            {
                                returnStr = "解绑失败";
                            }
                        }
                        else
                        {
                            // HttpPost returns null or empty on any failure, which is reported
                            // here as an unbind failure.
                            returnStr = "解绑失败";
                        }
                        #endregion
                    }
                    WeihinStr = "微信扫码绑定";
                }
                else
                {
                    returnStr = "该用户已经解绑";
                }
            }
            else
            {
                returnStr = "找不到该用户";
            }
            return new { returnStr, WeihinStr, WeihinPhoto };
        }

        /// <summary>
        /// POST请求与获取结果 
        /// </summary>
        public static string HttpPost(string Url, string postDataStr)
        {
            // Sends postDataStr as a form-encoded POST and returns the response body. Any
            // exception, including a timeout or an HTTP error status, makes it return null.
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Url);
                request.Method = "POST";
                // The timeout is in milliseconds, so 6,000,000 ms is 100 minutes.
                request.Timeout = 6000000;  //设置等待响应时间为100分钟
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength counts characters. With the ASCII writer each character is one
                // byte, so the two match for ASCII text.
                request.ContentLength = postDataStr.Length;

                System.IO.StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII);
                writer.Write(postDataStr);
                writer.Flush();

                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                string encoding = response.ContentEncoding;
                // Falls back to UTF-8 when the response names no content encoding.
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码  
                }
                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding));
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #region 下拉列表搜索处理

        /// <summary>
        /// 获取条件过滤文本框的设置
        /// </summary>
        /// <param name="obj">条件值</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public object GetDropDownData(dynamic obj)
        {
            // Serves the branch picker: only pickName "BranchPick" returns data, listing branches
            // whose Id contains the typed text. Any other picker gets null.
            string id = obj.QueryParam.Id;
            if ((string)obj.Param.pickName.Value == "BranchPick")
            {
                // Quotes in the typed text are doubled so it stays inside the LIKE literal. A null
                // ID becomes '%%' and matches every branch.
                var ps = new EntityParams() { SqlFilter = "a.Id like '%" + (id ?? "").Replace("'", "''") + "%'" };
                return BranchBiz.Proxy.ListByParams(ps);
            }
            return null;
        }

        [AcceptVerbs("Post")]
        public object GetDataById(dynamic obj)
        {
            return OnGetDataById(obj.QueryParam,obj.Param);
        }
        protected object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id=queryParam.Id;
            // This lookup always loads a Branch, whichever picker asked.
            return BranchBiz.Proxy.Load(id);

        }
        
        [AcceptVerbs("Post")]
        public object GetDataByIds(dynamic obj)
        {
            return OnGetDataByIds(obj);
        }
        public object OnGetDataByIds(dynamic obj)
        {
            // Param.Ids is split on ";", and each part is loaded in turn, so results keep the
            // input order. A trailing ";" adds an empty ID to the list.
            string[] ids = ((string)obj.Param.Ids).Split(';');
            List<object> loadedEntities = new List<object>();

            for (int i = 0; i < ids.Count(); i++)
            {
                // OnGetDataById reads the ID from QueryParam, so it is overwritten on each pass
                // and holds the last ID afterwards.
                obj.QueryParam.Id = ids[i];
                var ret = OnGetDataById(obj.QueryParam,obj.Param);
                loadedEntities.Add(ret);
            }

            return loadedEntities;
        }
        #endregion
    }
}
