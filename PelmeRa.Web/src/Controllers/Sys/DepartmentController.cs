/*
 * Backs the department list page by overriding ListPageController hooks: it returns a fixed
 * function id, builds a WHERE fragment from the optional Id and Name fields, and loads rows
 * through DepartmentBiz. It also checks saves and deletes, returning an ObjResult whose Status is
 * 1 on success or carries a message on failure.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Sys
{
    /// <summary>
    /// 部门信息
    /// </summary>
    public class DepartmentController : ListPageController<Department>
    {
        protected override string GetFuncId()
        {
            return "1203";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with 1=1 lets each appended condition begin with AND, and with no filters
            // every row matches.
            string sql = " 1=1 ";
            // A filter field that is missing (null) or empty adds no condition.
            if (obj.Id != null)
            {
                if (obj.Id.Value != "")
                {
                    // Appends the Id condition to sql by reference.
                    SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(obj.Id.Value));
                }
            }
            if (obj.Name != null)
            {
                if (obj.Name.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref sql, "a.Name", BaseUtil.VarToStr(obj.Name.Value));
                }
            }

            return sql.ToString();
        }

        protected override object OnGetData(EntityParams ps)
        {
            return DepartmentBiz.Proxy.ListByParams(ps);
        }

        protected override ObjResult OnValidate(Department entity)
        {
            // Status stays 0 until every check passes, and each failing check returns early with
            // its message.
            ObjResult result = new ObjResult() { Status = 0 };
            if (entity.IsNewEntity)
            {
                // For a new department, an existing code is reported before the length rule;
                // existing records skip both checks.
                if (DepartmentBiz.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "部门编码已经存在！";
                    return result;
                }
                if (entity.Id.Length > 10)
                {
                    result.Msg = "部门编码不能超过10位！";
                    return result;
                }
            }
            // The name check runs for both new and existing records.
            if (DepartmentBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "部门名称已经存在！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnLoadEntity(Department entity)
        {
            base.OnLoadEntity(entity);
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();
            // A blank id skips the in-use check and is reported as deletable.
            if (!string.IsNullOrWhiteSpace(id))
            {
                if (!DepartmentBiz.Proxy.CheckDelete(id))
                {
                    result.Msg = "部门编码[" + id + "]已在业务中被使用，不能删除!";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
    }
}
