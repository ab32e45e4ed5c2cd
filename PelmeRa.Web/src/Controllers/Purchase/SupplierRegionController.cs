/*
 * Serves the supplier-region tree for function "0201" on top of TreePageController: it loads root
 * and child nodes, filters to a region and its descendants, validates saves and prefills new child
 * regions. Region ids are hierarchical codes where each level adds levelLength characters to the
 * parent's id. That length comes from a system setting and is cached per controller instance.
 * OnNewEntity and supplierRegionPickNext both get the next child id from ExecAutoRegionNo.
 */
using System.Data;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class SupplierRegionController : TreePageController<SupplierRegion>
    {
        protected override string GetFuncId()
        {
            return "0201";
        }

        public override DataTable GetTreeData(object obj)
        {
            // Root nodes are rows whose ParentId is null or empty.
            return EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.ListForTree(" AND isnull(A.ParentId,'') ='' ");
        }

        public override DataTable GetTreeData(string id)
        {
            // Children of the given id, leaving out a row that lists itself as its own parent.
            string where = string.Format(" AND A.ParentId ={0} AND A.ID<>{0} ", SqlUtil.GetSQLValue(id));
            return EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.ListForTree(where);
        }

        protected override string OnTreeFilter(object obj)
        {
            string where = "";
            // Only the "Id" key adds a condition: the region itself plus every id the SQL function
            // returns for it. Any other key is ignored, and the result is empty when there is no
            // Id.
            foreach (var item in (JObject)obj)
            {
                if (item.Key == "Id")
                {
                    where = " and (a.id in(select * from dbo.Bi_Fn_Get_ChildSupplierRegion(" + SqlUtil.GetSQLValue(item.Value) + ")) or a.Id=" + SqlUtil.GetSQLValue(item.Value) + ")";
                }
            }
            return where;
        }



        protected override ObjResult OnValidate(SupplierRegion entity)
        {
            // Status stays 0 with Msg set at the first failed check; it becomes 1 only when every
            // check passes.
            ObjResult result = new ObjResult();
            result.Status = 0;

            if (entity.IsNewEntity)
            {
                if (EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.IsExistId(BaseUtil.VarToStr(entity.Id)))
                {
                    result.Msg = "供应商区域编码已经存在！";
                    return result;
                }

                // Code length is checked only for new entities. With levelLength 2, a child of
                // "01" must be 4 characters, such as "0101", and a root must be exactly 2.
                if (!string.IsNullOrEmpty(BaseUtil.VarToStr(entity.ParentId)))
                {
                    if (BaseUtil.VarToStr(entity.Id).Length !=  (levelLength+BaseUtil.VarToStr(entity.ParentId).Length))
                    {
                        result.Msg = "供应商区域编码每级编码位数为：" + (levelLength).ToString() + "位";
                        return result;
                    }
                }
                else
                {
                    if (BaseUtil.VarToStr(entity.Id).Length != levelLength)
                    {
                        result.Msg = "供应商区域编码每级编码位数为：" + (levelLength).ToString() + "位";
                        return result;
                    }
                }
              
            }
            // Name uniqueness is checked for edits as well as for new entities.
            if (EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name)))
            {
                result.Msg = "供应商区域名称已经存在！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnNewEntity(SupplierRegion entity)
        {
            string parentId = ExtSessions.Request(this).ParentId;

            // Nothing is prefilled when the request carries no parent.
            if (parentId != null)
            {
               

                int levelsSystem =  BaseUtil.VarToInt(EntityBiz<SysSettingBiz,SysSetting>.Proxy.Load("Purchase_SupplierRegion_Levels").Value);  //系统设置最大级数
                // Stops below the configured depth. With 3 levels of 2 characters, parent "0101"
                // (4 chars) gets a child, but "010101" (6 chars) does not.
                if (parentId.Length < (levelsSystem * levelLength))
                {
                    entity.ParentId = parentId;
                    entity.PName = EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.Load(parentId).Name;
                    entity.Id = ExecAutoRegionNo(parentId);
                }
            }

        }

        public string ExecAutoRegionNo(string parentId)
        {
            if (!string.IsNullOrEmpty(parentId))
            {
                string tempId = "";
                // Each pass appends the counter ("1", "12", "123", ...). At the first such string
                // that is not an existing id, it returns GetMaxId for the parent. If all 99 exist,
                // it falls back to parentId unless tempId starts with it.
                for (int i = 1; i < 100; i++)
                {
                    tempId = tempId + i.ToString();
                    if (!EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.IsExistId(tempId))
                    {
                        return EntityBiz<SupplierRegionBiz, SupplierRegion>.Proxy.GetMaxId(parentId,levelLength);
                    }
                }
                if (tempId.Substring(0, levelLength) != parentId)
                {
                    tempId = parentId;
                }
                return tempId;
            }
            return "";
        }

        [HttpPost]
        public ObjResult supplierRegionPickNext(SupplierRegion entity)
        {
            // The generated id is returned in Msg.
            string val = ExecAutoRegionNo(entity.ParentId);

            return new ObjResult()
            {
                Msg = val,
                Status = 1
            };
        }

        /// <summary>
        /// 0 means not yet loaded, so a setting that converts to 0 is read again on every access.
        /// </summary>
        int _levelLength = 0;
        public int levelLength
        {
            get {
                if (_levelLength == 0)
                {
                    _levelLength = BaseUtil.VarToInt(EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Purchase_SupplierRegion_LevelLength").Value);
                }
                return _levelLength;
            }
        }
    }
}
