/*
 * Handles a report's calculated columns and its column relation mappings. A formula made of column
 * headers, the operators + - * / ( ) and plain numbers is turned into column codes by DecCalcExpr,
 * which also builds a Sum-based aggregate form and a row-level SQL form. ExcCalcExpr turns a
 * stored code formula back into headers for editing. Before anything is written, SaveCalcCol
 * test-runs the code formula on a one-row DataTable through FixCalcColumns and ConvertExpression,
 * then stores the setup row and keeps a total-column record for decimal columns. Every value put
 * into a quoted SqlFilter literal first passes through EscapeSqlValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using ZalvoRa.Core;
using System.Security.Cryptography;
using System.Drawing;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using Newtonsoft.Json;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.ViewModel;
using PelmeRa.Web.Models;
using PelmeRa.Bll.NewReport;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : Page.BasePageController
    {
        /// <summary>
        /// 获取配置好的计算列信息
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public object GetCalcExprSetting(string sysReportId,string code)
        {
            List<PelmeRa.Model.SysReportSetup> list = ReportSetupBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "SortNo",
                SqlFilter = string.Format(" a.SysReportId='{0}' and a.isCalc=0 and a.DbType not in ('date','datetime') AND PrimaryKey IS NULL ",EscapeSqlValue(sysReportId))
            });
            int columnCountPerRow = 5;
            string resultArr = "";
            // The out and ref arguments are filled by GetReportSetupList, so the starting values
            // of columnCountPerRow and resultArr are only placeholders.
            var cols = ReportDataUtil.GetReportSetupList(sysReportId, out columnCountPerRow, ref resultArr, user.ID);
            var c2 = cols.Where(a => !a.IsCalc);
            SysReportSetup col = null;
            if (!string.IsNullOrEmpty(code))
            {
                // Loading the column is only done when a code is given, so a request for a new
                // column returns col as null.
                col = ReportSetupBiz.Proxy.SearchByParams(new EntityParams()
                {
                    OrderBy = "SortNo",
                    SqlFilter = string.Format(" a.SysReportId='{0}' and a.ColumnCode='{1}' ", EscapeSqlValue(sysReportId), EscapeSqlValue(code))
                });
                if (col != null)
                {
                    // The stored formula holds column codes; it is turned back into column headers
                    // here so the editor shows the same text the user typed.
                    col.CalcExpr = ExcCalcExpr(col.CalcExpr, sysReportId);
                }
            }
           
            return new
            {
                cols = c2.Select(a => { a.ColumnHeader = string.IsNullOrEmpty(a.ColumnHeaderCap2) ? a.ColumnHeader : a.ColumnHeaderCap2 + "_" + a.ColumnHeader; return a; }),
                col = col
            };
        }


        [System.Web.Http.HttpPost]
        public ObjResult SaveCalcCol(SysReportSetup col)
        {
            var result = new ObjResult();
            try
            {
                string sysReportId = col.SysReportId;
                string colName = col.ColumnHeader;
                string dbType = col.DbType;
                string calcExpr = col.CalcExpr;
                string calcExprs = col.CalcExprs;
                string[] calcExprArr = col.CalcExprArr;
                string columnCode = col.ColumnCode;
                string formatString = col.FormatString;
                string aggregateFunc = col.AggregateFunc;
                
                // Only decimal columns keep their aggregate function; every other type is saved
                // with "none".
                aggregateFunc = dbType == "decimal" ? aggregateFunc : "none";
               
                string calcExprCode = "";
                string sqlCalcExpr = "";
                string symbol = "#/()+-*\\@!=&%$.'^！;:：[],><~{}【】￥……|?。、？";
                // A null column name makes this loop throw, and the outer catch returns the
                // exception message instead of a validation message.
                foreach (var one in colName)
                {
                    if (symbol.Contains(one))
                    {
                        result.Msg = "列名称包含特殊字符，请重新输入。";
                        return result;
                    }
                }
                // Besides the code formula it returns, this fills calcExprCode with the Sum-based
                // aggregate formula and sqlCalcExpr with the row-level SQL formula. A literal that
                // is neither a known header nor a plain number throws an ArgumentException, which
                // ends up in result.Msg.
                string calcExprCol = DecCalcExpr(calcExpr, calcExprArr, sysReportId, ref calcExprCode, ref sqlCalcExpr);
                // When the name or the translated formula is empty, nothing is saved, yet the
                // method still reports Status 1.
                if (!string.IsNullOrEmpty(colName) && !string.IsNullOrEmpty(calcExprCol))
                {
                    // The formula is test-evaluated before any database write, so a formula that
                    // fails evaluation leaves the stored setup and total columns unchanged.
                    if (!FixCalcColumns(sysReportId, columnCode, calcExprCol,dbType))
                    {
                        result.Msg = "计算公式不支持，请重新输入。";
                        return result;
                    }
                    // A non-empty ColumnCode means an existing calculated column is being edited;
                    // an empty one means a new column is being added.
                    if (!string.IsNullOrEmpty(columnCode))
                    {
                        ReportBiz.Proxy.UpdateSysReportCalcSetup(sysReportId, colName, colName, calcExprCol, dbType, columnCode, sqlCalcExpr, formatString, calcExprs, aggregateFunc); //保存列配置的计算公式
                        SysReportTotalCol totalCol = ReportTotalColBiz.Proxy.SearchByParams(new EntityParams()
                        {
                            SqlFilter = string.Format("a.SysReportId='{0}' and a.ColumnCode='{1}'", EscapeSqlValue(sysReportId), EscapeSqlValue(columnCode))
                        });
                        // Keeps the total-column record in step with the type. A record that
                        // exists is deleted when the column is no longer decimal, and is otherwise
                        // given the new header and formulas. When no record exists, one is
                        // inserted only for decimal columns.
                        if (totalCol != null)
                        {
                            if (dbType != "decimal")
                                ReportTotalColBiz.Proxy.Delete(totalCol.Id.ToString());
                            else
                            {
                                totalCol.ColumnHeader = colName;
                                totalCol.CalcExpr = calcExprCol;
                                totalCol.CalcExprCode = calcExprCode;
                                ReportTotalColBiz.Proxy.Update(totalCol);
                            }
                        }
                        else
                        {
                            if (dbType == "decimal")
                                ReportTotalColBiz.Proxy.Insert(new SysReportTotalCol()
                                {
                                    SysReportId = sysReportId,
                                    AreaColCode = columnCode,
                                    ColumnCode = columnCode,
                                    ColumnDesc = colName,
                                    ColumnHeader = colName,
                                    DisplayFlag = true,
                                    PrintFlag = true,
                                    CalcExpr = calcExprCol,
                                    CalcExprCode = calcExprCode
                                });
                        }
                    }
                    else
                    {
                        // The duplicate-name check only runs on insert, so renaming an existing
                        // column to a name already in use is not rejected here.
                        if (ReportBiz.Proxy.IsExitCalcCol(sysReportId, colName))
                        {
                            result.Msg = "列名称重复，请重新输入。";
                            return result;
                        }
                        // ColumnCode starts as the column name because the final code depends on
                        // the database Id, which is known only after the insert. SortNo 9999
                        // places the new column after columns with lower sort numbers in the
                        // SortNo-ordered lists.
                        SysReportSetup setup = new SysReportSetup()
                            {
                                SysReportId = sysReportId,
                                ColumnCode = colName,
                                ColumnDesc = colName,
                                ColumnHeader = colName,
                                SortNo = 9999,
                                DisplayFlag = true,
                                PrintFlag = true,
                                GroupcolumnFlag = false,
                                DbType = dbType,
                                DefaultValue = "",
                                AggregateFunc = aggregateFunc,
                                FooterText = "",
                                FormatString = formatString,
                                X = "",
                                Y = "",
                                Width = "80px",
                                Height = "",
                                Color = "",
                                Font = "",
                                Fontsize = "",
                                Alignment = "0",
                                IsCalc = true,
                                CalcExpr = calcExprCol,
                                SqlExpr = sqlCalcExpr,
                                CalcExprArr = calcExprArr,
                                CalcExprs = calcExprs
                            };
                        SysReportSetupBiz.Proxy.Insert(setup);
                        // The Id set by the insert decides success. For example, Id 42 gives the
                        // code "CC42", which needs a second write to store.
                        if (!BaseUtil.Dequal(setup.Id, 0))
                        {
                            setup.ColumnCode = "CC" + Convert.ToInt32(setup.Id);
                            SysReportSetupBiz.Proxy.Update(setup);
                        }
                        else
                        {
                            result.Msg = "新增失败。";
                            return result;
                        }
                        //判断报表统计表
                        SysReportTotalCol totalCol = ReportTotalColBiz.Proxy.SearchByParams(new EntityParams()
                        {
                            SqlFilter = string.Format("a.SysReportId='{0}' and a.ColumnCode='{1}'", EscapeSqlValue(sysReportId), EscapeSqlValue(setup.ColumnCode))
                        });
                        if (totalCol != null)
                        {
                            totalCol.ColumnHeader = colName;
                            totalCol.CalcExpr = calcExprCol;
                            totalCol.CalcExprCode = calcExprCode;
                            ReportTotalColBiz.Proxy.Update(totalCol);
                        }
                        else
                        {
                            if (dbType == "decimal")
                                ReportTotalColBiz.Proxy.Insert(new SysReportTotalCol()
                                {
                                    SysReportId = sysReportId,
                                    AreaColCode = setup.ColumnCode,
                                    ColumnCode = setup.ColumnCode,
                                    ColumnDesc = colName,
                                    ColumnHeader = colName,
                                    DisplayFlag = true,
                                    PrintFlag = true,
                                    CalcExpr = calcExprCol,
                                    CalcExprCode = calcExprCode
                                });
                        }
                    }
                }
                result.Status = 1;
                return result;
            }
            catch(Exception ex)
            {
                // Any exception from validation, translation or the data layer is returned as the
                // message, with Status left unset.
                result.Msg = ex.Message;
                return result;
            }
        }

        [System.Web.Http.HttpPost]
        public ObjResult DeleteCalc(SysReportSetup col)
        {
            var result = new ObjResult();
            try
            {
                if (!string.IsNullOrEmpty(col.ColumnCode))
                {
                    // Nothing is deleted when no column code is supplied, but the call still
                    // returns Status 1.
                    SysReportSetupBiz.Proxy.DelCalcCol(col.SysReportId, col.ColumnCode);
                }
                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// Reverses the header-to-code translation. The text is cut at each of + - * / ( ), and
        /// each run of characters between them is looked up as a ColumnCode among this report's
        /// non-calculated columns. A match is replaced by its ColumnHeader and anything else, such
        /// as a number, is kept as it is. For example, "A01/(A02+3)" with headers Price and Qty
        /// becomes "Price/(Qty+3)". Null or empty input returns an empty string.
        /// </summary>
        public static string ExcCalcExpr(string oldCalcExpr ,string reportId)
        {
            string calcExpr = "";
            string symbol = "+-*/()";
            List<SysReportSetup> reportSetups = ReportSetupBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "SortNo",
                SqlFilter = string.Format(" a.SysReportId='{0}' and a.isCalc=0 ",EscapeSqlValue(reportId))
            });
            if (!string.IsNullOrEmpty(oldCalcExpr))
            {
                string calHeaderCode = "";
                foreach (char one in oldCalcExpr)
                {
                    if (symbol.IndexOf(one) >= 0)
                    {
                        // Runs of operators such as ")*" produce an empty token, which is skipped
                        // so only the operator is copied.
                        if (!string.IsNullOrEmpty(calHeaderCode))
                        {
                            var reportSetup = reportSetups.Where(col => col.ColumnCode == calHeaderCode).FirstOrDefault();
                            if (reportSetup != null)
                            {
                                calcExpr += reportSetup.ColumnHeader;
                            }
                            else
                            {
                                calcExpr += calHeaderCode;
                            }
                            calHeaderCode = "";
                        }
                        calcExpr += one.ToString();
                    }
                    else
                    {
                        calHeaderCode += one.ToString();
                    }
                }
                // The last operand is not followed by an operator, so it is flushed here after the
                // loop.
                if (!string.IsNullOrEmpty(calHeaderCode))
                {
                    var reportSetup = reportSetups.Where(col => col.ColumnCode == calHeaderCode).FirstOrDefault();
                    if (reportSetup != null)
                    {
                        calcExpr += reportSetup.ColumnHeader;
                    }
                    else
                    {
                        calcExpr += calHeaderCode;
                    }
                    calHeaderCode = "";
                }
            }
            return calcExpr;
        }
        /// <summary>
        /// Checks a code formula by evaluating it with ADO.NET DataColumn expressions. Each
        /// non-calculated, non-date column becomes a typed column with one sample value. The
        /// formula, wrapped by ConvertExpression, is added as a computed column. Any exception
        /// while adding it, such as an unknown name or a type conversion failure, returns false.
        /// </summary>
        public static bool FixCalcColumns(string sysReportId,string columnCode, string calcExpr,string dbType)
        {
            List<SysReportSetup> cols = ReportSetupBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "SortNo",
                SqlFilter = string.Format(" a.SysReportId='{0}' and a.isCalc=0 and a.DbType not in ('date','datetime')",EscapeSqlValue(sysReportId))
            });
            DataTable dtEditResult = new DataTable();
            foreach (SysReportSetup col in cols)
            {
                if (col.DbType.ToLower() == "decimal")
                {
                    // Columns are added in the same order as cols, so the index-based assignment
                    // below lines up with the right column.
                    dtEditResult.Columns.Add(col.ColumnCode, Type.GetType("System.Decimal"));
                }
                else
                {
                    dtEditResult.Columns.Add(col.ColumnCode, Type.GetType("System.String"));
                }
            }
            DataRow drNew = dtEditResult.NewRow();
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].DbType.ToLower() == "decimal")
                {
                    // Every decimal column gets 666 and every text column gets "abc"; the
                    // concatenation check after the Add looks for both values.
                    drNew[i] = 666;
                }
                else
                {
                    drNew[i] = "abc";
                }
            }
            dtEditResult.Rows.Add(drNew);
            DataColumn dtEditNewColumn = new DataColumn();

            // Only the exact value "string" gives a text result; every other dbType is evaluated
            // as decimal, so text operands must convert to a number or the Add throws.
            if (dbType == "string")
            {
                dtEditNewColumn.DataType = Type.GetType("System.String");
            }
            else
            {
                dtEditNewColumn.DataType = Type.GetType("System.Decimal");
            }
            dtEditNewColumn.ColumnName = columnCode;
            // The divide-by-zero guard added by ConvertExpression lets a divisor that evaluates to
            // zero pass instead of failing the check.
            dtEditNewColumn.Expression = ConvertExpression(calcExpr);
            try
            {
                // Adding the expression column is what binds the column names and computes the
                // value for the sample row.
                dtEditResult.Columns.Add(dtEditNewColumn);
                // A text result holding both sample values means a text column was joined with a
                // number, for example "abc" + 666 giving "abc666". Such mixed formulas are
                // rejected.
                if (dtEditResult.Rows[0][dtEditNewColumn].ToString().Contains("abc") &&
                   dtEditResult.Rows[0][dtEditNewColumn].ToString().Contains("666"))
                {
                    return false;
                }
                
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 转化计算公式
        /// </summary>
        /// <param name="expr"></param> 
        /// <returns></returns>
        public static string ConvertExpression(string expr)
        {
            List<string> cols = new List<string>();

            // The Open balancing group pushes on "(" and pops on ")", and (?(Open)(?!)) fails when
            // any "(" is left unclosed, so the whole nested group after the "/" is captured.
            Regex r = new Regex(@"/\(((?<Open>\()|(?<-Open>\))|[^()])*(?(Open)(?!))\)");

            foreach (Match m in r.Matches(expr))
            {
                // The leading "/" is cut off and the group is wrapped in another pair of
                // parentheses, so "/(A02+3)" gives "((A02+3))".
                cols.Add("(" + m.Groups[0].Value.Substring(1) + ")");
            }

            // This only matches when a word character follows the "/" directly, so parenthesised
            // divisors already handled above are not captured twice.
            string sysSetupKHReg = @"/(\w+)";

            Regex sysHeaderR = new Regex(sysSetupKHReg);
            foreach (Match m in sysHeaderR.Matches(expr))
            {
                cols.Add("(" + m.Groups[1].Value + ")");
            }

            if (cols.Count == 0)
            {
                return expr;
            }

            StringBuilder sb = new StringBuilder();
            int i = -1;

            foreach (string col in cols)
            {
                i++;
                if (i == 0)
                {
                    sb.Append(col + " = 0");
                }
                else
                {
                    sb.Append("or " + col + " = 0");
                }
            }
            // IIF is the conditional function of the DataColumn expression syntax, so the zero
            // test and the original formula are evaluated together.
            return string.Format("IIF(({0}),0,{1})", sb.ToString(), expr);
        }
        /// <summary>
        /// Builds the same divisor list as ConvertExpression but wraps it in a SQL CASE WHEN
        /// instead of IIF. For example, "a.A01/a.A02" becomes "case when (a.A02) = 0 then 0 else
        /// a.A01/a.A02 end".
        /// </summary>
        public static string ConvertsSqlExpression(string expr)
        {
            List<string> cols = new List<string>();

            Regex r = new Regex(@"/\(((?<Open>\()|(?<-Open>\))|[^()])*(?(Open)(?!))\)");

            foreach (Match m in r.Matches(expr))
            {
                cols.Add("(" + m.Groups[0].Value.Substring(1) + ")");
            }

            string sysSetupKHReg = @"/(\w+)";

            Regex sysHeaderR = new Regex(sysSetupKHReg);
            foreach (Match m in sysHeaderR.Matches(expr))
            {
                cols.Add("(" + m.Groups[1].Value + ")");
            }

            if (cols.Count == 0)
            {
                return expr;
            }

            StringBuilder sb = new StringBuilder();
            int i = -1;

            foreach (string col in cols)
            {
                i++;
                if (i == 0)
                {
                    sb.Append(col + " = 0");
                }
                else
                {
                    sb.Append("or " + col + " = 0");
                }
            }
            return string.Format("case when {0} then 0 else  {1} end", sb.ToString(), expr);
        }

        /// <summary>
        /// 解析列设置的计算公式
        /// </summary>
        /// <param name="oldCalcExpr">原计算公式（表头表达式）</param>
        /// <param name="reportId">报表ID</param>
        /// <param name="calcExprCode">输出：计算公式（列表达式）</param>
        /// <returns></returns>
        private static string DecCalcExpr(string oldCalcExpr, string[] calcExprArr, string reportId, ref string calcExprCode, ref string sqlCalcExpr)
        {
            //sp和linq均不支持加减乘除这些 ,需要替换
            string temCalcExpr = "";//计算公式（列表达式）
            // Both ref outputs are cleared first, so values passed in by the caller are never
            // carried into the result.
            sqlCalcExpr = "";
            calcExprCode = "";
            string symbol = "+-*/()";
            int totalPageCardLines = 5;
            string resultArr = "";
            // Headers are matched against the non-calculated columns with the same "Cap2_Header"
            // prefix the editor shows, so a header must match that form exactly to be found.
            List<ReportSetup> cols = ReportDataUtil.GetReportSetupList(reportId, out totalPageCardLines, ref resultArr).FindAll(a => !a.IsCalc);
            cols.ForEach(a => a.ColumnHeader = string.IsNullOrEmpty(a.ColumnHeaderCap2) ? a.ColumnHeader : a.ColumnHeaderCap2 + "_" + a.ColumnHeader);

            // Only oldCalcExpr is checked for emptiness, but the tokens read come from
            // calcExprArr, so that array must be non-null whenever the text is non-empty.
            if (!string.IsNullOrEmpty(oldCalcExpr))
            {
                string calHeaderName = "";
                foreach (string str in calcExprArr)
                {
                    // Uses string IndexOf, so an empty token also counts as an operator: it adds
                    // nothing itself but ends the pending header name.
                    if (symbol.IndexOf(str) >= 0)
                    {
                        if (!string.IsNullOrEmpty(calHeaderName))
                        {
                            // Tokens between operators are joined back together before the lookup,
                            // so a header sent as several pieces still matches as a whole.
                            ReportSetup col = cols.Where(col1 => col1.ColumnHeader == calHeaderName).FirstOrDefault();
                            if (col != null)
                            {
                                temCalcExpr += col.ColumnCode;
                                sqlCalcExpr += "a." + col.ColumnCode;
                            }
                            else
                            {
                                // An operand that is not a known header must be a plain number,
                                // otherwise ToNumericOperand throws and the whole save fails.
                                string operand = ToNumericOperand(calHeaderName);
                                temCalcExpr += operand;
                                sqlCalcExpr += operand;
                            }
                            calHeaderName = "";
                        }
                        temCalcExpr += str;
                        sqlCalcExpr += str;
                    }
                    else
                    {
                        calHeaderName += str;
                    }
                }
                // The last operand is not followed by an operator, so it is resolved here after
                // the loop.
                if (!string.IsNullOrEmpty(calHeaderName))
                {
                    ReportSetup col = cols.Where(col1 => col1.ColumnHeader == calHeaderName).FirstOrDefault();
                    if (col != null)
                    {
                        temCalcExpr += col.ColumnCode;
                        sqlCalcExpr += "a." + col.ColumnCode;
                    }
                    else
                    {
                        string operand = ToNumericOperand(calHeaderName);
                        temCalcExpr += operand;
                        sqlCalcExpr += operand;
                    }
                    calHeaderName = "";
                }
            }

            // Builds the aggregate formula from the code formula, with k tracking the parenthesis
            // depth. Multiplication and anything inside parentheses stay inside one Sum. A
            // top-level "/" or "+"/"-" closes the current Sum. For example, "A01*A02" gives
            // "Sum(A01*A02)".
            string tempCode = "";
            int k = 0;
            bool hasDiv = false;
            string denominator = "";//分母
            string sqlDenominator = "";
            foreach (char c in temCalcExpr)
            {
                if (symbol.IndexOf(c) >= 0)
                {
                    //字符是[+-*/()] 中的一个
                    if (c == '(') { k++; tempCode += c; }
                    else if (c == ')') { k--; tempCode += c; }
                    else if (c == '*') { tempCode += c; }
                    else if (c == '/')
                    {
                        hasDiv = true;
                        // At depth 0 a division becomes a ratio of sums. For "A01/A02+A03",
                        // "Sum(A01)/" is emitted here and the next term becomes the denominator.
                        if (k == 0) { tempCode = "Sum(" + tempCode + ")"; calcExprCode += tempCode; calcExprCode += c; tempCode = ""; }
                        else { tempCode += c; }
                    }
                    else if (k == 0)
                    {
                        calcExprCode += "Sum(" + tempCode + ")";
                        calcExprCode += c;

                        // The term just closed after a "/" is the denominator. For "A01/A02+A03"
                        // this records "Sum(A02) = 0", and "Sum(A02)+" is emitted.
                        if (hasDiv)
                        {
                            if (string.IsNullOrEmpty(denominator))
                            {
                                denominator += "Sum(" + tempCode + ") = 0";
                            }
                            else
                            {
                                denominator += "or Sum(" + tempCode + ") =0";
                            }
                            hasDiv = false;
                        }
                        tempCode = "";
                    }
                    else { tempCode += c; }
                }
                else { tempCode += c; }
            }
            // A formula that ends without an operator still has its last term pending, so it is
            // wrapped in Sum here and, after a division, recorded as a denominator. For "A01/A02"
            // this gives "Sum(A01)/Sum(A02)" with denominator "Sum(A02) = 0".
            if (!string.IsNullOrEmpty(tempCode)) //拼接第3至5步 ，for循环 末尾不在运算符加最后的表达式进行拼接
            {
                calcExprCode += "Sum(" + tempCode + ")";               
                if (hasDiv)
                {
                    if (string.IsNullOrEmpty(denominator))//等于null
                    {
                        denominator += "Sum(" + tempCode + ") = 0";
                    }
                    else //不等于null
                    {
                        denominator += "or Sum(" + tempCode + ") =0";
                    }
                    hasDiv = false;
                }
            }
            //plus-start
            tempCode = "";
            k = 0;
            hasDiv = false;
            sqlDenominator = "";
            // Repeats the scan on the SQL formula only to collect denominators, without Sum
            // wrapping. Since sqlCalcExpr differs only by "a." prefixes and '.' is not an
            // operator, divisions fall in the same places, so "a.A01/a.A02+a.A03" gives "a.A02 =
            // 0".
            foreach (char c in sqlCalcExpr)
            {
                if (symbol.IndexOf(c) >= 0)
                {
                    //字符是[+-*/()] 中的一个
                    if (c == '(') { k++; tempCode += c; }
                    else if (c == ')') { k--; tempCode += c; }
                    else if (c == '*') { tempCode += c; }
                    else if (c == '/')
                    {
                        hasDiv = true;
                        // Text before a top-level "/" is the numerator; it is dropped because only
                        // the divisor is needed here.
                        if (k == 0) { tempCode = ""; }
                        else { tempCode += c; }
                    }
                    else if (k == 0)
                    {
                        if (hasDiv)
                        {
                            if (string.IsNullOrEmpty(sqlDenominator))
                            {
                                sqlDenominator += tempCode + " = 0";
                            }
                            else
                            {
                                sqlDenominator += "or " + tempCode + " =0";
                            }
                            hasDiv = false;
                        }
                        tempCode = "";
                    }
                    else { tempCode += c; }
                }
                else { tempCode += c; }
            }
            if (!string.IsNullOrEmpty(tempCode)) //拼接第3至5步 ，for循环 末尾不在运算符加最后的表达式进行拼接
            {
                if (hasDiv)
                {
                    if (string.IsNullOrEmpty(sqlDenominator))//等于null
                    {
                        sqlDenominator = tempCode + " = 0";
                    }
                    else //不等于null
                    {
                        sqlDenominator += "or " + tempCode + " = 0";
                    }
                    hasDiv = false;
                }
            }      //plus-end
            // Both outputs are wrapped only when the aggregate scan found a division, so a formula
            // without "/" is stored unguarded. For "A01/A02" the aggregate form becomes "case when
            // Sum(A02) = 0 then 0 else  Sum(A01)/Sum(A02) end".
            if (!string.IsNullOrEmpty(denominator))
            {
                calcExprCode = string.Format("case when {0} then 0 else  {1} end", denominator, calcExprCode);
                sqlCalcExpr = string.Format("case when {0} then 0 else  {1} end", sqlDenominator, sqlCalcExpr);
            }
            // The code formula, such as "A01/A02", is what the caller saves as CalcExpr and passes
            // to FixCalcColumns.
            return temCalcExpr;
        }
        
        /// <summary>
        /// 获取已配置列关联关系列表
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <returns></returns>
        public object GetRelationColSetting(string sysReportId)
        {
            List<PelmeRa.Model.SysReportSetup> setupList = ReportSetupBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "SortNo",
                SqlFilter = string.Format(" a.SysReportId='{0}' and a.isCalc=0 ", EscapeSqlValue(sysReportId))
            });
            DataTable tble = ReportDataUtil.InitReportRelationTable(sysReportId);
            List<PelmeRa.Model.BaseTableMapping> tableMappingList = new List<PelmeRa.Model.BaseTableMapping>();
            foreach (DataRow r in tble.Rows)
            { 
              tableMappingList.Add(new PelmeRa.Model.BaseTableMapping(){
               TableName = r["TableName"].ToString(),
               TableCode = r["TableCode"].ToString(),
               primaryKey = r["primaryKey"].ToString(),
               parentPrimaryKey = r["parentPrimaryKey"].ToString()
              });  
            }
            List<PelmeRa.Model.BaseColMapping> colMppingList = setupList.Where(a => !string.IsNullOrEmpty(a.PrimaryKey)).Select(p=> new PelmeRa.Model.BaseColMapping()
            {
                ParentPrimaryKey =p.ParentPrimaryKey, primaryKey=p.PrimaryKey, MapKey=p.MapKey,ColName=p.ColumnHeader,DbType=p.DbType,EnumeSql=p.CondiInfo,ShowTotal=(p.AggregateFunc=="Sum")
            }).ToList();
            return new
            {
                tableMappingList = tableMappingList,
                colMppingList = colMppingList
            };
        }
        /// <summary>
        /// Lists base column mappings of a table that can still be added to the report. The SQL
        /// filter drops codes that appear as a map key of the same table. The RemoveAll then drops
        /// mappings whose MapKey a setup of this report already uses, and those for which
        /// GetPropVisible returns false.
        /// </summary>
        public object GetRelationCol(string sysReportId,string tableCode)
        {
            List<PelmeRa.Model.BaseColMapping> list = ReportBaseColMappingBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "Id",
                SqlFilter = string.Format(" a.tableCode='{0}' and a.colCode not in(select mapkey from BasetableColMapping where tablecode ='{0}')", EscapeSqlValue(tableCode))
            });
            List<PelmeRa.Model.SysReportSetup> setupList = SysReportSetupBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "Id",
                SqlFilter = string.Format(" a.SysReportId='{0}' and a.MapKey<>'' ", EscapeSqlValue(sysReportId))
            });
            list.RemoveAll(w => setupList.FindAll(a => a.MapKey == w.MapKey).Count > 0 || !GetPropVisible(w.ColCode));
            return list;
        }

        /// <summary>
        /// Doubles each single quote so a value formatted inside a '...' literal of an SqlFilter
        /// string cannot end that literal early; for example O'Neil becomes O''Neil. Null is
        /// returned as null, which string.Format writes as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only digits with an optional decimal point and surrounding spaces, parsed with
        /// the invariant culture. "2.5" passes, while "-3", "1,000" and "1e3" throw with the same
        /// message as an unsupported formula. The trimmed original text is returned, not a
        /// reformatted number.
        /// </summary>
        private static string ToNumericOperand(string token)
        {
            decimal number;
            if (!decimal.TryParse(token, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("计算公式不支持，请重新输入。");
            }
            return token.Trim();
        }

    }
}
