/*
 * Builds the customer picker's filter and chooses how its rows are fetched, keyed by the caller's
 * sheet type. OnSqlFilter turns search fields and options into a SQL condition fragment. For sheet
 * groups 1 and 3 it returns an encoded SelectCustomerParams string instead. OnGetData reads the
 * same sheet type, decodes that string from ps.SqlFilter and lists customers through the procedure
 * call, or leaves the plain fragment to the base query. Both methods must map a sheet type to the
 * same group through GetSheetTypeGroup, or OnGetData would decode a plain SQL fragment.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class CustomerPickController : PickController<Customer>
    {

        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starting with " 1=1 " lets each later condition be appended with a leading AND,
            // whichever ones apply.
            string SqlFilter = " 1=1 ";
            string Param = null;
            string crId = null;
            if (queryParam != null)
            {
                foreach (var qp in (JObject)queryParam)
                {
                    // Empty or missing values are skipped, so a blank search box adds no
                    // condition.
                    string qcs = BaseUtil.VarToStr(qp.Value);
                    if (!string.IsNullOrEmpty(qcs))
                    {
                        if (qp.Key == "Id")
                        {
                            Param = qcs;
                            // The text is matched as a substring of mnemonic code, name, Id or
                            // mobile. Quotes are doubled, so O'Neil becomes O''Neil inside the
                            // literal.
                            SqlFilter += string.Format(" AND (a.MnemonicCode LIKE '%{0}%' OR a.Name LIKE '%{0}%' OR a.Id LIKE '%{0}%' OR a.Mobile LIKE '%{0}%')", qcs.Replace("'", "''"));
                        }
                        else if (qp.Key == "CustomerRegionId")
                        {
                            crId = qcs;
                            SqlFilter += string.Format(" AND a.CustomerRegionId = '{0}'", qcs.Replace("'", "''"));
                        }
                    }

                }
            }

            string _sheetType = "";
            string customerId = null;
            if (param != null)
            {
                foreach (var p in (JObject)param)
                {
                    if (p.Key == "SheetType")
                        _sheetType = p.Value.ToString();
                    else if (p.Key == "CustomerId")
                        customerId = p.Value.ToString();
                    else if (p.Key == "StatusIn")
                    {
                        // A value such as "(1,'2')" is rebuilt by BuildInList into "('1','2')".
                        SqlFilter = SqlFilter + " and a.Status in " + BuildInList(p.Value.ToString());
                    }
                }

                // With HideStop "1", only rows whose Status is '1' remain.
                if (BaseUtil.VarToStr(param.HideStop) == "1")
                {
                    SqlFilter += " and a.[Status] = '1' ";
                }

            }

            // These parameters repeat the search inputs and add the operator's identity and grant
            // flag. Groups 1 and 3 return them instead of SqlFilter, so the StatusIn and HideStop
            // conditions never reach that path.
            var sp = new SelectCustomerParams();
            sp.SheetType = _sheetType;
            sp.OperId = user.ID;
            sp.OperBranchId = user.OperBranchId;
            sp.OperSuperGrantFlag = user.SuperGrantFlag;
            sp.CustomerId = customerId;
            sp.Param = Param;
            sp.CustomerRegionId = crId;

            int sheettypegroup = GetSheetTypeGroup(_sheetType);

            // Groups 1 and 3 return early, so the branch-scope setting below only applies to group
            // 2 and to an empty sheet type.
            if (sheettypegroup == 1)//销售单
            {
                return ZalvoRa.Core.StrUtil.EncodeParams(sp);
            }
            else if (sheettypegroup == 2)//加盟意向书
            {
                SqlFilter += " and a.LeagueFlag='1'";
            }
            else if (sheettypegroup == 3)// 供应链单据都是这个单子
            {
                return ZalvoRa.Core.StrUtil.EncodeParams(sp);
            }

            // When the system setting is "1", rows are limited to branches listed by
            // Bi_Fn_Get_Branch('AllChildOrgan', …) for the operator's branch.
            if ("1".Equals(DataBiz<MiscBiz>.Proxy.GetSystemValue("Customer_BrowseCustomer_CurrentBranch", "")))
            {
                SqlFilter += string.Format(" and a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','{0}'))", Sess.User.OperBranchId);
            }

            return SqlFilter;
        }
        /// <summary>
        /// Strips outer parentheses, splits on commas, unwraps items already in quotes and
        /// re-quotes them all. For example, "(1, 'a''b')" gives "1" → '1' and 'a''b' → a'b →
        /// 'a''b', so the result is ('1','a''b'). An empty value yields (''). A comma inside a
        /// quoted item is still split.
        /// </summary>
        private static string BuildInList(string value)
        {
            var items = new List<string>();
            foreach (var part in value.Trim().TrimStart('(').TrimEnd(')').Split(','))
            {
                var s = part.Trim();
                if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
                    s = s.Substring(1, s.Length - 2).Replace("''", "'");
                items.Add("'" + s.Replace("'", "''") + "'");
            }
            return "(" + string.Join(",", items) + ")";
        }

        protected override object OnGetData(EntityParams ps)
        {
            var value = ps.Param;
            string _sheetType = "";

            if (value != null && value.SheetType != null)
            {
                _sheetType = value.SheetType;
            }
            // A missing SheetType becomes "", so it falls into group 0 and the base query,
            // matching what OnSqlFilter produced.
            int sheettypegroup = GetSheetTypeGroup(_sheetType);

            if (sheettypegroup == 1)//销售单
            {
                SelectCustomerParams cp = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectCustomerParams)) as SelectCustomerParams;

                return EntityBiz<CustomerBiz, Customer>.Proxy.ListCustomerByProc(ps.PagerInfo, cp);
            }
            else if (sheettypegroup == 2)//加盟意向书
            {
                return base.OnGetData(ps);
            }
            else if (sheettypegroup == 3)// 供应链单据都是这个单子
            {
                var cp = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectCustomerParams)) as SelectCustomerParams;
                // The grant flag is taken again from the session user at fetch time, replacing the
                // value encoded during filtering.
                cp.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
                return EntityBiz<CustomerBiz, Customer>.Proxy.ListCustomerByProc(ps.PagerInfo, cp);
            }
            else
            {
                return base.OnGetData(ps);
            }
        }

        /// <summary>
        /// "" maps to 0, the listed sale codes to 1 and "League" to 2. Any other code, including an
        /// unknown one or null, falls to default and gives 3.
        /// </summary>
        public int GetSheetTypeGroup(string sheetType)
        {
            var sheettype = 0;
            switch (sheetType)
            {
                case "":
                    sheettype = 0;
                    break;
                case "SO"://销售单
                    sheettype = 1;
                    break;
                case "SI"://销售订单
                    sheettype = 1;
                    break;
                case "SR"://销售退货单
                    sheettype = 1;
                    break;
                case "RI"://预收款单
                    sheettype = 1;
                    break;
                case "BJ"://报价单
                    sheettype = 1;
                    break;
                case "CF"://合同执行单
                    sheettype = 1;
                    break;
                case "CS"://进度结算单
                    sheettype = 1;
                    break;
                case "CY"://合同约定结算单
                    sheettype = 1;
                    break;
                case "QC"://签收结算单
                    sheettype = 1;
                    break;
                case "MS"://质量保修结算单
                    sheettype = 1;
                    break;
                case "League"://加盟意向书
                    sheettype = 2;
                    break;
                default:                    //供应链
                    sheettype = 3;
                    break;
            }
            return sheettype;
        }
    }

}
