/*
 * Drives a tree-style maintenance page for branch regions, where a region's code is its parent's
 * code plus a fixed-length segment read from system settings. Tree rows come from the business
 * proxy: root rows have an empty ParentId and children are listed per parent id. New entities get
 * a suggested parent and code from ExecAutoRegionNo. Saves and deletes pass the validation hooks,
 * which report failure as Status 0 with a message and success as Status 1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Base
{
    public class BranchRegionController : TreePageController<BranchRegion>
    {
        /// <summary>
        /// Cached segment length; zero means the setting has not been loaded yet.
        /// </summary>
        private int _levelLength = 0;
        /// <summary>
        /// 功能编码
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0101";
        }

        public override System.Data.DataTable GetTreeData(object obj)
        {
            return EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.ListForTree(" AND isnull(A.ParentId,'') ='' ");
        }

        public override System.Data.DataTable GetTreeData(string id)
        {
            // Single quotes are doubled so the id stays inside the SQL literal; the extra
            // condition keeps a row whose ParentId equals its own Id from being listed as its own
            // child.
            string strWhere = string.Format(" AND A.ParentId ='{0}' AND A.ID<>'{0}' ", (id ?? "").Replace("'", "''"));
            return EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.ListForTree(strWhere);
        }
        protected override string OnTreeFilter(object obj)
        {
            string strSql = "";
            // Only an "Id" entry produces a clause, matching that region plus every id the
            // database function returns for it; with no "Id" the filter is an empty string.
            foreach (var filterEntry in (JObject)obj)
            {
                if (filterEntry.Key == "Id")
                {
                    strSql = " and (a.id in(select * from dbo.Bi_Fn_Get_ChildRegion(" + ZalvoRa.Core.SqlUtil.GetSQLValue(filterEntry.Value) + ")) or a.Id=" + ZalvoRa.Core.SqlUtil.GetSQLValue(filterEntry.Value) + ")";
                }
            }
            return strSql;
        }
        /// <summary>
        /// 新增时的验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(BranchRegion entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            // New codes must add exactly one segment, e.g. with levelLength 2 a child of "01"
            // needs a 4-character Id and a root needs 2.
            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrEmpty(entity.ParentId.VarToStr()))
                {
                    if (entity.Id.VarToStr().Length != levelLength + entity.ParentId.VarToStr().Length)
                    {
                        result.Msg = "机构区域编码每级编码位数为：" + levelLength + "位";
                        return result;
                    }
                }
                else if (entity.Id.VarToStr().Length != levelLength)
                {
                    result.Msg = "机构区域编码每级编码位数为：" + levelLength + "位";
                    return result;
                }

                if (EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "编码已存在，请更换";
                    return result;
                }
            }
            else
            {
                // On edit, the chosen parent is loaded and rejected if its own parent is this
                // region, which would make two regions each other's parent.
                BranchRegion br = EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.SearchById(entity.ParentId.VarToStr());
                if (br != null)
                {
                    if (br.ParentId == entity.Id)
                    {
                        result.Msg = "该区域上级编码不能为：" + entity.ParentId;
                        return result;
                    }
                }
            }

            // Name uniqueness is checked for both new and edited entities, passing the Id and
            // ParentId along with the name.
            if (EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.IsExistName(entity.Id, entity.Name.VarToStr(), entity.ParentId.VarToStr()))
            {
                result.Msg = "同区域名称已经存在！";
                return result;
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 删除前的验证
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            string errorInfo;
            if (!EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.CheckDelete(id, out errorInfo))
            {
                result.Msg = errorInfo;
                return result;
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 执行新增
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(BranchRegion entity)
        {
            // Defaults apply only when the request carries a parent id and that parent is
            // shallower than the deepest allowed level, e.g. 3 levels × 2 = 6, so parent "0102"
            // (length 4) gets a child but a 6-character parent leaves the entity unchanged.
            string parentId = ExtSessions.Request(this).ParentId;
            if (parentId != null)
            {
                int maxlevels = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_BranchRegion_Levels").Value.VarToInt();//获得机构类型所支持的层级数量(意思下设多少层)
                if (parentId.Length < maxlevels * levelLength)
                {
                    entity.ParentId = parentId;
                    entity.PName = EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.Load(parentId).Name;
                    entity.Id = ExecAutoRegionNo(parentId);
                }
            }
        }


        /// <summary>
        /// 获得机构类型编号
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public string ExecAutoRegionNo(string parentId)
        {
            if (!string.IsNullOrEmpty(parentId))
            {
                string rId = "";
                // Each pass appends the loop counter, giving candidates "1", "12", "123" and so
                // on; the first candidate not found as an Id makes the method return the proxy's
                // GetMaxId result for the parent and segment length.
                for (int i = 1; i < 100; i++)
                {
                    rId += i.ToString();
                    if (!EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.IsExistId(rId))
                    {
                        return EntityBiz<BranchRegionBiz, BranchRegion>.Proxy.GetMaxId(parentId, levelLength);
                    }
                }
                if (rId.Substring(0, levelLength) != parentId)
                {
                    rId = parentId;
                }
                return rId;
            }
            return "";
        }
        /// <summary>
        /// 获得机构类型编号
        /// </summary>
        /// <param name="parentId">父机构类型编号</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public ObjResult BranchRegionPickNext(string parentId)
        {
            // The computed code is returned in Msg; an empty parentId yields an empty string.
            string rId = ExecAutoRegionNo(parentId);
            return new ObjResult { Msg = rId, Status = 1 };
        }

        public int levelLength
        {
            get
            {
                // The lazy load means a stored setting of 0 is read again on every access.
                if (_levelLength == 0)
                {
                    _levelLength = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_BranchRegion_LevelLength").Value.VarToInt();//获得设置每级机构类型的编号长度
                }
                return _levelLength;
            }
        }
    }
}
