/*
 * Controls the unit list page under function id "0108", with two hooks that run before a save and
 * before a delete. Each hook returns Status 1 to let the action go ahead, or Status 0 with a
 * message.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Base
{
    public class UnitController : ListPageController<Unit>
    {
        protected override string GetFuncId()
        {
            return "0108";
        }
        protected override ObjResult OnValidate(Unit entity)
        {
            var result = new ObjResult();
            result.Status = 0;
            //新增需验证ID
            if (entity.IsNewEntity&&UnitBiz.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "单位编码已经存在！";
                return result;
            }
            if (UnitBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "单位名称已经存在！";
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string msg;
            // The message from CheckDelete is returned to the caller unchanged.
            if (!UnitBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = 1;
            return result;
        }
    }
}
