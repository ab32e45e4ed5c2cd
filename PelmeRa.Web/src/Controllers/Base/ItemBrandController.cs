/*
 * Controller for item brands under function id "0107". For a new brand, OnValidate checks in order
 * that the id is unused, that the name is unused and that the id has at most 6 characters. For an
 * edited brand it checks only the name. OnDeleteValidate hands the decision to
 * ItemBrandBiz.CheckDelete, and GetTreeData returns the brand table that ItemBrandBiz builds for a
 * tree view.
 */
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Bll;
using System.Data;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemBrandController : ListPageController<ItemBrand>
    {
        protected override string GetFuncId()
        {
            return "0107";
        }

        /// <summary>
        /// 品牌保存前验证
        /// </summary>
        /// <param name="entity">品牌对象</param>
        /// <returns>验证结果</returns>
        protected override ObjResult OnValidate(ItemBrand entity)
        {
            // Status 1 means the brand may be saved; Status 0 carries the reason in Msg.
            if (entity.IsNewEntity)
            {
                //是否已经存在相同的品牌
                if (!ItemBrandBiz.Proxy.IsExistId(entity.Id))
                {
                    // IsExistName receives the brand id as well as the name.
                    if (!ItemBrandBiz.Proxy.IsExistName(entity.Id, entity.Name))
                    {
                        // The length limit is checked after both lookups, so a duplicate id or
                        // name is reported first. An id such as "ABCDEFG" (7 characters) is
                        // rejected here, and edits never reach this check.
                        if (entity.Id.Length > 6)
                        {
                            return new ObjResult()
                            {
                                Msg = "品牌编码长度不能超过6位！",
                                Status = 0
                            };
                        }
                        return new ObjResult()
                        {
                            Msg = "",
                            Status = 1
                        };
                    }
                    else
                    {
                        return new ObjResult()
                        {
                            Msg = "存在相同的品牌名称！",
                            Status = 0
                        };
                    }

                }
                else
                {
                    return new ObjResult()
                    {
                        Msg = "存在相同的品牌编码！",
                        Status = 0
                    };
                }

            }
            else
            {
                // An edited brand is checked only for a duplicate name; its id is not re-checked.
                if (!ItemBrandBiz.Proxy.IsExistName(entity.Id, entity.Name))
                {
                    return new ObjResult()
                    {
                        Msg = "",
                        Status = 1
                    };
                }
                else
                {
                    return new ObjResult()
                    {
                        Msg = "存在相同的品牌名称！",
                        Status = 0
                    };
                }
            }
        }

        /// <summary>
        /// 删除品牌前验证
        /// </summary>
        /// <param name="id">品牌编号</param>
        /// <returns>验证结果</returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            string error;
            // The error text from CheckDelete is passed to the page unchanged as Msg.
            if (!ItemBrandBiz.Proxy.CheckDelete(id, out error))
            {
                result.Msg = error;
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 树形结构品牌数据
        /// </summary>
        /// <returns>返回 System.Data.DataTable</returns>
        public DataTable GetTreeData(string id)
        {
            string ndisp = string.Empty;
            // The table from ItemBrandBiz is returned as it is.
            DataTable dt = ItemBrandBiz.Proxy.ListForTreeAsyn(ndisp);

            return dt;
        }

        public DataTable GetTreeData()
        {
            // The parameterless overload forwards an empty id.
            return this.GetTreeData("");
        }
    }
}
