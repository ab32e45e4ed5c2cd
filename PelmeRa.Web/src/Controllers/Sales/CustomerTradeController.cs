/*
 * Handles the customer trade list page. OnValidate requires a unique code for new records and a
 * unique name on every save, and OnDeleteValidate lets the business layer refuse a deletion with
 * its own message.
 */
using PelmeRa.Model;
using LanteTec.Bll;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Sales
{
    public class CustomerTradeController : ListPageController<CustomerTrade>
    {
        protected override string GetFuncId()
        {
            return "0510";
        }

        protected override ObjResult OnValidate(CustomerTrade entity)
        {
            // The result starts as a failure, so each early return only needs a message; Success
            // is set only after all checks pass.
            ObjResult obj = new ObjResult { Status = ObjResult.RetCode.Fail, Msg = "" };

            if ((entity.IsNewEntity) && (CustomerTradeBiz.Proxy.IsExistId(entity.Id)))
            {
                obj.Msg = "特性编码已经存在！";
                return obj;
            }

            // This check runs on edits as well, with the record's Id passed alongside the name.
            if (CustomerTradeBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                obj.Msg = "特性名称已经存在！";
                return obj;
            }
            obj.Status = ObjResult.RetCode.Success;
            return obj;
        }
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult obj = new ObjResult { Status = ObjResult.RetCode.Fail, Msg = "" };
            string msg;
            // When CheckDelete refuses, its message is returned in Msg with the Fail status set
            // above.
            if (!CustomerTradeBiz.Proxy.CheckDelete(id, out msg))
            {
                obj.Msg = msg;
                return obj;
            }
            obj.Status = ObjResult.RetCode.Success;
            return obj;
        }
     
    }
}
