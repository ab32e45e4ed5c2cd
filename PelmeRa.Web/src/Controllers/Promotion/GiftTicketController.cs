/*
 * Serves the gift ticket list page and its batch actions on tickets through the `GiftTicketMBiz`
 * proxy. The list page's query passes through `OnSqlFilter`, which turns the posted search fields
 * into a SQL WHERE fragment. New tickets follow two calls: `Generate` only validates a numbering
 * rule and returns candidate codes, and `Save` later inserts the tickets with status "0". Status
 * "9" marks a voided ticket: `Destroy` refuses to void it again, and `Delete` removes only tickets
 * that already carry it.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.Models.Promotion;
using ZalvoRa.Core;
using System;
using System.Web.Http;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary> 
    /// 礼券控制器。
    /// </summary> 
    public class GiftTicketController : ListPageController<GiftTicketM>
    {
        /// <summary>
        /// GetFuncId
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0363";
        }

        #region 加载界面
        /// <summary>
        /// OnLoadListPage
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // Hands the user's default sheet query day range to the list page when it loads.
            return new
            {
                QueryDaysBegin = user.SheetQueryDaysBegin,
                QueryDaysEnd = user.SheetQueryDaysEnd
            };
        }
        #endregion

        #region 设置页面加载时候默认搜索
        /// <summary>
        /// OnSqlFilter
        /// </summary>
        /// <param name="obj">obj</param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // The filter fields are read through `dynamic`, so a posted object missing any of
            // these properties throws at run time rather than yielding null.
            string id = ((dynamic)obj).Id;
            string startDate = ((dynamic)obj).OperDateFrom;
            string endDate = ((dynamic)obj).OperDateTo;
            string giftTicketType = ((dynamic)obj).GiftCertificateType;
            string operId = ((dynamic)obj).OperId;
            string operBranchId = ((dynamic)obj).OperBranchId;
            string status = ((dynamic)obj).Status;
            // Starting from an always-true clause lets every later condition be appended with a
            // leading "and".
            string strWhere = " 1 = 1 ";

            SqlUtil.AndQDoubleLike(ref strWhere, "a.Id", BaseUtil.VarToStr(id));
            SqlUtil.AndQSame(ref strWhere, "d.GiftTicketType", BaseUtil.VarToStr(giftTicketType));
            SqlUtil.AndQSame(ref strWhere, " a.Status", BaseUtil.VarToStr(status));
            if (!string.IsNullOrEmpty(operId))
            {
                strWhere += " and a.OperId ='" + operId.Replace("'", "''") + "'";
            }
            // The date range applies only when both ends are given. The end date gets " 23:59"
            // appended so that tickets entered during that last day are still matched.
            if (!string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate))
            {
                strWhere += " and  a.OperDate >= '" + startDate.Trim().Replace("'", "''") + "' and a.OperDate <= '" + endDate.Trim().Replace("'", "''") + " 23:59'";
            }
            if (!string.IsNullOrEmpty(operBranchId))
            {
                SqlUtil.AndQSame(ref strWhere, " a.OperBranchId", operBranchId.Trim());
            }

            //过滤已经作废和未作废的券
            strWhere += " and a.Status in('0','9')";
            return strWhere;
        }
        #endregion

        #region 批量作废 

        /// <summary>
        /// 作废
        /// </summary>
        /// <param name="ticketIdList">ticketIdList</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult Destroy(List<string> ticketIdList)
        {
            ObjResult objResult = new ObjResult { Status = 0 };
            // Each id is wrapped in single quotes with embedded quotes doubled, so the list "a",
            // "b" becomes 'a','b'.
            string warpTicketId = string.Join(",", ticketIdList.Select(r => string.Format("'{0}'", r.Replace("'", "''"))));
            // `Trim` strips only the outermost quotes, turning 'a','b' into a','b.
            // `DataTable.Select` then keeps just the rows already voided.
            DataRow[] dataRowList = GiftTicketMBiz.Proxy.GetListByKeys(warpTicketId.Trim('\'')).Select("Status = '9'");
            // If even one selected ticket is already voided, the whole batch is rejected and
            // nothing is voided. The message lists the offending ids as [a],[b].
            if (dataRowList.Count() > 0)
            {
                StringBuilder strSb = new StringBuilder();
                foreach (DataRow dr in dataRowList)
                {
                    strSb.Append("[" + dr["Id"].ToString() + "],");
                }
                objResult.Msg = "券号为:" + strSb.Remove(strSb.Length - 1, 1).ToString() + "的礼券不能被重复作废,请重新勾选.";
                return objResult;
            }
            // This is reached only when no selected ticket has status "9", and it receives the
            // fully quoted list.
            GiftTicketMBiz.Proxy.DestroyList(warpTicketId);
            objResult.Status = 1;
            return objResult;
        }
        #endregion

        #region 删除（带验证跳过已生效的券）
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ticketIdList">ticketIdList</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult Delete(List<string> ticketIdList)
        {
            ObjResult objResult = new ObjResult { Status = 0 };

            string strInId = string.Empty;
            string ticketId = string.Empty;
            string warpTicketId = string.Empty;

            // Each ticket is loaded one at a time. Voided ones are collected for deletion, and the
            // rest are only reported back.
            for (int i = 0; i < ticketIdList.Count; i++)
            {
                ticketId = ticketIdList[i].Trim();
                if (GiftTicketMBiz.Proxy.Load(ticketId).Status == "9")
                {
                    strInId = strInId + "'" + ticketId.Replace("'", "''") + "',";
                }
                else
                {
                    warpTicketId += ticketId;
                    // The line break depends on the ticket's position in the whole input, not on
                    // how many were skipped. For example, skipped tickets at input positions 6 and
                    // 12 are each followed by a break.
                    if ((i + 1) % 6 == 0)
                        warpTicketId += "\r\n";
                }
            }
            // When no ticket is voided, nothing is deleted and `Status` stays 0.
            if (string.IsNullOrEmpty(strInId))
            {
                objResult.Msg = "请先将礼券作废再删除。";
            }
            else
            {
                //批量删除
                GiftTicketMBiz.Proxy.DeleteList(strInId.Substring(0, strInId.Length-1));
                if (string.IsNullOrEmpty(warpTicketId) || warpTicketId == "")
                {
                    warpTicketId = "删除成功。";
                }
                else
                {
                    warpTicketId = "删除成功，跳过未作废礼券：\r\n 【" + warpTicketId + "】，如需删除，请先将该礼券作废。";
                }
                objResult.Msg = warpTicketId;
                objResult.Status = 1;
            }
            return objResult;
        }
        #endregion

        #region 根据前端算法生成对应礼券号     

        /// <summary>
        /// 生成礼券号码前端进行控制。
        /// </summary>
        /// <param name="model">传递过来的前端信息。</param>
        /// <returns></returns>
        public ObjResult Generate(GenerateModel model)
        {
            ObjResult objResult = new ObjResult { Status = 0 };
            // Checks run in this order, and the first failure returns with `Status` 0 and no
            // codes.
            if (string.IsNullOrEmpty(model.StartNo) || string.IsNullOrEmpty(model.EndNo))
            {
                objResult.Msg = "开始号码和结束号码不能为空";
                return objResult;
            }
            // `GiftValidPeriodFlag` 2 requires a positive day count, while flag 1 (checked below)
            // requires both fixed dates.
            if (model.GiftValidPeriodFlag == 2 && model.ValidDays <= 0)
            {
                objResult.Msg = "指定发放天数不能等于空或0。";
                return objResult;
            }
            if (model.EndNo.Length != model.StartNo.Length)
            {
                objResult.Msg = "开始号码和结束号码的长度必须相等。";
                return objResult;
            }
            if (model.Count <= 0)
            {
                objResult.Msg = "发放张数不能小于等于0。";
                return objResult;
            }
            if (model.GiftValidPeriodFlag == 1)
            {
                if (string.IsNullOrEmpty(model.BeginDate) || string.IsNullOrEmpty(model.EndDate))
                {
                    objResult.Msg = "固定时间段不能为空。";
                    return objResult;
                }
            }

            // Numbers are left-padded to the width of `EndNo`, which the check above made equal to
            // the width of `StartNo`, so leading zeros are kept.
            int generatelength = model.EndNo.Length;//设置生成结果集的长度
            int startNumber;
            int endNumber;
            if (!(int.TryParse(model.StartNo, out startNumber) && int.TryParse(model.EndNo, out endNumber)))
            {
                objResult.Msg = "开始和结束号码只能为整数。";
                return objResult;
            }

            List<string> codes = new List<string>();
            string code;
            // The loop is inclusive of both ends. If `EndNo` is smaller than `StartNo`, it never
            // runs and an empty list is returned with `Status` 1.
            for (int i = 0; i <= (endNumber - startNumber); i++)
            {
                // The code is built as prefix + padded number + `RandCode` random characters drawn
                // from "01235689" + suffix. For example, prefix "A", `StartNo` "0098", `EndNo`
                // "0100" and no random part give A0098, A0099, A0100.
                code = model.ProChar + Convert.ToString((Convert.ToDouble(model.StartNo) + i)).PadLeft(generatelength, '0') + ((model.RandCode > 0 ? CipherHelper.CreateRandom("01235689", model.RandCode) : "")) + model.LasChar;
                // A clash with an existing ticket id or an activity entry id aborts the whole
                // batch, and none of the codes are returned.
                if ((GiftTicketMBiz.Proxy.CheckId(code) || GiftTicketActivityEntryMBiz.Proxy.SelectGiftTicketId(code)))
                {
                    objResult.Msg = "批量制作的礼券里面有重复的礼券编码，请重新制定规则。";
                    return objResult;
                }
                // A code is rejected at exactly 17 characters, which the message reserves for
                // front-desk tickets, and at more than 20.
                if (code.Length == 17)
                {
                    objResult.Msg = "前台礼券编码为17位，为避免重复纸质券编码长度不能等于17位，请重新制定规则。";
                    return objResult;
                }
                if (code.Length > 20)
                {
                    objResult.Msg = "按此编码规则指定的礼券号已超出设定长度20位，请重新制定规则。";
                    return objResult;
                }
                codes.Add(code);
            }
            // The codes are only returned here; persisting them is left to `Save`.
            objResult.Data = codes;
            objResult.Status = 1;
            return objResult;

        }
        #endregion

        #region 保存礼券；     
        /// <summary>
        /// 保存礼券。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ObjResult Save(List<GiftTicketM> model)
        {
            ObjResult objResult = new ObjResult { Status = 0 };
            // Every ticket is stamped as status "0" with the current user, time and branch,
            // overwriting whatever the client sent. All tickets are then inserted in a single
            // call.
            foreach (GiftTicketM m in model)
            {
                m.Status = "0";
                m.OperId = Sess.User.ID;
                m.OperDate = System.DateTime.Now;
                m.OperBranchId = Sess.User.OperBranchId;
            }
            GiftTicketMBiz.Proxy.InsertMList(model);
            objResult.Status = 1;
            return objResult;
        }
        #endregion

    }
}
