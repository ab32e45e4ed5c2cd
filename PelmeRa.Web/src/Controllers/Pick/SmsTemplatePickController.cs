/*
 * Builds the SQL WHERE fragment for picking SMS templates. It always requires a non-empty
 * Describe, then adds an exact Id match, a Name substring match and a ParentId match on alias b
 * from the optional filters. Single quotes in each value are doubled before the value is embedded
 * in the SQL.
 */
using ZalvoRa.Core;
using PelmeRa.Model.SMS;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SmsTemplatePickController : PickController<SmsTemplate>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string id = BaseUtil.VarToStr(queryParam.Id).Trim();
            string name = BaseUtil.VarToStr(queryParam.Name).Trim();
            string smsTemplateClsId = string.Empty;
            string where = "";
            where += " isnull(a.Describe,'')<>''  ";

            // An empty or whitespace-only Id adds no condition, because it was trimmed first.
            if (!string.IsNullOrEmpty(id))
            {
                where = where + " and  a.Id='" + id.Replace("'", "''") + "' ";
            }
            if (!string.IsNullOrEmpty(name))
            {
                where = where + " and a.Name like '%" + name.Replace("'", "''") + "%' ";
            }
            if (param != null)
            {
                // Only the SmsTemplateClsId key adds a condition; other keys are ignored, and its
                // value is not trimmed.
                foreach (var paramEntry in (JObject)param)
                {
                    if (paramEntry.Key == "SmsTemplateClsId")
                    {
                        smsTemplateClsId = paramEntry.Value.ToString();
                        where = where + "and b.ParentId='" + smsTemplateClsId.Replace("'", "''") + "' ";

                    }
                }
            }
            return where;
        }
    }
}
