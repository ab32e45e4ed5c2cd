/*
 * Supplies the branch pick list and picks the query from the SheetType and other values in the
 * caller's param. For the "PromotionBranch" sheet type, OnSqlFilter packs the non-empty query
 * fields and the session user's operator details into an encoded string. OnGetData decodes
 * ps.SqlFilter as SelectBranchParams and turns its fields into a SQL where clause, so both methods
 * must agree on that encoding. In every other case OnGetData passes ps.SqlFilter unchanged to a
 * PBranchBiz list method, chosen by whether param, openNewBranchParam and PageInfo are present.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick
{
    public class PBranchPickController : PelmeRa.Web.Controllers.Page.PickController<PBranch>
    {
        /// <summary>
        /// 加工参数
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam,dynamic param)
        {
            // Starting empty means a null param falls to the else branch and returns the match-all
            // filter.
            string sheetType = "";

            if(param != null)
            {
                sheetType = BaseUtil.VarToStr(param.SheetType);
            }

            if(sheetType == "PromotionBranch")
            {
                SelectBranchParams parameter = new SelectBranchParams();

                // Each field is copied only when non-empty, so a blank input leaves its property
                // unset and OnGetData adds no condition for it.
                if(!BaseUtil.IsEmpty(queryParam.Id))
                {
                    parameter.BranchId = BaseUtil.VarToStr(queryParam.Id);
                }

                if(!BaseUtil.IsEmpty(queryParam.BranchRegion))
                {
                    parameter.BranchRegion = BaseUtil.VarToStr(queryParam.BranchRegion);
                }

                if(!BaseUtil.IsEmpty(queryParam.PropertyId))
                {
                    parameter.PropertyId = BaseUtil.VarToStr(queryParam.PropertyId);
                }

                if(!BaseUtil.IsEmpty(queryParam.Name))
                {
                    parameter.Name = BaseUtil.VarToStr(queryParam.Name);
                }

                // Operator details come from the session, not from the request.
                parameter.OperId = Sess.User.ID;
                parameter.OperBranchId = Sess.User.OperBranchId;
                parameter.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
                
                return StrUtil.EncodeParams(parameter);
            }
            else
            {
                // " 1=1 " is a where clause true for every row, so other sheet types get no filter
                // from here.
                return " 1=1 ";
            }
        }
        protected override object OnGetData(ZalvoRa.Core.EntityParams ps)
        {
            dynamic param = ps.Param;

            if(param != null)
            {
                string sheetType = BaseUtil.VarToStr(param.SheetType);

                if(sheetType == "PromotionBranch")
                {
                    SelectBranchParams queryParam = StrUtil.DecodeParams(ps.SqlFilter,typeof(SelectBranchParams)) as SelectBranchParams;

                    // Starting with " 1=1 " lets each condition below be appended with " and "
                    // whether or not any came before it.
                    string queryWherePart = " 1=1 ";

                    if(!BaseUtil.IsEmpty(queryParam.BranchId))
                    {
                        queryWherePart = queryWherePart + " and a.Id=" + SqlUtil.GetSQLValue(queryParam.BranchId);
                    }

                    if(!BaseUtil.IsEmpty(queryParam.BranchRegion))
                    {
                        queryWherePart = queryWherePart + " and a.BranchRegion=" + SqlUtil.GetSQLValue(queryParam.BranchRegion);
                    }

                    if(!BaseUtil.IsEmpty(queryParam.PropertyId))
                    {
                        queryWherePart = queryWherePart + " and a.Property=" + SqlUtil.GetSQLValue(queryParam.PropertyId);
                    }

                    if(!BaseUtil.IsEmpty(queryParam.Name))
                    {
                        // Name matches as a substring, and single quotes are doubled so a value
                        // like O'Neil stays inside the literal as O''Neil.
                        queryWherePart = queryWherePart + " and a.Name like '%" + queryParam.Name.Replace("'","''") + "%'";
                    }

                    if(BaseUtil.VarToStr(ps.FieldValue) != "")
                    {
                        // A typed search value matches Id exactly, or MnemonicCode or Name as
                        // substrings; the brackets keep these or-terms inside the and-chain.
                        queryWherePart = queryWherePart + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + BaseUtil.VarToStr(ps.FieldValue).Replace("'","''") + "%' or a.Name like '%" + BaseUtil.VarToStr(ps.FieldValue).Replace("'","''") + "%') ";
                    }

                    EntityParams parameter = new EntityParams();
                    parameter.SqlFilter = queryWherePart;
                    parameter.PagerInfo = ps.PagerInfo;

                    // The built clause is passed instead of ps.SqlFilter, because ps.SqlFilter
                    // here holds the encoded parameters.
                    return DataBiz<PBranchBiz>.Proxy.ListByParams(ps.PagerInfo,ps.FieldName,ps.FieldValue,Sess.User.ID,parameter.SqlFilter);
                }
                else
                {
                    // With no openNewBranchParam, a PageInfo value on param picks ListByParamsVip
                    // over ListByParams; both take ps.SqlFilter as given.
                    if(param.openNewBranchParam == null)
                    {
                        if(param.PageInfo == null)
                        {
                            return DataBiz<PBranchBiz>.Proxy.ListByParams(ps.PagerInfo,ps.FieldName,ps.FieldValue,Sess.User.ID,ps.SqlFilter);
                        }
                        else
                        {
                            return DataBiz<PBranchBiz>.Proxy.ListByParamsVip(ps.PagerInfo,ps.FieldName,ps.FieldValue,Sess.User.ID,ps.SqlFilter);
                        }
                    }
                    else
                    {
                        // The openNewBranchParam value is handed to ListByParamsExceptSelf as its
                        // last argument.
                        string lastBranchPageInfo = param.openNewBranchParam;

                        return DataBiz<PBranchBiz>.Proxy.ListByParamsExceptSelf(ps.PagerInfo,ps.FieldName,ps.FieldValue,Sess.User.ID,ps.SqlFilter,lastBranchPageInfo);
                    }
                }
            }
            else
            {
                // Without param there is no sheet type to check, so the plain list runs with
                // ps.SqlFilter.
                return DataBiz<PBranchBiz>.Proxy.ListByParams(ps.PagerInfo,ps.FieldName,ps.FieldValue,Sess.User.ID,ps.SqlFilter);
            }
        }
    }
}
