/*
 * Controller for member labels built on the generic list-page base. OnValidate rejects a new label
 * whose Id already exists, then any label whose name is already taken. The name check passes the
 * Id as well. It returns Status 0 with a message on the first failure and Status 1 otherwise.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// 会员标签
    /// </summary>
    public class VipLabelController : ListPageController<VipLabel>
    {
        protected override string GetFuncId()
        {
            return "0644";
        }

        protected override ObjResult OnValidate(VipLabel entity)
        {
            ObjResult objR = new ObjResult() { Status = 0, Msg = "" };
            // The Id check applies only to new entities, so editing an existing label skips it.
            if (entity.IsNewEntity && VipLabelBiz.Proxy.IsExistId(entity.Id))
            {
                objR.Msg = "会员标签编码已经存在！";
                return objR;
            }
            if (VipLabelBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                objR.Msg = "会员标签名称已经存在！";
                return objR;
            }
            objR.Status = 1;
            return objR;
        }
    }
}
