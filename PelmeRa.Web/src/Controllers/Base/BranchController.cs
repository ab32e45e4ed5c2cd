/*
 * Backs a tree-plus-list maintenance page for branch records. Tree and list queries build SQL
 * filter fragments from the current operator's property and grant flags, then hand them to the
 * branch business proxy. When a record is opened, OnNewEntity or OnLoadEntity fill in defaults and
 * custom-property values, and OnLoadPage adds dictionary rows, surrounding branches and item
 * lists. OnSaveEntity normalizes fields and rewrites the related tables, and OnSaveAfter updates
 * child records and store info. Request times gain a colon on load and lose it on save, so those
 * two steps must stay symmetric.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// Tree page controller for Branch entities; shared state is the inherited user and Sess.User,
    /// which every filter here reads.
    /// </summary>
    public class BranchController : TreePageController<Branch>
    {
        /// <summary>
        /// 取得功能ID
        /// </summary>
        protected override string GetFuncId()
        {
            return "0102";
        }

        /// <summary>
        /// 左侧树查询
        /// </summary>
        public override DataTable GetTreeData(dynamic obj)
        {
            // The default tree shows only branches whose Property is '0'.
            string sqlFilter = " AND A.Property='0' ";
            // Operators whose own branch property is not '0' and who lack the super-grant flag get
            // their granted branches instead of the default filter.
            if (user.OperBranchProperty != "0" && user.SuperGrantFlag != "1")
            {
                // The NOT EXISTS clause drops any granted branch whose parent is also granted to
                // the same operator, so the tree roots are the topmost granted branches. Example:
                // if A and its child B are both granted, only A is returned here.
                sqlFilter = String.Format(" AND A.Id IN ( SELECT b.Id FROM OperatorBranchGrant a inner join Branch b on 1=1 and a.OperId = '{0}' and b.Id = a.BranchId and NOT EXISTS (select BranchId from OperatorBranchGrant where OperId = '{0}' and b.ParentId = BranchId))", user.ID);
            }
            //加盟商和终端，只能查询自身及下级机构
            if (user.OperBranchProperty == "6" || user.OperBranchProperty == "8")
            {
                // Property 6 or 8 already differs from '0', so without the super-grant flag the
                // grant filter above is in place and this clause narrows it further.
                if (user.SuperGrantFlag != "1" && user.ParticularGrantFlag != "1")
                {
                    sqlFilter += " AND A.Property IN ('6','8')";
                }
            }
            return EntityBiz<BranchBiz, Branch>.Proxy.ListForTree2(sqlFilter);
        }

        /// <summary>
        /// 左侧树查询
        /// </summary>
        public override DataTable GetTreeData(string id)
        {
            // Doubling single quotes keeps the id inside its quoted SQL literal; a null id formats
            // as an empty string below.
            string safeId = id == null ? null : id.Replace("'", "''");
            // Selects the direct children of id, and A.ID<>id keeps a row that is its own parent
            // from showing up as its own child.
            string sqlFilter = string.Format(" AND A.ParentId ='{0}' AND A.ID<>'{0}' ", safeId);
            if (user.OperBranchProperty != "0" && user.SuperGrantFlag != "1")
            {
                // Same child filter, also limited to branches granted to the operator; unlike the
                // other overload, no pruning of nested grants is applied here.
                sqlFilter = string.Format(" AND A.ParentId ='{0}' AND A.ID<>'{0}'  AND A.Id IN (SELECT distinct Branch.id FROM OperatorBranchGrant,Branch WHERE OperatorBranchGrant.OperId = '{1}' and Branch.Id = OperatorBranchGrant.BranchId)", safeId, user.ID);
            }
            return EntityBiz<BranchBiz, Branch>.Proxy.ListForTree2(sqlFilter);
        }

        /// <summary>
        /// 左侧树查询过滤
        /// </summary>
        protected override string OnTreeFilter(dynamic obj)
        {
            string sqlFilter = "";
            // The dynamic argument is cast to JObject, so any other JSON shape throws
            // InvalidCastException.
            foreach (KeyValuePair<string, JToken> key in (JObject)obj)
            {
                if (key.Key == "Id")
                {
                    string value = key.Value == null ? "" : key.Value.ToString().Replace("'", "''");
                    // Matches the selected node itself or its direct children; if no Id key is
                    // present the filter stays empty.
                    sqlFilter = string.Format(" and( a.ParentId='{0}' or a.Id='{0}' ) ", value);
                }
            }

            return sqlFilter;
        }

        /// <summary>
        /// 窗体初始加载
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                PropertyArray = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("Property", "1=1"),  //机构类型
            };
        }

        /// <summary>
        /// 窗体初始加载
        /// </summary>
        protected override object OnLoadPage(Branch entity)
        {
            var PropertyArray = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("Property", "1=1");
            if (entity.IsNewEntity)
            {
                // If a Property '0' branch already exists, the '0' option is removed from the
                // choices for a new record. Select(...)[0] assumes the dictionary holds a row with
                // id '0'.
                if ((EntityBiz<BranchBiz, Branch>.Proxy.SearchByParams(new EntityParams { SqlFilter = " a.Property='0' " })) != null)
                {
                    PropertyArray.Rows.Remove(PropertyArray.Select("id='0'")[0]);
                }
            }

            if (string.IsNullOrEmpty(entity.BranchDutyTime))
            {
                entity.BranchDutyTime = "6:00";
            }

            // New entities get empty tables, so the page always receives a table object for both
            // lists.
            DataTable aroundBranch = new DataTable();
            //周边机构
            if (!entity.IsNewEntity)
            {
                aroundBranch = EntityBiz<AroundBranchSettingBiz, AroundBranchSetting>.Proxy.ListAll(entity.Id.Trim());
            }

            DataTable ysItemArray = new DataTable();
            if (!entity.IsNewEntity)
            {
                ysItemArray = EntityBiz<BranchBiz, Branch>.Proxy.GetYouShuItem(entity.Id.Trim());
            }

            // Both system settings are read on every page load; only the string "1" turns a flag
            // on.
            string openYs = BaseUtil.VarToStr(EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Retail_OpenYs").Value);
            bool OpenYs = (openYs == "1");

            string enquiryRequest = BaseUtil.VarToStr(EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Delivery_EnquiryRequest_ItemStore").Value);
            bool EnquiryRequestFlag = (enquiryRequest == "1");

            return new
            {
                PropertyArray = PropertyArray,
                AroundBranch = aroundBranch,
                YsItemArray = ysItemArray,
                OpenYs = OpenYs,
                EnquiryRequestFlag = EnquiryRequestFlag
            };
        }

        /// <summary>
        /// Helper Method
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            var p = base.GetLoadPower();
            // When the operator's own branch has Property "8", insert, update and delete are all
            // turned off, whatever the base class granted.
            if (EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchId).Property == "8")
            {
                p.CanInsert = false;
                p.CanUpdate = false;
                p.CanDelete = false;
            }
            return p;
        }

        /// <summary>
        /// 新增实体对象
        /// </summary>
        protected override void OnNewEntity(Branch entity)
        {
            EntityParams ep = new EntityParams();
            // The same name filter is reused for branch classes and regions; the first matching
            // row of each becomes the default.
            ep.SqlFilter = "a.Name like '%缺省%'";
            var brachClsList = EntityBiz<BranchClsBiz, BranchCls>.Proxy.ListByParams(ep);
            if (brachClsList != null && brachClsList.Count > 0)
            {
                entity.BranchClsId = brachClsList.First().Id;
                entity.BranchClsName = brachClsList.First().Name;
            }
            var branchRegionList = EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.ListByParams(ep);
            if (branchRegionList != null && branchRegionList.Count > 0)
            {
                entity.BranchRegion = branchRegionList.First().Id;
                entity.BranchRegionName = branchRegionList.First().Name;
            }
            entity.PriceType = "1";
            entity.Other2 = "3";
            entity.BranchDutyTime = "6:00";
            entity.RoundFlag = "5";
            // For a new entity, GetCustomerProInfo returns the property definitions without
            // reading any stored values.
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);
        }

        /// <summary>
        /// 装载了对象实体之后
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(Branch entity)
        {
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);
            if (!entity.IsNewEntity)
            {
                if (BaseUtil.VarToStr(entity.RequestBeginTime) != "")
                    entity.RequestBeginTime = entity.RequestBeginTime.Insert(entity.RequestBeginTime.Length - 2, ":");

                if (BaseUtil.VarToStr(entity.RequestEndTime) != "")
                    entity.RequestEndTime = entity.RequestEndTime.Insert(entity.RequestEndTime.Length - 2, ":");
            }
            // The base hook runs after the time fields are reformatted, so it sees the display
            // form.
            base.OnLoadEntity(entity);
        }

        /// <summary>
        /// 保存实体对象之前
        /// </summary>
        protected override void OnSaveEntity(Branch entity)
        {
            if (entity.POSFlag)
            {
                // The test is on the storage name, but the storage id is what gets set: to the
                // branch's own id.
                if (String.IsNullOrEmpty(entity.DefaultPOSStorageName))
                    entity.DefaultPOSStorage = entity.Id;
                if (String.IsNullOrEmpty(entity.PosPrintTemplate))
                    entity.PosPrintTemplate = "4";
            }
            if (entity.IsNewEntity)
            {
                // getSystemId supplies the current value; BuildSystemId adds one and pads it.
                string id = EntityBiz<BranchBiz, Branch>.Proxy.getSystemId();
                entity.SystemId = BuildSystemId(id);

                //维护customerPro表
                if (EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.GetBranchProInfo(entity.Id).Rows.Count == 0)
                {
                    EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.InsertBranchProInfo(entity.Id);
                }
            }

            if (!entity.DutyTimeFlag)
            {
                entity.BranchDutyTime = "6:00";
            }

            if (entity.Property == "1")
                entity.DeliveryFlag = true;

            if (String.IsNullOrEmpty(entity.PosPrintTemplate))
                entity.PosPrintTemplate = "4";

            // A blank mnemonic code is derived from the Chinese spelling of the name.
            if (String.IsNullOrEmpty(entity.MnemonicCode))
                entity.MnemonicCode = ChineseConvertor.GetChineseSpell(entity.Name);

            if (entity.Property.Equals("9"))
            {
                // Property "9" branches inherit DeliveryPriceFlag from their parent; with an empty
                // ParentId they get "3".
                if (entity.ParentId != "")
                {
                    var branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(entity.ParentId);
                    entity.DeliveryPriceFlag = branch.DeliveryPriceFlag;
                }
                else
                {
                    entity.DeliveryPriceFlag = "3";
                }
            }
            //维护customerPro表
            EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.UpdateBranchProInfo(entity.Id, entity.CustomerProData);

            if ((!string.IsNullOrEmpty(entity.RequestBeginTime))
                && (!string.IsNullOrEmpty(entity.RequestEndTime)))
            {
                // Strips colons to undo OnLoadEntity: "08:30" is stored as "0830". This only
                // happens when both times are present.
                entity.RequestBeginTime = entity.RequestBeginTime.Replace(":", "");
                entity.RequestEndTime = entity.RequestEndTime.Replace(":", "");
            }

            // AroundBranchList is parsed as a JSON array of rows. Existing settings are deleted
            // first and each row is reinserted, so a save replaces the whole set; null data leaves
            // none.
            var data = JsonConvert.DeserializeObject<DataTable>(entity.AroundBranchList.ToString());
            //初始化保存机构周边机构
            EntityBiz<AroundBranchSettingBiz, AroundBranchSetting>.Proxy.DeleteAroundBranchSetting(entity.Id);
            if (data != null)
            {
                foreach (DataRow aroundRow in data.Rows)
                {
                    AroundBranchSetting setting = new AroundBranchSetting();
                    setting.BranchId = entity.Id;
                    setting.AroundBranchId = aroundRow["AroundBranchId"].ToString();
                    EntityBiz<AroundBranchSettingBiz, AroundBranchSetting>.Proxy.AroundBranchInsert(setting.BranchId, setting.AroundBranchId);
                }
            }

            var ysItemTable = JsonConvert.DeserializeObject<DataTable>(entity.YsItemList.ToString());
            //初始化保存机构易速云商品
            string itemIdstr = string.Join(",", ysItemTable.AsEnumerable().Select(dr => dr["ItemId"]).ToArray());
            EntityBiz<BranchBiz, Branch>.Proxy.SaveYouShuItem(entity.Id, itemIdstr);
        }

        /// <summary>
        /// 保存实体对象之后
        /// </summary>
        protected override void OnSaveAfter(Branch entity)
        {
            // Runs after the entity is saved, passing the saved entity to the child update and its
            // id and name to AuthUtil.
            EntityBiz<BranchBiz, Branch>.Proxy.UpdateChildInfo(entity);
            AuthUtil.SaveStoreInfo(entity.Id, entity.Name);
        }

        /// <summary>
        /// 保存校验
        /// </summary>
        protected override PelmeRa.Web.Models.ObjResult OnValidate(Branch entity)
        {
            ObjResult result = new ObjResult();
            // Status 0 means rejected. Each rule returns at its first failure, and only reaching
            // the end sets Status to 1.
            result.Status = 0;
            // Id uniqueness is checked only for new records; the name check below runs on every
            // save and is given the Id as well.
            if (entity.IsNewEntity && EntityBiz<BranchBiz, Branch>.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "机构编码已经存在！";
                return result;
            }

            if (EntityBiz<BranchBiz, Branch>.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "机构名称已经存在！";
                return result;
            }
            if (BaseUtil.VarToStr(entity.Property) == "8" || BaseUtil.VarToStr(entity.Property) == "6")//核算方式二中加盟商和终端，加盟等级不能为空
            {
                // For Property 6 or 8, PriceType "0" requires a LeagueId other than the empty
                // string, and "1" requires a nonzero DeliveryRisingRate.
                if (entity.PriceType == "0" && entity.LeagueId == "")
                {
                    result.Msg = "加盟等级不能为空！";
                    return result;
                }
                else if (entity.PriceType == "1" && BaseUtil.Dequal(entity.DeliveryRisingRate, 0))
                {
                    result.Msg = "价格浮动比例不能为空！";
                    return result;
                }
            }
            if (!entity.DeliveryFlag)
            {
                // Without the delivery flag, every property except "9" needs a delivery branch.
                // Every property except "0" must not name itself as its delivery branch.
                if (BaseUtil.VarToStr(entity.Property) != "9" && entity.DeliveryBranchId == null)
                {
                    result.Msg = "配送中心不能为空！";
                    return result;
                }
                if (BaseUtil.VarToStr(entity.Property) != "0" && entity.Id == entity.DeliveryBranchId)
                {
                    result.Msg = "机构编码和配送中心不能相同！";
                    return result;
                }
            }
            if (entity.DeliveryFlag && !(entity.InOutStockFlag ))
            {
                result.Msg = "具有配送功能必须选择允许出入库！";
                return result;
            }

            //无效的机构如果有未完成的单据，则不允许设置“无效”
            if (!entity.UseFlag)
            {
                string msg = "";
                // CheckSheetStatus returns 1 with a message when the branch can't be set invalid.
                if (EntityBiz<BranchBiz, Branch>.Proxy.CheckSheetStatus(entity.Id, out msg) == 1)
                {
                    result.Msg = msg;
                    return result;
                }
            }
            //验证 要货时间段输入合法性
            //1.同时填写开始时间和结束时间，或都不填写
            if (((!String.IsNullOrEmpty(entity.RequestBeginTime))
                && (String.IsNullOrEmpty(entity.RequestEndTime)))
                || ((String.IsNullOrEmpty(entity.RequestBeginTime))
                && (!String.IsNullOrEmpty(entity.RequestEndTime))))
            {
                result.Msg = "请同时维护要货开始时间和要货结束时间。";
                return result;
            }
            //2.开始时间要小于结束时间
            if ((!String.IsNullOrEmpty(entity.RequestBeginTime))
                && (!String.IsNullOrEmpty(entity.RequestEndTime)))
            {
                // Values over five characters are rejected: "08:30" passes and "008:30" fails.
                if (entity.RequestBeginTime.Length > 5)
                {
                    result.Msg = "要货开始时间格式异常。";
                    return result;
                }
                if (entity.RequestEndTime.Length > 5)
                {
                    result.Msg = "要货结束时间格式异常。";
                    return result;
                }

                // Only the time of day is compared, and equal begin and end times pass.
                TimeSpan beginTime = DateTime.Parse(entity.RequestBeginTime).TimeOfDay;
                TimeSpan endTime = DateTime.Parse(entity.RequestEndTime).TimeOfDay;

                if (beginTime > endTime)
                {
                    result.Msg = "要货开始时间不能大于要货结束时间。";
                    return result;
                }
            }

            result.Status = 1;     //验证通过
            return result;
        }

        /// <summary>
        /// 删除校验
        /// </summary>
        protected override PelmeRa.Web.Models.ObjResult OnDeleteValidate(string id)
        {
            // Status stays 0 unless CheckDelete approves, in which case its message is ignored.
            var result = new PelmeRa.Web.Models.ObjResult() { Status = 0, Msg = "" };
            string outmsg = "";
            //判定是否能够删除
            if (!EntityBiz<BranchBiz, Branch>.Proxy.CheckDelete(id, out outmsg))
            {
                result.Msg = outmsg;
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// SQL过滤
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " lets every helper append its clause with a leading "and".
            string strFilter = " 1=1 ";
            foreach (KeyValuePair<string, JToken> key in (JObject)obj)
            {
                if (key.Key == "PName")
                {
                    // PName filters on the name under alias p, not on the branch's own columns.
                    SqlUtil.AndQDoubleLike(ref strFilter, "p.Name", BaseUtil.VarToStr(key.Value));
                }
                else if (key.Key == "BranchRegion")
                {
                    if (!String.IsNullOrEmpty(BaseUtil.VarToStr(key.Value)))
                    {
                        string region = BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(key.Value));
                        if (region.Contains(";"))
                        {
                            // A semicolon-separated region list is split by the SQL function into
                            // an IN list, with quotes doubled so the list stays one literal.
                            strFilter += " and a.BranchRegion in (select SplitContent from  Sys_Fn_Split_By_Char('" + region.Replace("'", "''") + "',';')) ";
                        }
                        else
                        {
                            SqlUtil.AndQSame(ref strFilter, "a.BranchRegion", BaseUtil.DecodeKeyAsStr(region));
                        }
                    }
                }
                else if (IsColumnName(key.Key))
                {
                    SqlUtil.AndQDoubleLike(ref strFilter, "a." + key.Key, BaseUtil.VarToStr(key.Value));
                }
            }

            return strFilter;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        protected override object OnGetData(EntityParams pm)
        {
            string sqlFilter = String.Empty;


            if (Sess.User.OperBranchProperty != "0" && Sess.User.SuperGrantFlag != "1")
            {
                // The doubled braces put a literal {WHERE} token into the filter text.
                sqlFilter += String.Format(" AND A.Id IN (SELECT BranchId FROM OperatorBranchGrant {{WHERE}} OperId = '{0}')", Sess.User.ID);

            }

            //加盟商和终端，只能查询自身及下级机构
            if (user.OperBranchProperty == "6" || user.OperBranchProperty == "8")
            {
                if (user.SuperGrantFlag != "1" && user.ParticularGrantFlag != "1")
                {
                    sqlFilter += " AND A.Property IN ('6','8')";
                }
            }
            // The grant clauses are appended to the caller's filter, not put in its place.
            pm.SqlFilter += sqlFilter;
            return base.OnGetData(pm);
        }

        /// <summary>
        /// 判断是否为合法的列名
        /// </summary>
        private static bool IsColumnName(string name)
        {
            // "Branch_1" passes, while "a.Id", "x y" and the empty string fail.
            // char.IsLetterOrDigit also accepts non-Latin letters.
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// 构建起始编码
        /// </summary>
        private string BuildSystemId(string id)
        {
            // Pads the next number to four digits: "41" gives 42 and then "0042"; "9999" gives
            // 10000, which is returned unpadded as "10000".
            int maxCode = BaseUtil.VarToInt(id) + 1;

            if (BaseUtil.VarToStr(maxCode).Length == 1)
            {
                return "000" + BaseUtil.VarToStr(maxCode);
            }
            else if (BaseUtil.VarToStr(maxCode).Length == 2)
            {
                return "00" + BaseUtil.VarToStr(maxCode);
            }
            else if (BaseUtil.VarToStr(maxCode).Length == 3)
            {
                return "0" + BaseUtil.VarToStr(maxCode);
            }
            else
            {
                return maxCode.ToString();
            }
        }

        /// <summary>
        /// 获取门店自定义项信息
        /// </summary>
        private List<CustomProperty> GetCustomerProInfo(string id, bool isNew)
        {
            // The definitions come from the "BranchProInfo" table info; each property's Id is also
            // a column name in the stored row.
            List<CustomProperty> customerPro = EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.GetTableInfo2("BranchProInfo");
            if (!isNew)
            {
                //取数据
                DataTable result = EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.GetBranchProInfo(id);
                int j = result.Rows.Count;
                if (j == 0)
                {
                    //维护customerPro表
                    EntityBiz<CustomPropertyBiz, CustomProperty>.Proxy.InsertBranchProInfo(id);
                }
                foreach (CustomProperty property in customerPro)
                {

                    if (j > 0)
                    {
                        string columns = property.Id;
                        // Only the first row is used, indexed by the property's Id as the column
                        // name.
                        string value = result.Rows[0][columns].ToString();

                        property.Value = value;
                    }
                    else
                    {
                        property.Value = "";
                    }
                }
            }
            return customerPro;
        }

        [System.Web.Http.HttpPost]
        public dynamic QueryAllItem(dynamic obj)
        {

            string itemId = string.Empty;
            // Semicolon-separated ids become a quoted IN list: "A;B" gives a.id in ('A','B'). With
            // no id the list is ('') and matches only empty ids.
            if (obj.id != null)
                itemId = obj.id.Value.Replace("'", "''").Replace(";", "','");
            EntityParams ep = new EntityParams();
            ep.SqlFilter = String.Format("a.id in ('{0}')", itemId);
            return EntityBiz<ItemBiz, Item>.Proxy.ListByParams(ep);
        }
    }
}
