/*
 * Maintains the customer region hierarchy, in which a child's code is the parent's code plus a
 * fixed-width segment. The segment width comes from the Sales_CustomerRegion_LevelLength setting
 * and is cached per controller instance by levelLength; the depth limit comes from
 * Sales_CustomerRegion_Levels. OnNewEntity pre-fills the parent and the next code for a new child.
 * OnValidate enforces code length, a unique code and name, and a parent that is neither the region
 * itself nor its direct child. branchRegionPickNext lets the client ask for the next code under a
 * parent.
 */
using System.Linq;
using PelmeRa.Model;
using PelmeRa.Bll;
using LanteTec.Bll;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Sales
{
    public class CustomerRegionController : TreePageController<CustomerRegion>
    {
        /// <summary>
        /// 0 means the width has not been loaded yet; see levelLength.
        /// </summary>
        private int _levelLength = 0;
        protected override string GetFuncId()
        {
            return "0501";
        }

        public override DataTable GetTreeData(object obj)
        {
            return CustomerRegionBiz.Proxy.ListForTree("");
        }

        /// <summary>
        /// This overload passes the node id to ListForTree, while the object overload passes an
        /// empty string.
        /// </summary>
        public override DataTable GetTreeData(string id)
        {
            return CustomerRegionBiz.Proxy.ListForTree(id);
        }

        protected override string OnTreeFilter(object obj)
        {
            string q = "";

            foreach (var jproperty in (JObject)obj)
            {
                if (jproperty.Key == "Id")
                {
                    // Selecting a node shows that region plus every region returned for it by
                    // Bi_Fn_Get_ChildCustomeRegion.
                    q = " and (a.id in(select * from dbo.Bi_Fn_Get_ChildCustomeRegion(" + SqlUtil.GetSQLValue(jproperty.Value) + ")) or a.Id=" + SqlUtil.GetSQLValue(jproperty.Value) + ")";
                }
            }

            return q;
        }

        protected override ObjResult OnValidate(CustomerRegion entity)
        {
            ObjResult result = new ObjResult();
            result.Status = ObjResult.RetCode.Fail;
            if (entity.IsNewEntity)
            {
                if (CustomerRegionBiz.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "客户区域编码已存在，请更换";
                    return result;
                }
                // Example with a segment width of 2: a child of parent "01" needs a 4-character
                // code such as "0101", and a top-level region needs exactly 2 characters.
                if (!string.IsNullOrEmpty(BaseUtil.VarToStr(entity.ParentId)))
                {
                    if (BaseUtil.VarToStr(entity.Id).Length != (levelLength + BaseUtil.VarToStr(entity.ParentId).Length))
                    {
                        result.Msg = "客户区域编码每级编码位数为：" + levelLength.ToString() + "位";
                        return result;
                    }
                }
                else
                {
                    if (BaseUtil.VarToStr(entity.Id).Length != levelLength)
                    {
                        result.Msg = "客户区域编码每级编码位数为：" + levelLength.ToString() + "位";
                        return result;
                    }
                }
            }
            else
            {
                // On edits, the parent may not be the region itself, nor a region whose own parent
                // is this region.
                CustomerRegion parentRegion = CustomerRegionBiz.Proxy.SearchById(BaseUtil.VarToStr(entity.ParentId));
                if (BaseUtil.VarToStr(entity.ParentId) == BaseUtil.VarToStr(entity.Id) || (parentRegion != null && parentRegion.ParentId == entity.Id))
                {
                    result.Msg = "该客户区域上级编码不能为：" + entity.ParentId;
                    return result;
                }
            }

            // Name uniqueness is checked for both new and edited records, with the record's Id
            // passed along with the name.
            if (CustomerRegionBiz.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name)))
            {
                result.Msg = "同区域名称已经存在！";
                return result;
            }
            result.Status = ObjResult.RetCode.Success;
            return result;
        }

        protected override void OnNewEntity(CustomerRegion entity)
        {
            // The parent is pre-filled only when the request carries a ParentId shorter than
            // levels * levelLength, meaning the parent is not yet at the deepest level. Example:
            // with 3 levels of 2 characters, parents up to 5 characters long qualify.
            string parentId = this.Request().ParentId;
            if (!string.IsNullOrEmpty(parentId))
            {
                int levels = BaseUtil.VarToInt(SysSettingBiz.Proxy.Load("Sales_CustomerRegion_Levels").Value);
                if (!string.IsNullOrEmpty(parentId))
                {
                    if (parentId.Length < levels * levelLength)
                    {
                        entity.ParentId = parentId;
                        entity.PName = CustomerRegionBiz.Proxy.Load(parentId).Name;
                        entity.Id = ExecAutoRegionNo(parentId);
                    }
                }
            }

        }


        /// <summary>
        /// For a non-empty parent, the loop returns GetMaxId(parentId, levelLength) as soon as one
        /// probed id is not taken. An empty parent yields an empty string.
        /// </summary>
        public string ExecAutoRegionNo(string parentId)
        {
            if (!string.IsNullOrEmpty(parentId))
            {
                string id = "";
                for (int i = 1; i < 100; i++)
                {
                    id += i.ToString();
                    if (!CustomerRegionBiz.Proxy.IsExistId(id))
                    {
                        return CustomerRegionBiz.Proxy.GetMaxId(parentId, levelLength);
                    }
                }
                if (id.Substring(0, levelLength) != parentId)
                {
                    id = parentId;
                }
                return id;
            }
            return "";
        }

        [HttpGet]
        public ObjResult branchRegionPickNext(string parentId)
        {
            // The generated code is returned in Msg with Success status, even when it is empty.
            string retStr = ExecAutoRegionNo(parentId);

            return new ObjResult { Msg = retStr, Status = ObjResult.RetCode.Success };
        }

        /// <summary>
        /// Loads the segment width on first use. If the setting converts to 0, it is loaded again
        /// on every access.
        /// </summary>
        public int levelLength
        {
            get
            {
                if (_levelLength == 0)
                {
                    _levelLength = BaseUtil.VarToInt(SysSettingBiz.Proxy.Load("Sales_CustomerRegion_LevelLength").Value);
                }
                return _levelLength;
            }
        }

        /// <summary>
        /// CheckDelete decides whether deletion is allowed; when it refuses, its message is passed
        /// on to the client.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult { Status = ObjResult.RetCode.Fail, Msg = "" };
            string msg;
            if (!CustomerRegionBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = ObjResult.RetCode.Success;
            return result;
        }

    }
}
