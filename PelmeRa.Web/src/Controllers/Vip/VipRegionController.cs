/*
 * Serves the member region tree, whose codes are hierarchical: a child's Id is its parent's Id
 * plus one segment of levelLength characters, with up to levels segments. Both settings are read
 * lazily from system settings and cached per controller instance. Tree loading fetches roots
 * first, then the children of one node. Validation checks code length and uniqueness for new
 * entries and a parent loop for edits. New entries get their parent, parent name and next free
 * code prefilled by ExecAutoRegionNo.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipRegionController : PelmeRa.Web.Controllers.Page.TreePageController<PelmeRa.Model.VipRegion>
    {
        protected override string GetFuncId()
        {
            return "0603";
        }

        #region 树实现
        public override DataTable GetTreeData(object obj)
        {
            // Roots are the rows whose ParentId is null or empty.
            return VipRegionBiz.Proxy.ListForTree(" AND isnull(A.ParentId,'') ='' ");
        }

        public override DataTable GetTreeData(string id)
        {
            // Single quotes are doubled so the id stays inside the SQL literal; a row whose Id
            // equals its ParentId is excluded so it cannot list itself as its own child.
            string filter = string.Format(" AND A.ParentId ='{0}' AND A.ID<>'{0}' ", (id ?? "").Replace("'", "''"));
            return VipRegionBiz.Proxy.ListForTree(filter);
        }
        #endregion

        #region Get方法

        [HttpGet]
        public bool IsExisted(string Id)
        {
            return VipRegionBiz.Proxy.IsExistId(Id);
        }

        /// <summary>
        /// 验证传入实体参数正确性
        /// </summary>
        protected override ObjResult OnValidate(VipRegion entity)
        {
            ObjResult objResult = new ObjResult();
            // Starts as Fail so every early return reports failure; only the end of the method
            // sets Success.
            objResult.Status = (int)ResultType.Fail;

            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrEmpty(BaseUtil.VarToStr(entity.ParentId)))
                {
                    // Example: with levelLength 2 and parent "01", the new Id must be exactly 4
                    // characters long.
                    if (BaseUtil.VarToStr(entity.Id).Length != levelLength + BaseUtil.VarToStr(entity.ParentId).Length)
                    {
                        objResult.Msg = "会员区域编码每级编码位数为：" + levelLength + "位";
                        return objResult;
                    }
                }
                else
                {
                    if (BaseUtil.VarToStr(entity.Id).Length != levelLength)
                    {
                        objResult.Msg = "会员区域编码每级编码位数为：" + levelLength + "位";
                        return objResult;
                    }
                }

                if (VipRegionBiz.Proxy.IsExistId(BaseUtil.VarToStr(entity.Id)))
                {
                    objResult.Msg = "会员区域编码已经存在！";
                    return objResult;
                }
            }
            else
            {
                // On edit, loads the chosen parent; if that parent's own parent is this entity,
                // the pair would form a loop. Only this direct two-node loop is checked.
                VipRegion Modge = VipRegionBiz.Proxy.SearchById(BaseUtil.VarToStr(entity.ParentId));
                if (Modge != null && Modge.ParentId == entity.Id)
                {
                    objResult.Msg = "该会员区域上级编码不能为：" + entity.ParentId;
                    return objResult;
                }
            }
            objResult.Status = (int)ResultType.Success;
            return objResult;
        }

        protected override void OnNewEntity(VipRegion entity)
        {
            string parentid = this.Request().ParentId;
            // Prefills only when the parent is shorter than the deepest code. Example: levels 3
            // and levelLength 2 give a limit of 6, so parent "0101" qualifies but "010101" does
            // not.
            if (parentid != null && parentid.Length < levels * levelLength)
            {
                entity.ParentId = parentid;
                entity.PName = VipRegionBiz.Proxy.Load(parentid).Name;
                entity.Id = ExecAutoRegionNo(parentid);
            }
        }

        public string sqlNo = "";
        private int _levelLength = 0;
        private int _levels = 0;
        public int levelLength
        {
            get
            {
                // Zero means not yet loaded, so a setting that converts to 0 is read again on each
                // access.
                if (this._levelLength == 0)
                {
                    this._levelLength = BaseUtil.VarToInt(SysSettingBiz.Proxy.Load("Vip_VipRegion_LevelLength").Value);
                    return this._levelLength;
                }
                else
                {
                    return this._levelLength;
                }
            }
        }

        public int levels
        {
            get
            {
                if (this._levels == 0)
                {
                    this._levels = BaseUtil.VarToInt(SysSettingBiz.Proxy.Load("Vip_VipRegion_Levels").Value);
                    return this._levels;
                }
                else
                {
                    return this._levels;
                }
            }
        }

        protected override string OnTreeFilter(object obj)
        {
            string sqlFilter = "";
            foreach (KeyValuePair<string, JToken> jp in (JObject)obj)
            {
                if (jp.Key == "Id")
                {
                    // Restricts the tree to the given node and every descendant returned by the
                    // database function; if several "Id" keys were present, the last one would
                    // win.
                    sqlFilter = " and (a.id in(select * from dbo.Bi_Fn_Get_ChildVipRegion(" + SqlUtil.GetSQLValue(jp.Value) + ")) or a.Id=" + SqlUtil.GetSQLValue(jp.Value) + ")";
                }

            }
            return sqlFilter;
        }

        [HttpGet]
        public ObjResult VipRegionPickNext(string parentId)
        {
            string id = ExecAutoRegionNo(parentId);
            // The generated code is returned in Msg.
            return new ObjResult { Msg = id, Status = (int)ResultType.Success };
        }

        //自动获取下一个可用会员区域编码
        public string ExecAutoRegionNo(string parentId)
        {
            if (!string.IsNullOrEmpty(parentId))
            {
                string id = "";
                // Tries sequences 1 to 99 in order and stops at the first code not yet in use.
                // Example: parent "01", levelLength 2, with "0101" taken, gives "0102".
                for (int sequence = 1; sequence < 100; sequence++)
                {
                    id = parentId + sequence.ToString().PadLeft(levelLength, '0');
                    if (!VipRegionBiz.Proxy.IsExistId(BaseUtil.VarToStr(id)))
                    {
                        break;
                    }
                }
                if (!id.StartsWith(parentId, StringComparison.Ordinal))
                {
                    id = parentId;
                }
                return id;
            }
            // A null or empty parent yields an empty string, so no code is generated for root
            // entries.
            return "";
        }
        #endregion
    }
}
