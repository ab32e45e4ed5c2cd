/*
 * Provides the shared steps of a spreadsheet import. A subclass lists its template columns in
 * ColHeaderList, and these methods check an uploaded DataTable against that list, normalize its
 * cells and build the SQL Server receiving table. ValidateNeedColumn and ValidateAllColumn compare
 * column sets. ValidateColumnLength walks every row: it fills blanks or generated supplier codes,
 * enforces text length and numeric digit limits, and moves failing rows into Info.FirstErrorDt.
 * AddColumn runs once before that walk and FillAddColumn once after each row. CreatTableSql
 * rebuilds the receiving table when its shape differs from the template, and CreatErrorTable reads
 * failed rows back under the display names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using Aspose.Cells;
using System.Web.Script.Serialization;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// 导入基础工具
    /// </summary>
    public abstract class ImportToolBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        public abstract string ImportTypeName { get; }
        /// <summary>
        /// 接收表存储过程名
        /// </summary>
        public abstract string ImportProc { get; }

        /// <summary>
        /// 接收表名
        /// </summary>
        public abstract string ImportTableName { get; }

        /// <summary>
        /// 导入文件名
        /// </summary>
        public virtual string ImportFileName { get; set; }



        /// <summary>
        /// 表头列名称列表
        /// </summary>
        public abstract List<ImportToolExcelColumn> ColHeaderList { get; }

        /// <summary>
        /// 添加新列（定义接口，需要时再添加）
        /// </summary>
        /// <param name="dt"></param>
        public virtual void AddColumn(DataTable dt)
        {

        }

        /// <summary>
        /// Hook that ValidateColumnLength runs once per row after that row's cells are normalized,
        /// including rows that got an error. Values written here do not pass through the
        /// character-stripping regex.
        /// </summary>
        public virtual void FillAddColumn(DataRow dr)
        {
        }

        /// <summary>
        /// Whole-table hook for filling blank values; the base version does nothing.
        /// </summary>
        public virtual void FillNullColumn(DataTable dt)
        { 
        }

        /// <summary>
        /// 校验必须列
        /// </summary>
        /// <param name="dtSrcExcel"></param>
        /// <param name="NeedFlag"></param>
        /// <returns></returns>
        public virtual string ValidateNeedColumn(DataTable dtSrcExcel, bool NeedFlag)
        {
            string msg = "";

            // NeedFlag true checks required columns and false checks optional ones. Matching is by
            // the display name ColumnName, so sheet headers must equal it exactly.
            foreach (var c in ColHeaderList.Where(t => t.ColumnState == NeedFlag))
            {
                string theCName = c.ColumnName.ToString();                            // 转为代理访问，接口文档列名称与代码名称不同
                if (!dtSrcExcel.Columns.Contains(theCName))
                {
                    msg += theCName + ",";
                }
            }

            if (msg != "")
            {
                // Removes the trailing comma, so missing columns "A" and "B" give "A,B". An empty
                // result means every checked column is present.
                msg = msg.Trim(',');
            }

            return msg;
        }

        /// <summary>
        /// 判断卡余额和卡积分是否为空
        /// </summary>
        /// <param name="dtSrcExcel"></param>
        /// <returns></returns>
        public virtual bool ValidateVipBalanInte(DataTable dtSrcExcel)
        {
                    bool ErroTrueOrFalse=false;

                    // Only template entries whose trimmed name is 卡余额 or 卡积分 are checked, so a
                    // template without them always yields false.
                    foreach (var c in ColHeaderList.Where(t => t.ColumnName.ToString().Trim() == "卡余额" || t.ColumnName.ToString().Trim() == "卡积分"))
                    {
                        string theCName = c.ColumnName.ToString();                            // 转为代理访问，接口文档列名称与代码名称不同
                        // In a DataTable.Select filter, "is null" matches DBNull cells only; an
                        // empty string is not counted as null.
                        if (dtSrcExcel.Select(theCName + " is null ").Count() > 0)
                        {
                            ErroTrueOrFalse = true;
                        }
                    }
            return ErroTrueOrFalse;
        }

        /// <summary>
        /// 校验非空
        /// </summary>
        public virtual string ValidateNeedColumnNull(DataTable dtIn)
        {
            string Error = "";

            foreach (var c in ColHeaderList.Where(t => t.ColumnState))
            {
                string theCName = c.ColumnName.ToString();
                // Counts DBNull cells only, so a cell holding whitespace passes here and is
                // handled by the blank checks in ValidateColumnLength.
                if (dtIn.Select(theCName + " is null ").Count() > 0)
                {
                    // Adds one message per required column, however many rows are null; an empty
                    // return means none are.
                    Error += theCName + "为必填项，不允许为空；";
                }
            }

            return Error;
        }

        /// <summary>
        /// 校验多余的列
        /// </summary>
        /// <param name="dtIn"></param>
        /// <returns></returns>
        public virtual string ValidateAllColumn(DataTable dtIn)
        {
            string Error = "";
            foreach (DataColumn dc in dtIn.Columns)
            {
                string colName = dc.ColumnName;
                // InDateTime is accepted without a template entry because the receiving table
                // carries it as its own first column.
                if (colName != "InDateTime" && ColHeaderList.Where(c => c.ColumnName == colName).Count() == 0)
                {
                    Error += "用户导入的模板中，多了列：" + colName;
                }
            }

            if (Error != "")
            {
                // The re-download hint is appended once, after all the extra column names.
                Error += "请重新下载模板。";
            }

            return Error;
        }

        #region 校验列的长度
        /// <summary>
        /// 校验列的长度,
        /// 并且输出转换后的值。
        /// </summary>
        /// <param name="dtIn"></param>
        /// <returns></returns>
        public virtual string ValidateColumnLength(DataTable dtIn, ImportToolInfo Info)
        {
            string Error = "";
            // 错误信息与行号
            Dictionary<int, string> dicErr = new Dictionary<int, string>();
            //须清空
            Regex tempDigitRegex = new Regex(@"\\|\s+|:|'|""");
            string theData = null;
            string theColName = "";
            double tempNumTemPlate = 0;

            // Derived columns must exist before the row loop because FillAddColumn writes into
            // them for each row.
            AddColumn(dtIn);

            //申明一个变量获取累加的供应商编码
            string tempSupplierAutoId ="";
            // Holds the last counter used in this import for each supplier region code. Several
            // generated codes in one file then follow on from each other instead of all reading
            // the same database maximum.
            Dictionary<string, string> dicSupplierAutoId = new Dictionary<string, string>();
            #region 原来的校验 逻辑
            for (int i = 0; i < dtIn.Rows.Count; i++)
            {
                foreach (DataColumn c in dtIn.Columns)
                {
                    theColName = c.ColumnName;          // 列名，需要对应正确内存表结构

                    // 避免将原来就有的列，加载该列的长度限制上
                    var cTemplateList = ColHeaderList.Where(t => t.ColumnName == theColName).ToList();

                    // Columns without a template entry, such as InDateTime, keep their values
                    // untouched.
                    if (cTemplateList.Count <= 0)
                    {
                        continue;
                    }
                    // This is the trimmed cell text; DBNull gives an empty string here.
                    theData = dtIn.Rows[i][c].ToString().Trim();
                    string theColType = cTemplateList.First().ColumnType;
                    //不为空
                    if (cTemplateList.First().ColumnState)
                    {
                        //如果是供应商编码字段做特殊的处理
                        if (string.IsNullOrWhiteSpace(theData))
                        {
                            //先从系统中获取是否自动生成编码,以及相关信息
                            SysSetting tempData = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Supplier_AutoId", Sess.User.OrganNo);

                            // The setting is read for every blank required cell, but only a blank
                            // 供应商编码 with the setting "1" gets a generated code. Any other blank
                            // required cell falls to the 为空 error.
                            if (cTemplateList.First().ColumnName == "供应商编码" && tempData.Value == "1")
                            {
                                //获取供应商编码的区域编码
                                string Supplier_Id_Type = dtIn.Rows[i]["供应商区域编码"].ToString().Trim();
                                if (String.IsNullOrEmpty(Supplier_Id_Type))
                                {
                                    // A blank region falls back to "00", which both prefixes the
                                    // code and keys the per-region counter.
                                    Supplier_Id_Type = "00";
                                }

                                //获取自动生成的供应商的区域编码
                                SysSetting sSupplier_Id_Type = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Supplier_AutoId_Type", Sess.User.OrganNo);

                                //获取生成供应商的长度
                                SysSetting sSupplier_Id_Lenth = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Supplier_AutoId_Length", Sess.User.OrganNo);


                                // Codes are generated only when this setting is "0". With any
                                // other value, theData stays blank and goes on to the length
                                // checks.
                                if (sSupplier_Id_Type.Value == "0")
                                {
                                    int MaxSupID = 0;
                                    tempSupplierAutoId = dicSupplierAutoId.ContainsKey(Supplier_Id_Type) ? dicSupplierAutoId[Supplier_Id_Type] : "";
                                    // The first code for a region reads the current maximum from
                                    // the supplier table; later ones add one to the value stored
                                    // for that region.
                                    if (tempSupplierAutoId == "")
                                    {
                                        //先通过表获取供应商累加的最大值
                                        tempSupplierAutoId = EntityBiz<SupplierBiz, Supplier>.Proxy.GetMaxSupplierNo(Supplier_Id_Type, sSupplier_Id_Lenth.Value.VarToInt()); ;
                                    }
                                    else
                                    {
                                        tempSupplierAutoId = (tempSupplierAutoId.VarToInt() + 1).ToString();
                                    }

                                    if (tempSupplierAutoId.Length >= sSupplier_Id_Lenth.Value.VarToInt())
                                    {
                                        // Keeps only the rightmost Length characters, so "120045"
                                        // with length 4 becomes "0045".
                                        tempSupplierAutoId = tempSupplierAutoId.Substring(tempSupplierAutoId.Length - sSupplier_Id_Lenth.Value.VarToInt(), sSupplier_Id_Lenth.Value.VarToInt());
                                    }

                                    if (tempSupplierAutoId != "")
                                    {
                                        // A counter that is not all digits rejects the row, and
                                        // the loop stops before anything is stored for the region.
                                        if (!int.TryParse(tempSupplierAutoId, out MaxSupID))
                                        {
                                            dicErr.Add(i, theColName + "已存在的数据不符合自动生成编码的规则!");
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        tempSupplierAutoId = "0";
                                    }



                                    // Trace for region "01" and length 4: a counter of "0012"
                                    // parses to 12, so the cell becomes "01" + "0013" = "010013".
                                    dicSupplierAutoId[Supplier_Id_Type] = tempSupplierAutoId;
                                    //将得到的数与用户设置的区域编码相加生成供应商编码
                                    theData = Supplier_Id_Type + ((MaxSupID + 1).ToString().PadLeft(sSupplier_Id_Lenth.Value.VarToInt(), '0'));
                                }
                            }
                            else
                            {
                                // Each error breaks out of the column loop, so a row records only
                                // its first failing column and dicErr never gets the same row
                                // index twice.
                                dicErr.Add(i, theColName + "为空");
                                break;
                            }

                        }
                    }
                    else if (string.IsNullOrWhiteSpace(theData))
                    {
                        // Blank optional cells become "" for char types and "0" for numeric ones,
                        // so "0" then passes the numeric checks below.
                        if (cTemplateList.First().ColumnType.Contains("char"))
                        {
                            theData = "";
                        }
                        else
                        {
                            theData = "0";
                        }
                    }

                    if (cTemplateList.First().ColumnType.Contains("char"))
                    {
                        // The limit is ColumnLength from the template, not the size written in
                        // ColumnType; the text is measured by GetTextLen.
                        if (theData.GetTextLen() > cTemplateList.First().ColumnLength)
                        {
                            dicErr.Add(i, theColName + "长度超过" + cTemplateList.First().ColumnLength);
                            break;
                        }
                    }
                    else
                    {                        
                        // The value must parse as a double. It is then stored in its decimal form
                        // when possible, without exponent or trailing zeros, so "007.50" is saved
                        // as "7.5".
                        if (!double.TryParse(theData, out tempNumTemPlate))
                        {
                            dicErr.Add(i, theColName + "非数字");
                            break;
                        }
                        string msg;
                        if (!ValidateNumLength(theColType, theData, out msg))
                        {
                            dicErr.Add(i, theColName + msg);
                            break;
                        }
                        decimal tempDecTemPlate;
                        // decimal.TryParse with its default style rejects exponents, so "1E5"
                        // falls back to the double and is stored as "100000".
                        theData = decimal.TryParse(theData, out tempDecTemPlate) ? tempDecTemPlate.ToString("0.############################") : tempNumTemPlate.ToString();
                    }

                    // Removes backslashes, colons, single and double quotes and all whitespace,
                    // including inside text, so "A B:1" is stored as "AB1". This runs after the
                    // length check, so the stored value can only be shorter.
                    dtIn.Rows[i][c] = tempDigitRegex.Replace(theData, "");
                }

                // Runs even for a row with an error, since break leaves only the column loop.
                FillAddColumn(dtIn.Rows[i]);
            }
            #endregion
            if (dicErr.Count > 0)
            {
                // The error table's columns come from CreatErrorTable: 错误信息 plus each non-hidden
                // template column under its display name. Any rows it returns for an empty
                // InDateTime remain as well.
                Info.FirstErrorDt = CreatErrorTable("");
                foreach (var k in dicErr)
                {
                    DataRow dr = dtIn.Rows[k.Key];
                    var t = Info.FirstErrorDt.NewRow();
                    foreach (DataColumn c in dtIn.Columns)
                    {
                        // Columns missing from the error table, such as InDateTime or hidden
                        // template columns, are not copied.
                        if (Info.FirstErrorDt.Columns.Contains(c.ColumnName))
                        {
                            t[c.ColumnName] = dr[c.ColumnName];
                        }
                    }
                    t["错误信息"] = k.Value;
                    Info.FirstErrorDt.Rows.Add(t);
                }
                
                // Removes from the highest index down, so each removal leaves the indexes still to
                // be removed unchanged; ascending order would shift them.
                foreach (var k in dicErr.Keys.OrderByDescending(c => c))
                {
                    dtIn.Rows.RemoveAt(k);
                }
                // ErrorCount is set only when there are errors; otherwise Info keeps its earlier
                // values.
                Info.ErrorCount = dicErr.Count;
            }
            return Error;
        }

        /// <summary>
        /// Checks a numeric string's digit counts: at most 38 digits in all, and no more integer
        /// digits than the column type allows.
        /// </summary>
        private bool ValidateNumLength(string theColumnType, string theData, out string msg)
        {
            bool bSucc = true;
            msg = string.Empty;
            //字段类型：numberic(x,y) x = 整数位数+y
            Regex r = new Regex(@"^numeric\((.+)\)$");
            //去掉负号
            theData = theData.Replace("-", "");
            // The sign is dropped before splitting, so "-123.45" gives integer part "123" and
            // fraction "45". With more than one dot, the fraction is treated as empty.
            string zhengStr = theData.Split('.')[0];
            string xiaoStr = theData.Split('.').Length == 2 ? theData.Split('.')[1] : "";
            int zhengLen = zhengStr.GetTextLen();//整数位数
            int xiaoLen = xiaoStr.GetTextLen();//小数位数

            if (zhengLen + xiaoLen > 38)
            {
                msg = "最大精度不能超过38";
                return false;
            }

            // Types not matched below, such as float, get no integer-digit limit.
            int maxLen = Int32.MaxValue;//榜定的位数
            if (theColumnType == "money")
            {
                maxLen = 14;
            }
            else if (theColumnType == "int")
            {
                maxLen = 9;
            }
            else if (theColumnType == "smallint")
            {
                maxLen = 4;
            }
            else if (r.IsMatch(theColumnType))
            {
                string[] arr = r.Match(theColumnType).Groups[1].Value.Split(',');
                // numeric(x,y) allows x minus y integer digits, so numeric(12,4) gives 8 and
                // "123456789.5" fails.
                maxLen = arr[0].VarToInt() - arr[1].VarToInt();
            }

            if (zhengLen > maxLen)
            {
                bSucc = false;
                msg = "整数位长度不能超过" + maxLen;
            }

            return bSucc;
        }
        #endregion
        /// <summary>
        /// 生成临时表
        /// </summary>
        public void CreatTableSql()
        {
            //如果表结构改变，则删除临时表并重新建立新的表

            StringBuilder theSql = new StringBuilder();
            StringBuilder tempSql = new StringBuilder();
            // Builds one extra OR condition per template column. The seed (1 <> 1) in the query
            // below is false, so the list can start with " or ".
            foreach (var c in ColHeaderList)
            {
                // Compares only the type name: the part before "(" cuts "varchar(20)" to
                // "varchar" and "numeric(12,4)" to "numeric". A length change alone does not
                // rebuild the table.
                tempSql.AppendFormat(" or (COLUMN_NAME = '{0}' and DATA_TYPE <> '{1}') ", c.ColumnNameEng,
                                 c.ColumnType.Split('(')[0].Trim());
            }
            // First step: drops the table if any template column exists with a different data
            // type.
            theSql.AppendFormat(@"if exists(select * 
                                         from INFORMATION_SCHEMA.COLUMNS 
                                         where TABLE_NAME='{0}' 
                                         and ( (1 <> 1)
                                              {1}
                                             )
                                        )
                                    begin
                                        if exists(select 1 from sys.objects where name = '{0}')
	                                    drop table {0};
                                    end ;
                             ", ImportTableName, tempSql.ToString());

            // Besides the template columns, the table holds InDateTime, ErrorInfo, InState and
            // FlowId. A count other than template count plus 4 means a column was added or
            // removed, so the table is dropped; 26 template columns need 30.
            theSql.AppendFormat(@"if((select COUNT(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = '{0}') <> 4 + {1})
                                begin
                                    if exists(select 1 from sys.objects where name = '{0}')
	                                    drop table {0};
                                end    
                                if not exists(select 1 from sys.objects where name = '{0}') 
                                        begin 
                                            create table {0}( InDateTime varchar(20),", ImportTableName, ColHeaderList.Count);
            //表结构                   
            foreach (var c in ColHeaderList)
            {
                // Creates each template column under its English name, with the full declared type
                // including its length.
                theSql.AppendFormat("{0} {1},", c.ColumnNameEng, c.ColumnType);
            }
            theSql.Append(@"ErrorInfo varchar(255),InState varchar(1),[FlowId] [numeric](10, 0) IDENTITY(1,1) )  
                         end ");
            // Deletes rows whose InDateTime date part is more than three days old; in SQL Server,
            // adding 3 to a datetime adds three days.
            theSql.AppendFormat(@"if exists(select 1 from sys.objects where name = '{0}')
	                                    delete from {0} where cast(LEFT(InDateTime,10) as datetime) + 3 < GETDATE();", ImportTableName);
            // All the statements run as one batch.
            DataBiz<MiscBiz>.Proxy.ExecuteSQL(theSql);
        }

        /// <summary>
        /// 校验错误列表DataTable
        /// </summary>
        /// <param name="DateTimeIn"></param>
        /// <returns></returns>
        public DataTable CreatErrorTable(string DateTimeIn)
        {
            StringBuilder theSql = new StringBuilder();
            theSql.Append(" select ErrorInfo as [错误信息] ");
            // Hidden template columns are left out of the error table.
            foreach (var c in ColHeaderList.Where(c => !c.ColumnHide))
            {
                // Each value is converted to varchar(200) and labeled with the template's display
                // name, so error rows line up with the sheet headers.
                theSql.AppendFormat(", CONVERT(varchar(200),{0}) as [{1}] ", c.ColumnNameEng, c.ColumnName);
            }
            // A null InState counts as '1', so only rows whose state is something other than '1'
            // are returned. Quotes in DateTimeIn are doubled so the value stays inside the
            // literal.
            theSql.AppendFormat(" from {0} where InDateTime = '{1}' and ISNULL(InState,'1') <> '1' ", ImportTableName, (DateTimeIn ?? "").Replace("'", "''"));

            DataTable dtOut = DataBiz<MiscBiz>.Proxy.ExecuteSQLForTable(theSql);

            return dtOut;
        }

    }
}
