/*
 * Builds the SQL condition for picking branches from the caller's param object, starting at 1=1
 * and appending one clause for each option that matches. BranchType selects a warehouse or a
 * delivery-unit mode, and property excludes groups of Property codes. OperatorGrant narrows the
 * results, or in delivery mode widens them, through the current user's OperatorBranchGrant rows.
 * With a null param no filter is added.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BranchBasePickController : PickController<Branch>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string sqlStr = " 1=1 ";
            //组织类型过滤
            if (param != null)
            {
                string strbranchtype = param.property;
                string strbranchid = param.BranchId;
                string strtype = param.BranchType;
                string gainGrant = param.OperatorGrant;
                if (strbranchid != null)
                {
                    strbranchid = strbranchid.Replace("'", "''");
                }

                if (!string.IsNullOrEmpty(strtype))
                {
                    if (strtype == "GetWarehouse")
                    {
                        if (!string.IsNullOrEmpty(strbranchid))
                        {
                            // GetWarehouse keeps the branch itself and its children with Property
                            // 9.
                            sqlStr += " and (a.Id='" + strbranchid + "' or (a.ParentId='" + strbranchid + "' and a.Property='9')) ";
                        }
                        else
                        {
                            // With no branch id, 1=0 replaces the condition, so nothing is
                            // returned even after later clauses append to it.
                            sqlStr = " 1=0 ";
                        }
                    }
                    //如果是选择送货单位时 不能选择设备科和项目点
                    else if (strtype == "DeliveryBranch")
                    {
                        // This parenthesis is closed after the optional grant clause, so that or
                        // widens only the delivery-flag test.
                        sqlStr += " and (a.DeliveryFlag='1' ";
                        if (!string.IsNullOrEmpty(gainGrant) && gainGrant == "deliverynoteItemDetail")
                        {
                            sqlStr += "or a.Id IN (SELECT BranchId FROM dbo.OperatorBranchGrant {where} OperId='" + Sess.User.ID + "') ";
                        }
                        sqlStr += ")";
                    }
                }
                // These property checks can overlap: with 8, this clause and the general one below
                // add the same exclusions, and with 6 the general one adds nothing new.
                if (!string.IsNullOrEmpty(strbranchtype) && BaseUtil.VarToStr(strbranchtype) == "8")
                {
                    sqlStr += " and a.Property<>'8' and a.Property<>'7' and a.Property <> '9'";
                }
                if (!string.IsNullOrEmpty(strbranchtype) && BaseUtil.VarToStr(strbranchtype) == "6")
                {
                    sqlStr += " and a.Property<>'6' and a.Property<>'7' and a.Property<>'8' and a.Property <> '9'";
                }
                //过滤掉分公司 
                if (!string.IsNullOrEmpty(strbranchtype) && strbranchtype != "9" && strbranchtype != "_5")
                {
                    sqlStr += " and a.Property<>'8' and a.Property<>'7' and a.Property <> '9'";
                }
                //过滤非项目点和设备科警卫科中心
                if (!string.IsNullOrEmpty(strbranchtype) && strbranchtype == "center")
                {
                    sqlStr += " and a.deliveryFlag=1 and a.Property <> '9'";
                }
                // 过滤特殊配送机构
                if (!string.IsNullOrEmpty(strbranchtype) && strbranchtype == "9")
                {
                    // If strbranchid is null, string.Format writes it as empty text, giving
                    // a.Id!=''.
                    sqlStr += string.Format(" and a.Property<>'9' and a.Id!='{0}' ", strbranchid);
                }
                //过滤一楼药房
                if (!string.IsNullOrEmpty(strbranchtype) && strbranchtype == "7")
                {
                    sqlStr += " and a.Property<>'6' ";
                }

                // Any other OperatorGrant value limits results to branches granted to the current
                // user. deliverynoteItemDetail only widens the DeliveryBranch filter above.
                if (!string.IsNullOrEmpty(gainGrant) && gainGrant != "deliverynoteItemDetail")
                {
                    sqlStr += " and a.Id IN (SELECT BranchId FROM dbo.OperatorBranchGrant {where} OperId='" + Sess.User.ID + "') ";
                }
            }
            return sqlStr;
        }
    }
}
