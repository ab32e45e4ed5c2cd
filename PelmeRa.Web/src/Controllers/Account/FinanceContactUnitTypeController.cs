///<summary>
///费用单位类型
///</summary>
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Account;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// List page for AccountProjectType rows. It offers search filtering and validation, and insert
    /// and delete are turned off.
    /// </summary>
    public class FinanceContactUnitTypeController : ListPageController<AccountProjectType>
    {
        protected override string GetFuncId()
        {
            return "0981";
        }

        /// <summary>
        /// Starts from " 1 = 1 " so the SqlUtil helpers can append AND clauses. When both inputs
        /// are empty, nothing is added and every row matches. The id uses a different like-helper
        /// than the name.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1 = 1 ";

            string id = obj.ProTypeId;
            string name = obj.ProTypeName; //往来单位类别

            if (!string.IsNullOrEmpty(id))
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "ProTypeId", id.VarToStr());
            }

            if (!string.IsNullOrEmpty(name))
            {
                SqlUtil.AndQLike(ref sqlFilter, "ProTypeName", name.VarToStr());
            }

            return sqlFilter;
        }

        /// <summary>
        /// 重写本方法实现对控件的禁用和只读设置
        /// </summary>
        /// <returns></returns>
        protected override PowerItem GetLoadPower()
        {
            // Takes the base permissions and turns off only insert and delete. All other flags
            // stay as the base set them.
            PowerItem n = base.GetLoadPower();
            n.CanInsert = false;
            n.CanDelete = false;

            return n;
        }
        protected override ObjResult OnValidate(AccountProjectType entity)
        {
            // The id check runs only for new entities. The name check runs for both new and edited
            // ones and passes the id along with the name.
            ObjResult r = new ObjResult { Status = 0 };
            //新增时 id 必须唯一
            if (entity.IsNewEntity && ExpenseBiz.Proxy.IsExistId(entity.ProTypeId))
            {
                r.Msg = "往来单位类别编码已经存在！";
                return r;
            }

            //存在
            if (ExpenseBiz.Proxy.IsExistName(entity.ProTypeId, entity.ProTypeName))
            {
                r.Msg = "往来单位类别名称已经存在！";
                return r;
            }

            //往来单位类别名称 最长 15 个汉字即 不能超过30位
            if (entity.ProTypeName.Length > 15)
            {
                r.Msg = "往来单位类别名称不能超过30字符(15汉字)";
                return r;
            }


            r.Status = 1;
            return r;

        }
     }
}
