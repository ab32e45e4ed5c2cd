/*
 * Serves the supplier list and edit pages through a generic list-page base that calls these
 * overrides. OnSqlFilter turns the query form into a WHERE fragment, and OnLoadPage, OnNewEntity
 * and OnLoadEntity fill the page data and the entity. OnValidate must pass before OnSaveEntity
 * writes the related data: custom properties, item sell way and branch relations. The GET actions
 * support the edit page by checking a sell-way switch and proposing the next automatic Id for a
 * region. Per-organisation settings are read by key through SysSettingBiz.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Bll;
using Newtonsoft.Json;
using LanteTec.Bll;
using System.Data;
using LanteTec.Model;
using PelmeRa.Bll.DictTable;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class SupplierController : ListPageController<Model.Supplier>
    {
        protected override string GetFuncId()
        {
            return "0202";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            string Id = obj.Id;
            string Name = obj.Name;
            string SupplierRegionId = obj.SupplierRegionId;
            string SellWay = obj.SellWay;
            string Status = obj.Status;
            string Other = obj.Other;

            // The filter starts from the always-true " 1=1 " so each helper can append its own "
            // and ..." clause without checking for earlier ones. With no inputs, the filter
            // matches every row.
            String sqlview = " 1=1 ";
            //按条件查询
            //参数：sqlview控件查询语句，strinput参数，FieldName和ColumnsName，查询数据前要和哪些字段比对，
            SqlUtil.AndQDoubleLike(ref sqlview, "a.Id", BaseUtil.VarToStr(Id));
            // Id and Name use the like-match helper, while region, sell way and status below use
            // exact matches.
            SqlUtil.AndQDoubleLike(ref sqlview, "a.Name", BaseUtil.VarToStr(Name));
            // The region value goes through DecodeKeyAsStr before the exact-match condition,
            // unlike the other fields.
            SqlUtil.AndQSame(ref sqlview, "a.SupplierRegionId", BaseUtil.DecodeKeyAsStr(SupplierRegionId));
            SqlUtil.AndQSame(ref sqlview, "a.SellWay", BaseUtil.VarToStr(SellWay));
            SqlUtil.AndQSame(ref sqlview, "a.Status", BaseUtil.VarToStr(Status));

            // Other is a single free-text search across four contact columns joined with OR. The
            // value is wrapped in % on both sides and passed through CheckSQLStr once, then the
            // same {0} is reused four times. For example, "138" searches Tel, Mobile, Linkman and
            // Addr for any value containing 138.
            if (BaseUtil.VarToStr(Other) != "")
            {
                sqlview += string.Format(" and (a.Tel like {0} or a.Mobile like {0} or a.Linkman like {0} or a.Addr like {0})",
                    SqlUtil.CheckSQLStr("%" + BaseUtil.VarToStr(Other) + "%"));
            }
            return sqlview;
        }

        /// <summary>
        /// 根据登录的用户权限，获取供应商授权树（树上只有编码，名称）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetTreeData(string id)
        {
            string strWhere = "";
            // When the user's GrantSupplierFlag is not "1", the tree is limited to suppliers
            // granted to this operator in OperatorSupplierGrant. When it is "1", an empty
            // condition is passed. The id parameter takes no part in the result.
            if (Sess.User.GrantSupplierFlag != "1")
            {
                strWhere += string.Format("   Id IN (SELECT SupplierId FROM dbo.OperatorSupplierGrant WHERE OperId = {0}) ",
                    SqlUtil.GetSQLValue(Sess.User.ID));
            }
            return SupplierBiz.Proxy.ListForTreeAsyn(strWhere);
        }
        /// <summary>
        /// 为了字典表统一处理。故多写此重载方法
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeData()
        {
            // This delegates with an empty id, which gives the same result as any other id because
            // GetTreeData ignores it.
            return GetTreeData("");
        }

        protected override object OnLoadPage(Model.Supplier entity)
        {
            //供应商状态
            DataTable dtStatus = DictTableBiz.Proxy.GetDict("SupplierStatus", "1=1");
            //经营方式
            DataTable dtSaleWay = DictTableBiz.Proxy.GetDict("SaleWay", "1=1");
            //结算方式
            DataTable dtSettleFlag = DictTableBiz.Proxy.GetDict("SettleFlag", "1=1");

            //登记供应商时自动生成编码
            var isAutoId = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId", user.OrganNo);

            // Only the value "1" turns on the branch relation section; any other value hides it.
            bool showSupplierBranchRelation = (SysSettingBiz.Proxy.LoadByKey("ShowSupplierBranchRelation", user.OrganNo).Value == "1");

            List<Model.SupplierBranchRelation> supplierBranchRelationList = new List<Model.SupplierBranchRelation>();
            // New suppliers get an empty relation list. For existing ones, the Id is trimmed
            // before the lookup.
            if (!entity.IsNewEntity)
            {
                supplierBranchRelationList = SupplierBranchRelationBiz.Proxy.ListEntityBy(entity.Id.Trim());
            }
            // allowIdEdit is false only when Purchase_Supplier_AutoId is exactly "0"; any other
            // value allows the Id to be edited.
            return new
            {
                dtStatus = dtStatus,
                dtSaleWay = dtSaleWay,
                dtSettleFlag = dtSettleFlag,
                allowIdEdit = (isAutoId.Value == "0" ? false : true),
                showSupplierBranchRelation = showSupplierBranchRelation,
                supplierBranchRelationList = supplierBranchRelationList
            };
        }

        protected override void OnNewEntity(Model.Supplier entity)
        {
            //初始化供应商信息，包括继承门店信息，继承当前用户的所属门店信息
            entity.BranchId = Sess.User.OperBranchId;
            entity.BranchName = Sess.User.OperBranchName;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperDate = Convert.ToDateTime(DateUtil.FormatDate(DateTime.Now));
            // New suppliers start with sell way "A", settle flag "0" and status "1". With flag
            // "0", OnValidate requires neither SettleDays nor SettleDay.
            entity.SellWay = "A";
            entity.SettleFlag = "0";
            entity.Status = "1";

            // For a new entity, GetCustomerProInfo returns only the property definitions and
            // neither reads nor inserts stored values.
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);
        }

        protected override void OnLoadEntity(Model.Supplier entity)
        {
            //增值属性
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);

            // Branch relations are kept as one string, which OnSaveEntity later splits on ';'.
            entity.SupplierBranchRelationBranchIds = SupplierBranchRelationBiz.Proxy.GetSupplierBranchRelationBranchIds(entity.Id.Trim());

            // The base call runs last, after the custom fields have been set.
            base.OnLoadEntity(entity);
        }

        protected override ObjResult OnValidate(Model.Supplier entity)
        {
            //单据有效性检查
            //采购周期检查
            if (entity.PurchasePeriod < 0 || entity.PurchasePeriod >= 100)
            {
                return new ObjResult { Msg = "采购周期只能输入整数(1-99之间)。", Status = 0 };
            }

            //邮编检查
            if (entity.Zip != "")
            {
                //不能是0的值
                if (entity.Zip == "0")
                {
                    return new ObjResult { Msg = "邮编不能为0。", Status = 0 };
                }

                // This rejects codes whose numeric value equals 0 to four decimals, such as "000".
                // The plain "0" is caught above with its own message.
                if (BaseUtil.Dequal(BaseUtil.VarToFloat(entity.Zip), 0, 4))
                {
                    return new ObjResult { Msg = "邮编请输入1-6位以内有效数字。", Status = 0 };
                }

                // The integer range 0 to 999999 limits the code to six digits, so "1000000" fails.
                if (BaseUtil.VarToInt(entity.Zip) < 0 || BaseUtil.VarToInt(entity.Zip) >= 1000000)
                {
                    return new ObjResult { Msg = "邮编请输入1-6位以内有效数字。", Status = 0 };
                }
            }

            // The duplicate-Id check runs only for new entities, because edits keep their Id. It
            // runs before the empty-Id check below.
            if (entity.IsNewEntity && SupplierBiz.Proxy.IsExistId(entity.Id))
            {
                return new ObjResult { Msg = "供应商编码已经存在！", Status = 0 };
            }

            // The phone is trimmed for the duplicate lookup, but the length pattern further down
            // tests the untrimmed value.
            if (!string.IsNullOrEmpty(entity.Tel) && SupplierBiz.Proxy.IsExistTel(entity.Id, entity.Tel.Trim()))
            {
                return new ObjResult { Msg = "电话已经存在！", Status = 0 };
            }

            if (BaseUtil.IsEmpty(entity.Id))
            {
                return new ObjResult { Msg = "供应商编码不能为空！", Status = 0 };
            }

            if (BaseUtil.IsEmpty(entity.Name))
            {
                return new ObjResult { Msg = "供应商名称不能为空！", Status = 0 };
            }

            // Name uniqueness is enforced only when Purchase_Supplier_NameDuplicated is "1".
            if (SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_NameDuplicated", Sess.User.OrganNo).Value == "1")
            {
                if (SupplierBiz.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name.Trim())))
                {
                    return new ObjResult { Msg = "供应商名称已经存在！", Status = 0 };
                }
            }

            // Settle flag "1" requires positive SettleDays and flag "2" requires a positive
            // SettleDay; any other flag requires neither.
            if (entity.SettleFlag == "1")
            {
                if (entity.SettleDays <= 0)
                {
                    return new ObjResult { Msg = "必须指定大于0的结算天数！", Status = 0 };
                }
            }
            if (entity.SettleFlag == "2")
            {
                if (entity.SettleDay <= 0)
                {
                    return new ObjResult { Msg = "必须指定结账日！", Status = 0 };
                }
            }

            // The limit counts characters, so 19 characters of any kind fail.
            if (!string.IsNullOrEmpty(entity.Linkman) && entity.Linkman.Length > 18)
            {
                return new ObjResult { Msg = "联系人长度不能超过18位字符(9个汉字)。", Status = 0 };
            }

            // The phone is checked only for length: any 0 to 16 characters pass, including
            // letters.
            String ReVal = @"^.{0,16}$";

            if (!string.IsNullOrEmpty(entity.Tel) && !System.Text.RegularExpressions.Regex.IsMatch(entity.Tel, ReVal))
            {
                return new ObjResult { Msg = "联系电话请输入真实电话号码。", Status = 0 };
            }
            // Fax must be digits only, up to 18 of them.
            ReVal = @"^\d{0,18}$";
            if (!string.IsNullOrEmpty(entity.Fax) && !System.Text.RegularExpressions.Regex.IsMatch(entity.Fax, ReVal))
            {
                return new ObjResult { Msg = "传真请输入0-18位以内有效数字。", Status = 0 };
            }

            // This pattern has no anchors, so it matches when any part of the text looks like an
            // address.
            ReVal = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            if (!string.IsNullOrEmpty(entity.Email) && !System.Text.RegularExpressions.Regex.IsMatch(entity.Email, ReVal))
            {
                return new ObjResult { Msg = "电子邮件请输入正确的电子邮件地址。", Status = 0 };
            }

            // Mobile must be digits only, up to 11 of them, so "+8613800000000" fails because of
            // the "+" and its length.
            ReVal = @"^\d{0,11}$";
            if (!string.IsNullOrEmpty(entity.Mobile) && !System.Text.RegularExpressions.Regex.IsMatch(entity.Mobile, ReVal))
            {
                return new ObjResult { Msg = "手机号码请输入真实手机号码。", Status = 0 };
            }

            return new ObjResult { Msg = "", Status = 1 };
        }
        protected override void OnSaveEntity(Model.Supplier entity)
        {
            if (entity.IsNewEntity)
            {
                //新增
                //又没有供应商名字，又没有助记符的时候，用供应商名字汉字转换，生成助记符
                if (BaseUtil.VarToStr(entity.MnemonicCode) == "")
                {
                    string MnemonicCode = ChineseConvertor.GetChineseSpell(BaseUtil.VarToStr(entity.Name));
                    if (MnemonicCode.Length > 10)
                    {
                        MnemonicCode = MnemonicCode.Substring(0, 10);
                    }
                    entity.MnemonicCode = MnemonicCode;
                }

                //最后修改的人和日期
                entity.OperId = Sess.User.ID;
                entity.OperDate = Convert.ToDateTime(DateUtil.FormatDate(DateTime.Now));

                //保存前，如果没有供应商的增值属性,插入
                if (CustomPropertyBiz.Proxy.GetPurchaseProInfo(entity.Id).Rows.Count == 0)
                {
                    CustomPropertyBiz.Proxy.InsertPurchaseProInfo(entity.Id);
                }
            }
            else
            {
                //编辑 如果经营方式改变，那么相关商品的经营方式也要更新
                var supplier = SupplierBiz.Proxy.Load(entity.Id);
                if (supplier != null && entity.SellWay != supplier.SellWay)
                {
                    ItemBiz.Proxy.UpdateItemSellWay(entity.Id, entity.SellWay);
                }
            }

            //最后修改的人和日期
            entity.ModifyOper = Sess.User.ID;
            entity.ModifyDate = Convert.ToDateTime(DateUtil.FormatDate(DateTime.Now));

            //供应商的增值属性
            CustomPropertyBiz.Proxy.UpdatePurchaseProInfo(entity.Id, entity.CustomerProData);

            if (!string.IsNullOrEmpty(entity.SupplierBranchRelationBranchIds))
            {
                // Duplicates are removed, so "B1;B2;B1" becomes B1 and B2. An empty string instead
                // deletes all relations for the supplier.
                var branchIdList = entity.SupplierBranchRelationBranchIds.Split(';').Distinct().ToList();
                SupplierBranchRelationBiz.Proxy.CheckSupplierBranchRelationAndInsert(entity.Id, branchIdList);
            }
            else
            {
                SupplierBranchRelationBiz.Proxy.DeleteAllSupplierBranchRelationBySupplierId(entity.Id);
            }
        }

        [System.Web.Http.HttpGet]
        public ObjResult CheckChangeSellWay(string sellWay, string id)
        {
            // An empty id, or the text "undefined" in any letter case, skips the checks and
            // returns Status 1.
            if (!string.IsNullOrEmpty(id) && id.ToLower() != "undefined")
            {
                var dbSupplier = SupplierBiz.Proxy.Load(id);
                if (dbSupplier != null && sellWay != dbSupplier.SellWay)
                {
                    // The check on the target sell way depends on its value: "A" checks allied
                    // accounts, "B" checks supplier accounts and "C" checks agent accounts. A
                    // supplier currently on "C" is also checked for unsettled agent accounts. For
                    // example, switching from C to A runs both the allied check and the agent
                    // check.
                    if (sellWay == "A")
                    {
                        if (ItemBiz.Proxy.IsExistAlliedSupplierUnSettledAccount(id))
                        {
                            return new ObjResult { Msg = "存在未结算的账款，不允许切换经营方式。", Status = 0 };
                        }
                    }
                    else if (sellWay == "B")
                    {
                        if (ItemBiz.Proxy.IsExistSupplierUnSettledAccount(id))
                        {
                            return new ObjResult { Msg = "存在未结算的账款，不允许切换经营方式。", Status = 0 };
                        }
                    }
                    else if (sellWay == "C")
                    {
                        if (ItemBiz.Proxy.IsExistSupplierUnSettledAgentAccount(id))
                        {
                            return new ObjResult { Msg = "存在未结算的账款，不允许切换经营方式。", Status = 0 };
                        }
                    }

                    if (dbSupplier.SellWay == "C")
                    {
                        if (ItemBiz.Proxy.IsExistSupplierUnSettledAgentAccount(id))
                        {
                            return new ObjResult { Msg = "存在未结算的账款，不允许切换经营方式。", Status = 0 };
                        }
                    }
                }
            }

            return new ObjResult { Msg = "", Status = 1 };
        }

        [System.Web.Http.HttpGet]
        public ObjResult supplierRegionNext(string supplierRegionId)
        {
            //是否启用自动生成编码
            SysSetting isAutoId = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId", Sess.User.OrganNo);
            //自动生成编码类型
            SysSetting isAutoId_Type = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId_Type", Sess.User.OrganNo);
            //自动生成编码长度
            SysSetting isAutoId_Length = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId_Length", Sess.User.OrganNo);
            // An Id is proposed only when auto Id is "1" and its type is "0"; otherwise the result
            // is an empty Msg with Status 1.
            if (isAutoId.Value == "1" && isAutoId_Type.Value == "0")
            {
                string maxSupplierId = "";
                int maxNum = 0;
                maxSupplierId = SupplierBiz.Proxy.GetMaxSupplierNo
                    (supplierRegionId, BaseUtil.VarToInt(isAutoId_Length.Value));
                // Only the last Length characters of the current maximum are parsed. For example,
                // with Length 4, region "01" and a maximum of "010023", the tail "0023" gives 23
                // and the result is "01" + "0024" = "010024". A shorter string is parsed whole.
                if (maxSupplierId.Length >= BaseUtil.VarToInt(isAutoId_Length.Value))
                {
                    maxSupplierId = maxSupplierId.Substring(
                        maxSupplierId.Length - BaseUtil.VarToInt(isAutoId_Length.Value),
                        BaseUtil.VarToInt(isAutoId_Length.Value));
                }
                // When there is no existing maximum, maxNum stays 0, which gives "010001" in the
                // example above. A non-numeric tail returns Status 0.
                if (maxSupplierId != "")
                {
                    if (!Int32.TryParse(maxSupplierId, out maxNum))
                    {
                        return new ObjResult { Msg = "已存在的数据不符合自动生成编码的规则！", Status = 0 };
                    }
                }
                string Id = supplierRegionId +
                    (maxNum + 1).ToString().PadLeft(BaseUtil.VarToInt(isAutoId_Length.Value), '0');
                // The new Id is returned in Msg.
                return new ObjResult { Msg = "" + Id, Status = 1 };
            }
            return new ObjResult { Msg = "", Status = 1 };
        }

        /// <summary>
        /// 供应商名字
        /// </summary>
        [System.Web.Http.HttpGet]
        public object GetSupById(string id)
        {
            var SupName = SupplierBiz.Proxy.Load(id).Name;
            return new
            {
                SupName = SupName
            };
        }

        /// <summary>
        /// 根据打开方式，采购供应商要换成从扩展属性类型来查询
        /// </summary>
        public string GetCustomerProInfo(string id, bool isNew)
        {
            // dt holds one row per property definition, with Id and Value columns.
            DataTable dt = CustomPropertyBiz.Proxy.GetTableInfo("PurchaseProInfo");
            if (!isNew)
            {
                //编辑时，查看是否有此登记供应商的增加属性,没有则插入默认的
                DataTable supplierProps = CustomPropertyBiz.Proxy.GetPurchaseProInfo(id);
                int rowsCount = supplierProps.Rows.Count;
                if (rowsCount == 0)
                {
                    // When no stored row exists, a default row is inserted, but the values are set
                    // to "" instead of being read back.
                    CustomPropertyBiz.Proxy.InsertPurchaseProInfo(id);
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (rowsCount > 0)
                    {
                        string columnID = dt.Rows[i]["Id"].ToString();
                        // Each definition's Id names the column in the supplier's stored row that
                        // holds its value.
                        string columnValue = supplierProps.Rows[0][columnID].ToString();
                        dt.Rows[i]["Value"] = columnValue;
                    }
                    else
                    {
                        dt.Rows[i]["Value"] = "";
                    }
                }
            }
            // The table is returned as a JSON string, which is assigned to CustomerProData.
            return JsonConvert.SerializeObject(dt);
        }

        /// <summary>
        /// 供应商参与商品管理
        /// </summary>
        public string GetSupFlag()
        {
            // This returns the raw Purchase_Manage_ItemSup setting value for the user's
            // organisation.
            return SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", user.OrganNo).Value;
        }
    }
}
