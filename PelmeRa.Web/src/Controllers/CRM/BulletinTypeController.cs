/*
 * Validates bulletin categories for a ListPageController<BulletinType> page. New categories need
 * an unused code, an unused name and a code of at most four characters. Edited ones are checked
 * only for a duplicate name.
 */
using System.Text.RegularExpressions;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model.CRM;


namespace PelmeRa.Web.Controllers.CRM
{
    public class BulletinTypeController : PelmeRa.Web.Controllers.Page.ListPageController<BulletinType>
    {
        protected override string GetFuncId()
        {
            return "1101";
        }
        /// <summary>
        /// The checks run in a fixed order, so a new code that is both duplicated and too long
        /// reports the duplicate first.
        /// </summary>
        protected override ObjResult OnValidate(BulletinType entity)
        {
            // Letters, digits, underscores and whitespace are accepted. Because the pattern uses
            // *, an empty Id also passes here.
            if (!Regex.IsMatch(entity.Id, @"^[a-zA-Z0-9_\s]*$"))
            {
                return new ObjResult() { Msg = "类别编码只能输入字母、数字、下划线！", Status = 0 };
            }

            if (entity.IsNewEntity)
            {
                if (!BulletinTypeBiz.Proxy.IsExistId(entity.Id))
                {
                    if (!BulletinTypeBiz.Proxy.IsExistName(entity.Id, entity.Name))
                    {
                        if (BaseUtil.VarToStr(entity.Id).Length > 4)
                        {
                            return new ObjResult() { Msg = "类别编码长度不能超过4位！", Status = 0 };
                        }

                        return new ObjResult() { Msg = "", Status = 1 };
                    }
                    return new ObjResult() { Msg = "存在相同的类别名称！", Status = 0 };
                }
                return new ObjResult() { Msg = "存在相同的类别编码！", Status = 0 };
            }
            else
            {
                // On edit the code is not re-checked for uniqueness; it is only passed along with
                // the name to IsExistName.
                if (BulletinTypeBiz.Proxy.IsExistName(entity.Id, entity.Name))
                {
                    return new ObjResult() { Msg = "存在相同的类别名称！", Status = 0 };
                }
                return new ObjResult() { Msg = "", Status = 1 };
            }
        }
    }
}
