/*
 * Sets up the list page for POS hotkey settings under function id 0461 and, before each save,
 * rejects a hotkey whose key name is already in use.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Web.Script.Serialization;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Retail
{
    public class POSHotkeyController : ListPageController<SysHotKeyConfig>
    {

        protected override string GetFuncId()
        {
            return "0461";
        }

        /// <summary>
        /// 保存DB之前对将要保存的数据进行业务验证，当返回值state=0将不保存，返回其他会保存
        /// <param name="entity">新实体的值</param>
        /// <returns>ObjResult，state大于0执行成功，返回其他为不成功</returns>
        /// <remarks>时间：2014-03-21</remarks>
        protected override ObjResult OnValidate(SysHotKeyConfig entity)
        {
            var entStore = new ObjResult();

            entStore.Msg = "";
            entStore.Status = 1;
            // FuncName must not be null because it is trimmed here; the duplicate lookup runs only
            // when FuncName is non-blank, so a blank one passes with Status 1.
            if (!string.IsNullOrEmpty(entity.FuncName.Trim()))
            {
                // A positive result from the lookup on FuncId and the trimmed KeyName counts as a
                // clash, so Status 0 blocks the save.
                if (SysHotKeyConfigBiz.Proxy.IsExitsKeyName(entity.FuncId.ToString(), entity.KeyName.Trim()) > 0)
                {
                    entStore.Status = 0;
                    entStore.Msg = "快捷键" + entity.FuncName + "已经被设置,请重新输入！";
                }
            }
            return entStore;
        }
    }
}
