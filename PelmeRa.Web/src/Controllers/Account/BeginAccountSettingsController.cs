/*
 * Serves the tree page for opening balance settings (期初账款). Each record is keyed by a party id and
 * an AccountFlag: the messages use "0" for suppliers, "1" for customers and "2" for members. Tree
 * requests become SQL fragments with single quotes doubled: root rows, children of a node, and the
 * filter for a selected node. Search fields become a WHERE clause. The entity hooks set defaults,
 * map the stored Id to and from the party field that matches the flag, and reject invalid,
 * duplicate, referenced or already-paid records before they are saved or deleted.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Http;
using System.Web.Security;
namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// 期初账款设置控制器
    /// </summary>
    public class BeginAccountSettingsController : TreePageController<BeginAccountSettings>
    {
        /// <summary>
        /// 指定功能ID
        /// </summary>
        /// <returns>功能ID</returns>
        protected override string GetFuncId()
        {
            return "0990";
        }

        /// <summary>
        /// 获取树数据
        /// </summary>
        /// <param name="obj">参数</param>
        /// <returns>树数据</returns>
        public override DataTable GetTreeData(object obj)
        {
            // Root rows are those whose ParentId is NULL or empty, because isnull turns NULL into
            // '' before the comparison. The fragment starts with AND so ListForTree can append it
            // to its own condition.
            return EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.ListForTree(" AND isnull(t.ParentId,'') ='' ");
        }
        /// <summary>
        /// 获取树数据
        /// </summary>
        /// <param name="id">父节点ID</param>
        /// <returns>树数据</returns>
        public override DataTable GetTreeData(string id)
        {
            // Lists children of id but leaves out a row whose ID equals id, so a row that is its
            // own parent does not show under itself. A null id becomes ''. Quotes are doubled, so
            // an id of a'b becomes 'a''b'.
            string param = String.Format(" AND t.ParentId ='{0}' AND t.ID<>'{0}' ", (id ?? string.Empty).Replace("'", "''"));
            return EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.ListForTree(param);
        }
        /// <summary>
        /// 过滤树
        /// </summary>
        /// <param name="obj">参数</param>
        /// <returns>SQL参数</returns>
        protected override string OnTreeFilter(object obj)
        {
            string param = "";
            string Id = string.Empty;
            // obj must be a JObject; any other value makes the cast throw. Only the "Id" key is
            // read.
            foreach (KeyValuePair<string, JToken> item in (JObject)obj)
            {
                if (item.Key == "Id")
                {
                    Id = BaseUtil.VarToStr(item.Value) ?? string.Empty;
                }
            }
            if (!string.IsNullOrEmpty(Id))
            {
                // Ids containing "root" select a whole flag group: every "root" is removed and the
                // rest is used as the flag, so "root1" filters on AccountFlag '1'.
                if (Id.Contains("root"))
                {
                    param = " and A.AccountFlag = '" + Id.Replace("root", "").Replace("'", "''") + "'";
                }
                else
                {
                    // Other ids have the form "<id>&<flag>", and the one character after the first
                    // '&' is the flag. For example, "S001&0" gives id 'S001' and flag '0'. If
                    // there is no '&', or it is the last character, a Substring call throws
                    // ArgumentOutOfRangeException.
                    string accountFlag = Id.Substring(Id.IndexOf("&") + 1, 1);
                    Id = Id.Substring(0, Id.IndexOf("&"));
                    param = " and A.id =  '" + Id.Replace("'", "''") + "' " + "AND A.AccountFlag = '" + accountFlag.Replace("'", "''") + "'";
                }
            }
            return param;
        }
        /// <summary>
        /// SQL过滤
        /// </summary>
        /// <param name="obj">参数</param>
        /// <returns>SQL参数</returns>
        protected override string OnSqlFilter(object obj)
        {
            // " 1=1 " lets each condition that follows begin with "and".
            string param = " 1=1 ";
            if (obj != null)
            {
                foreach (KeyValuePair<string, JToken> item in (JObject)obj)
                {
                    if (item.Key == "Name")
                    {
                        // Matches the text as a substring of the Name column under alias s, c or
                        // v. Quotes are doubled, but % and _ typed by the user still act as LIKE
                        // wildcards.
                        param += string.Format("and (s.Name like '%{0}%' or c.Name like '%{0}%'  or v.Name like '%{0}%')"
                            , (BaseUtil.VarToStr(item.Value) ?? string.Empty).Replace("'", "''"));
                    }
                    else if (item.Key.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                    {
                        // The key is joined to "a." as a bare column name, so only keys made of
                        // letters, digits and underscores are used. Any other key is silently
                        // ignored.
                        SqlUtil.AndQDoubleLike(ref param, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }

                }
            }
            return param;
        }

        /// <summary>
        /// 页面加载事件
        /// </summary>
        /// <param name="entity">账户设置</param>
        /// <returns>期初账款类型及账款来源类型字典</returns>
        protected override object OnLoadPage(BeginAccountSettings entity)
        {
            //期初账款类型
            DataTable BeginAccountFlag = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("BeginAccountFlag", "1=1");
            //账款来源类型
            DataTable AccountType = EntityBiz<DictTableBiz, DictTable>.Proxy.GetAccountTypeDict();
            // The page receives both dictionary tables in one anonymous object, under the property
            // names BeginAccountFlag and AccountType.
            return new
            {
                BeginAccountFlag = BeginAccountFlag,
                AccountType = AccountType
            };
        }

        /// <summary>
        /// 初始化新账户设置
        /// </summary>
        /// <param name="entity">新账户设置</param>
        protected override void OnNewEntity(BeginAccountSettings entity)
        {
            // The first character of the request's ParentId becomes the flag, so a parent "1xyz"
            // gives "1". A null or empty ParentId defaults to "0".
            string parentId = ExtSessions.Request(this).ParentId;
            if (parentId != null && parentId.Length > 0)
            {
                entity.AccountFlag = parentId.Substring(0, 1);
            }
            else
            {
                entity.AccountFlag = "0";
            }
            
            //默认为未付款
            entity.Status = "0";
            entity.AccountType = "1";
            entity.BranchId = "";
            // Parsing the formatted string keeps only the date, so BeginDate is today at 00:00.
            entity.BeginDate = DateTime.Parse(DateTime.Today.ToString("yyyy-MM-dd"));
            //绑定为总部编码
            Branch B = EntityBiz<BranchBiz, Branch>.Proxy.Load("00");
            // Replaces the empty BranchId set above with branch "00". If Load returns null for
            // "00", this line throws.
            entity.BranchId = B.Id.VarToStr().Trim();
            entity.BranchName = B.Name.VarToStr().Trim();
        }

        /// <summary>
        /// 加载账户设置实体事件
        /// </summary>
        /// <param name="entity">账户设置实体</param>
        protected override void OnLoadEntity(BeginAccountSettings entity)
        {
            // For a saved row, Id holds the party id, so it is copied into SupId, CustId or VipId
            // according to the flag. A flag outside "0"–"2" copies nothing.
            if (entity.IsNewEntity == false)
            {
                if (entity.AccountFlag == "0")
                {
                    entity.SupId = entity.Id;
                }
                if (entity.AccountFlag == "1")
                {
                    entity.CustId = entity.Id;
                }
                if (entity.AccountFlag == "2")
                {
                    entity.VipId = entity.Id;
                }
                // DenyEdit is true when IsExistReference finds the row in use for this id, flag
                // and branch.
                entity.DenyEdit = EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistReference(entity.Id, entity.AccountFlag, entity.BranchId);

            }
        }

        /// <summary>
        /// 检查账户设置
        /// </summary>
        /// <param name="entity">账户设置</param>
        /// <returns>有效返回1，否则返回0</returns>
        protected override ObjResult OnValidate(BeginAccountSettings entity)
        {
            // The checks run in order, and the first failure returns Status 0 with its message.
            if (entity.SheetAmt < 0)
            {
                return new ObjResult { Msg = "期初金额不能小于！", Status = 0 };
            }
            if (WebUI.LenValidate(entity.Memo, 100) == false)
            {
                return new ObjResult { Msg = "备注长度不能超过100位字符（50个汉字）。", Status = 0 };
            }
            if (string.IsNullOrEmpty(entity.AccountFlag))
            {
                return new ObjResult { Msg = "账款来源不能为空！", Status = 0 };
            }
            if (string.IsNullOrEmpty(entity.BeginDate.VarToStr()))
            {
                return new ObjResult { Msg = "期初日期不能为空！", Status = 0 };
            }
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                return new ObjResult { Msg = "机构编码不能为空！", Status = 0 };
            }
            // The duplicate lookups and the flag comparisons below use the decoded BranchId and
            // AccountFlag. The empty checks above tested the raw values.
            string BranchId = entity.BranchId.DecodeKeyAsStr();
            string Flag = entity.AccountFlag.DecodeKeyAsStr().Trim();
            // For each flag, the matching party id is required. A new row is rejected if IsExistId
            // finds one for the same party, branch and flag. An edit calls IsExistOtherId, which
            // also receives the row's FlowId. A flag other than "0", "1" or "2" skips all of these
            // checks.
            if (Flag == "0")
            {
                if (string.IsNullOrEmpty(entity.SupId))
                {
                    return new ObjResult { Msg = "名称不能为空！", Status = 0 };
                }
                if (entity.IsNewEntity)
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistId(entity.SupId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此供应商已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
                else
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistOtherId(entity.FlowId.VarToStr(), entity.SupId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此供应商已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
            }
            if (Flag == "1")
            {
                if (string.IsNullOrEmpty(entity.CustId))
                {
                    return new ObjResult { Msg = "名称不能为空！", Status = 0 };
                }
                if (entity.IsNewEntity)
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistId(entity.CustId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此客户已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
                else
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistOtherId(entity.FlowId.VarToStr(), entity.CustId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此客户已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
            }
            if (Flag == "2")
            {
                if (string.IsNullOrEmpty(entity.VipId))
                {
                    return new ObjResult { Msg = "名称不能为空！", Status = 0 };
                }
                if (entity.IsNewEntity)
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistId(entity.VipId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此会员已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
                else
                {
                    if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistOtherId(entity.FlowId.VarToStr(), entity.VipId.VarToStr(), BranchId, Flag))
                    {
                        return new ObjResult { Msg = "此会员已经存在期初账款，不能重复新增。", Status = 0 };
                    }
                }
            }
            //赋值当前ID
            if (entity.IsNewEntity)
            {
                // A new row takes its Id from the raw party field. OnSaveEntity sets Id again from
                // the decoded value.
                if (Flag == "0")
                {
                    entity.Id = entity.SupId;
                }
                if (Flag == "1")
                {
                    entity.Id = entity.CustId;
                }
                if (Flag == "2")
                {
                    entity.Id = entity.VipId;
                }
            }
            // Only Status "0" passes, and only while DenyEdit is false. For example, Status "1"
            // returns the paid or partly paid message whatever DenyEdit is.
            if (entity.Status == "0")
            {
                if (entity.DenyEdit)
                {
                    return new ObjResult { Msg = "已被引用或已产生收(付)金额无法修改。", Status = 0 };
                }
            }
            else
            {
                return new ObjResult { Msg = "当前账款已付款或部分付款，不能修改和删除。", Status = 0 };
            }
            // Status 1 tells the caller the entity is valid.
            return new ObjResult { Status = 1 };
        }

        /// <summary>
        /// 删除账户设置前
        /// </summary>
        /// <param name="id">账户设置ID</param>
        protected override void OnDeleteBefore(string id)
        {
            // If no row exists for id, no check runs and nothing is thrown. Deletion is refused by
            // throwing an exception that carries the user message.
            BeginAccountSettings entity = EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.Load(id);
            if (entity != null)
            {
                if (EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>.Proxy.IsExistReference(entity.Id, entity.AccountFlag, entity.BranchId) == true)
                {
                    throw new Exception("已被引用或已产生收(付)金额无法修改。");
                }
                // The reference check runs first. After it, Status "1" or "2" is refused, and any
                // other status passes.
                if (entity.Status == "1" || entity.Status == "2")
                {
                    throw new Exception("当前账款已付款或部分付款，不能修改和删除。");
                }
            }
        }
        
        /// <summary>
        /// 保存账户设置
        /// </summary>
        /// <param name="entity">账户设置实体</param>
        protected override void OnSaveEntity(BeginAccountSettings entity)
        {
            // The Id is rebuilt only for Status "0". Any other status leaves the entity unchanged.
            if (entity.Status == "0")
            {
                string _AccountFlag = entity.AccountFlag;
                if (_AccountFlag.DecodeKeyAsStr()== "0")
                {
                    entity.Id = entity.SupId.DecodeKeyAsStr();
                }
                if (_AccountFlag.DecodeKeyAsStr() == "1")
                {
                    entity.Id = entity.CustId.DecodeKeyAsStr();
                }
                if (_AccountFlag.DecodeKeyAsStr() == "2")
                {
                    entity.Id = entity.VipId.DecodeKeyAsStr();
                    // A member row is always stored under branch "00", whatever branch was chosen.
                    entity.BranchId = "00";
                }
            }
        }

        /// <summary>
        /// Returns the id and name of the branch given in entity.BranchId, or of branch "00" when
        /// that is empty.
        /// </summary>
        [HttpPost]
        /// <summary>
        /// 获取机构编码及名称
        /// </summary>
        /// <param name="entity">账户设置实体</param>
        /// <returns>成功返回机构编码及名称，否则返回失败信息</returns>
        public object OnGetBranchId(BeginAccountSettings entity)
        {
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            // Both head-branch values are overwritten below by the loaded branch, so only the
            // loaded branch reaches the result.
            string Branchid = EntityBiz<BranchBiz, Branch>.Proxy.GetHeadBranch();
            string Branchname = EntityBiz<BranchBiz, Branch>.Proxy.GetHeadBranchName();
            // If Load returns null, reading B.Id throws before the empty check below.
            Branch B = EntityBiz<BranchBiz, Branch>.Proxy.Load((string.IsNullOrEmpty(entity.BranchId) ? "00" : entity.BranchId));
            Branchid = B.Id.VarToStr().Trim();
            Branchname = B.Name.VarToStr().Trim();
            // The two results have different shapes. On failure, only ret is returned, with Status
            // 0 and a message. On success, ret is returned as tago with Status 1 and an empty Msg,
            // next to Branchid and Branchname.
            if (string.IsNullOrEmpty(Branchid))
            {
                ret.Msg = "获取总部编号失败";
                return ret;
            }
            ret.Status = 1;
            return new { tago = ret, Branchid = Branchid, Branchname = Branchname };
        }
    }
}
