/*
 * Builds the WHERE fragment for the gift ticket picker from the Status and GiftTicketClsId values
 * in param, and ignores queryParam.
 */
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using System;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 选择控件----获取 购物券
    /// <remarks> 通用查询</remarks>
    /// </summary>
    public class GiftTicketPickController : PickController<GiftTicketM>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string f = " 1=1  ";
            // Without param, no condition is added, so ' 1=1  ' matches all rows.
            if (param == null)
            {
                return f;
            }
            string Status = param.Status;
            string GiftTicketClsId = param.GiftTicketClsId;

            if (!string.IsNullOrEmpty(Status))
            {
                // Single quotes are doubled before embedding, so Status A'B becomes 'A''B'. Each
                // nonempty value adds one AND.
                f = f + " AND a.Status = '" + Status.Replace("'", "''") + "'";
            }
            if (!string.IsNullOrEmpty(GiftTicketClsId))
            {
                f = f + " AND a.GiftTicketClsId = '" + GiftTicketClsId.Replace("'", "''") + "'";
            }
            return f;
        }

    }
}
