/*
 * Builds the SQL condition used when picking assembly (BOM) sheets. An optional keyword search on
 * one or two columns of alias a is added to a 1=1 base. Sheets whose entries fall outside a
 * branch's management scope are then excluded. The {where} tokens are returned unreplaced.
 */
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 组装单选取
    /// </summary>
    public class BOMPickController :PickController<BOM>
    {
        protected override string OnSqlFilter(dynamic queryParam,dynamic param)
        {
            string sqlStr = " 1=1 ";
            string strfiled = BaseUtil.VarToStr(queryParam.FieldName);
            string strvalue = BaseUtil.VarToStr(queryParam.FieldValue);
            // The search is added only when both name and value are non-empty and the name holds
            // just word characters and semicolons, because the name is spliced in unquoted.
            if (!string.IsNullOrEmpty(strfiled) && !string.IsNullOrEmpty(strvalue) && Regex.IsMatch(strfiled, @"^[\w;]+$"))
            {
                // Doubling quotes keeps the value inside the LIKE literal, so it's becomes
                // '%it''s%'.
                strvalue = strvalue.Replace("'", "''");
                StringBuilder sqlBuilder = new StringBuilder();
                // FieldName "Code;Name" matches a.Code or a.Name, in parentheses so the or stays
                // inside the search; any names after the second are ignored.
                if (strfiled.Contains(';'))
                {
                    string[] fields = strfiled.Split(';');
                    //F5 查询的SQL
                    sqlBuilder.Append(" and (a." + fields[0] + " like '%" + strvalue + "%' ");
                    sqlBuilder.Append(" or a." + fields[1] + " like '%" + strvalue + "%') ");
                }
                else
                {
                    //F5 查询的SQL
                    sqlBuilder.Append("and a." + strfiled + " like '%" + strvalue + "%' ");
                }
                sqlStr = sqlStr + sqlBuilder.ToString();
            }
            string branchId = BaseUtil.VarToStr(param.branchId);
            if (branchId != null)
            {
                branchId = branchId.Replace("'", "''");
            }
            // A sheet is dropped when any BOMEntry item is missing from a branch's manage-scope
            // entries. A scope with no entries (count 0) sets no limit. The passed branchId and
            // the operator's branch are both checked, and failing either one excludes the sheet.
            sqlStr = sqlStr + @"and Id not in
                                    (
                                    select SheetId from BOMEntry {where}
                                     (
	                                     ((SELECT COUNT(1) from BranchManageScopeEntry {where} ScopeId=(select ManageScope from Branch {where}  Branch.Id ='" + branchId + @"')) > 0) 
	                                     and
	                                     ItemId not in(select ItemId from BranchManageScopeEntry {where} ScopeId in (select ManageScope from Branch {where} Id = '" + branchId + @"'))
                                    )
                                    or
                                    (
	                                     ((SELECT COUNT(1) from BranchManageScopeEntry {where} ScopeId=(select ManageScope from Branch {where}  Branch.Id ='"+Sess.User.OperBranchId+@"')) > 0) 
	                                     and
	                                    ItemId not in(select ItemId from BranchManageScopeEntry {where} ScopeId in (select ManageScope from Branch {where} Id = '" + Sess.User.OperBranchId + @"'))
                                    )
                                    )";
            return sqlStr;
        }
    }
}
