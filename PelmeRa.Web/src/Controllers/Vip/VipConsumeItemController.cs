/*
 * Lists members' consumption items, filtered by a partial card id and an exact category. The
 * Delaydate POST action moves one item's end date through DeferItem and logs the old and new
 * dates.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using LanteTec.Model;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipConsumeItemController : SheetPageController<Model.Vip.VipConsumeItem>
    {
        protected override string GetFuncId()
        {
            return "0670";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            string vipId = obj.VipId;
            string vipClsId = obj.VipClsId;
            // VipId matches anywhere in a.VipId because of the wildcards on both sides, while
            // VipClsId must match exactly. Single quotes in both values are doubled.
            string sqlWhere = " 1=1 ";
            if (!string.IsNullOrEmpty(vipId))
            {
                sqlWhere += " and a.VipId like " + ("'%" + vipId.Trim().Replace("'", "''") + "%' ");
            }

            if (!string.IsNullOrEmpty(vipClsId))
            {
                sqlWhere += " and Vip.VipClsId = " + ("'" + vipClsId.Trim().Replace("'", "''") + "' ");
            }
            return sqlWhere;
        }

        /// <summary>
        /// 修改结束日期
        /// </summary>
        [HttpPost]
        public object Delaydate(dynamic obj)
        {
            ObjResult objResult = new ObjResult();
            objResult.Status = 0;
            string id = obj.id;
            DateTime cancelDate = BaseUtil.VarToDate(obj.CancelDate);
            // The item is loaded before DeferItem runs so the log can record the old EndDate.
            var consumeItem = VipConsumeItemBiz.Proxy.Load(id);
            string msg = "";
            var Succeed = VipConsumeItemBiz.Proxy.DeferItem(id, cancelDate, out msg);
            // Any non-empty msg ends the request with Status 0, even if Succeed is true.
            if (msg != "")
            {
                objResult.Msg = msg;
                return objResult;
            }

            // Status becomes 1 only when there is no message and Succeed is true. The log entry is
            // written only if the item was found.
            if (Succeed == true)
            {
                objResult.Status = 1;
                if (consumeItem != null)
                {
                    Share.Log("计次限期卡消费延期", Sess.User.Name + "对会员卡号" + consumeItem.VipId + "计次限期卡消费项目" + consumeItem.ItemIdName + "延期:结束日期原值:" + consumeItem.EndDate.ToString() + "新值:" + cancelDate.ToString() + ".操作日期" + DateTime.Now.ToString());
                }
            }
            return objResult;
        }
    }
}
