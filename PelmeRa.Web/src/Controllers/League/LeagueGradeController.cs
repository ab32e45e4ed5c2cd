/*
 * Checks and adjusts league grade records for a list page. OnValidate stops at the first failed
 * rule with Status 0 and a message, and sets Status 1 only when every rule passes. OnSaveEntity
 * clamps and rounds the discount before the record is stored. OnDeleteValidate blocks removing a
 * grade that is still in use.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.League
{
    /// <summary>
    /// 经销商等级
    /// </summary>
    public class LeagueGradeController : ListPageController<PelmeRa.Model.LeagueGrade>
    {
      

        protected override string GetFuncId()
        {
            return "1502";
        }

        protected override ObjResult OnValidate(LeagueGrade entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            // The id-existence check runs only for new records, while the name check below runs on
            // every save and passes the id along with the name.
            if (entity.IsNewEntity)
            {
                bool isExist = LeagueGradeBiz.Proxy.IsExistId(entity.Id);
                if (isExist)
                {
                    result.Msg = "加盟等级编码已经存在！";
                    return result;
                }
            }

            if (LeagueGradeBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "加盟等级名称已经存在！";
                return result;
            }

            // Length limits come after the lookups, so a duplicate is reported before an over-long
            // value, and a name of exactly 20 characters passes.
            if (entity.Name.Length > 20) {
                result.Msg = "名称长度必须小于40位字符(20个汉字)！";
                return result;
            }
            if (entity.Id.Length > 7)
            {
                result.Msg = "编码长度必须小于14位字符！";
                return result;
            }

           
            result.Status = 1;
            return result;
        }

        protected override void OnSaveEntity(LeagueGrade entity)
        {
            double agio = 9.99;
            // Caps the discount at 9.99 and keeps four decimals, so 12.5 becomes 9.99 and 8.123456
            // becomes "8.1235" and then 8.1235.
            double agio2 = entity.Discount > agio ? agio : entity.Discount;
            entity.Discount = BaseUtil.VarToFloat(agio2.ToString("f4"));
           
        }

        protected override PelmeRa.Web.Models.ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();
            // A blank or whitespace id skips the usage check and is accepted.
            if (!string.IsNullOrWhiteSpace(id) && !LeagueGradeBiz.Proxy.CheckDelete(id))
            {
                result.Msg = "加盟等级编码[" + id + "]已在业务中被使用，不能删除!";
                return result;
            }
            result.Status = 1;
            return result;
        }
    }
}
