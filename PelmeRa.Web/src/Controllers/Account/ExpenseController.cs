/*
 * Maintains expense definitions through the list-page base. Before save it requires a new
 * expense's Id to be unused and its Name not to clash. Before delete it lets
 * ExpenseBiz.CheckDelete decide and supply the reason for refusing.
 */
using PelmeRa.Bll;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// 费用控制器
    /// </summary>
    public class ExpenseController : ListPageController<Expense>
    {
        protected override string GetFuncId()
        {
            return "0902";
        }

        /// <summary>
        /// 保存前验证实体
        /// </summary>
        /// <param name="entity"></param>
        protected override ObjResult OnValidate(Expense entity)
        {
            // Checks stop at the first failure. The Id check runs only for new entries, while the
            // name check runs on every save and passes the Id along with the Name.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            //判断费用编码是否唯一
            if (entity.IsNewEntity)
            {

                if (ExpenseBiz.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "费用编码已经存在";
                    return result;
                }
            }
            //判断费用名称是否唯一
            if (ExpenseBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "费用名称已经存在";
                return result;
            }
            result.Status = 1;
            return result;
        }


        /// <summary>
        /// 删除的时候对判断
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            // Deletion goes ahead only when CheckDelete returns true; otherwise its out message is
            // returned as the reason.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            string msg;
            if (!ExpenseBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = 1;
            return result;
        }

    }
}
