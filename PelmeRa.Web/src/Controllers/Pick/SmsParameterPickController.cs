/*
 * Builds the SQL condition that limits which SMS parameters can be picked, based on the template
 * class Id in param. A few known class Ids get their own rules. Any other Id matches parameters
 * with no class, plus those whose class equals the first 2, 4 or 6 characters of the Id.
 */
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.SMS;
using System;
using System.Web;

namespace PelmeRa.Web.Controllers.Pick
{
    using ElleRio;
    using PelmeRa.Web.Controllers.Page;
    using System.Web.Mvc;


    public class SmsParameterPickController :PickController<SmsParameter>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string smsTemplateClsId = BaseUtil.VarToStr(param.SmsTemplateClsId);
            string filter = "";
            if (smsTemplateClsId == "S403")
            {
                if (smsTemplateClsId.Length > 1)
                {
                    // Single quotes are doubled so the value stays inside its SQL string literal.
                    // For "S403" this branch gives a.SmsTemplateClsId='S4' or
                    // a.SmsTemplateClsId='S403'. No 6-character prefix is added, because the Id
                    // has only 4 characters.
                    filter += " a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 2).Replace("'", "''") + "' ";
                }
                if (smsTemplateClsId.Length > 3)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 4).Replace("'", "''") + "' ";
                }
                if (smsTemplateClsId.Length > 5)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 6).Replace("'", "''") + "' ";
                }
            }
            else if (smsTemplateClsId == "S116")
            {
                if (smsTemplateClsId.Length > 3)
                {
                    filter += " a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 4).Replace("'", "''") + "' ";
                }

                if (smsTemplateClsId.Length > 5)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 6).Replace("'", "''") + "' ";
                }
            }
            else if (smsTemplateClsId == "S404" || smsTemplateClsId == "S405" || smsTemplateClsId == "S406")
            {
                if (smsTemplateClsId.Length > 3)
                {
                    filter += "(a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 4).Replace("'", "''") + "'";
                    // For S404 to S406, parameters of that exact class match. Unclassified
                    // parameters also match when their Name is in the fixed list of common fields.
                    filter += " or ( a.SmsTemplateClsId is null or len(a.SmsTemplateClsId ) = 0) and a.Name  in ('公司名称','称呼','当前日期','当前时间','会员卡号','会员姓名','可用积分','会员卡余额'))";
                }
            }
            else
            {
                // S203 removes the parameter named '充值金额' only from rows whose class is null.
                // Since and binds tighter than or, rows with an empty class string still match
                // whatever their name.
                if (smsTemplateClsId == "S203")
                {
                    filter = @" a.SmsTemplateClsId is null and a.Name <>'充值金额'
                                  or len(a.SmsTemplateClsId ) = 0  ";
                }
                else
                {
                    filter = @" a.SmsTemplateClsId is null 
                                  or len(a.SmsTemplateClsId ) = 0 ";
                }
                // Example: "S20101" gives the unclassified rows plus classes 'S2', 'S201' and
                // 'S20101'. An empty Id adds no prefixes.
                if (smsTemplateClsId.Length > 1)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 2).Replace("'", "''") + "' ";
                }
                if (smsTemplateClsId.Length > 3)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 4).Replace("'", "''") + "' ";
                }
                if (smsTemplateClsId.Length > 5)
                {
                    filter += " or a.SmsTemplateClsId='" + smsTemplateClsId.Substring(0, 6).Replace("'", "''") + "' ";
                }
            }
            // The parentheses keep the or terms together as a single condition.
            return " (" + filter + ") ";
        }
    }
}
