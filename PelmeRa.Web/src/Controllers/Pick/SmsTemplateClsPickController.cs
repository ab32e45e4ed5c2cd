/*
 * Builds the SQL condition for picking SMS template classes. Only classes flagged for group
 * sending whose Id has at most 4 characters are kept, optionally narrowed by the Id and Name typed
 * in the query.
 */
using ElleRio;
using PelmeRa.Model;
using PelmeRa.Model.SMS;
using System;
using System.Web;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Pick
{
    using PelmeRa.Web.Controllers.Page;
    using System.Web.Mvc;


    public class SmsTemplateClsPickController :PickController<SmsTemplateCls>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string id = BaseUtil.VarToStr(queryParam.Id).Trim();
            string name = BaseUtil.VarToStr(queryParam.Name).Trim();
            string filter = "";
            filter += " a.GroupSendFlag ='1' and len(a.Id)<=4 ";
            // Inputs are trimmed, so blank ones add no condition. Id must match exactly, while
            // Name matches any substring through like.
            if (!string.IsNullOrEmpty(id))
            {
                filter += " and  a.Id='" + id.Replace("'", "''") + "' ";
            }
            if (!string.IsNullOrEmpty(name))
            {

                filter += " and a.Name like '%" + name.Replace("'", "''") + "%' ";
            }
            return filter;
        }
    }
}
