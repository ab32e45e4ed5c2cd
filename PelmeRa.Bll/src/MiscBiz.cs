using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;//导入Regex类
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Dal;
using System.Security.Cryptography;
using PelmeRa.Dal.SMS;
using PelmeRa.Model.SMS;

namespace PelmeRa.Bll {
    public class MiscBiz : DataBiz<MiscBiz> {

        #region get a or set a/* 得到或设置变量值、配置变量值 *

        /// <summary>
        /// 根据Id获得系统变量的值
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public virtual string GetSystemValue(string Id, string DefaultValue) {
            PelmeRa.Model.SysSetting setting = SysSettingBiz.Proxy.LoadByKey(Id, "");
            if (!string.IsNullOrEmpty(setting.Value)) {
                return setting.Value;
            }
            else {
                return DefaultValue;
            }
        }

        /// <summary>
        /// 设置系统变量的值(sVarID N:变量名,sVarValue N:变量值)
        /// </summary>
        /// <param name="sVarID"></param>
        /// <param name="sVarValue"></param>
        public virtual void SetSystemValue(string sVarID, string sVarValue) {
            Get<MiscDao>().SetSystemValue(sVarID, sVarValue);
        }

        /// <summary>
        /// 取得下一个非订单的外部订单号
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual string GetOther(string Id) {
            return Get<MiscDao>().GetOther(Id);
        }

        /// <summary>
        /// 日期转JDE日期,标准格式的整数：0YYMMDD
        /// </summary>
        /// <param name="FBSDate"></param>
        /// <returns></returns>
        public virtual double ConvertJDEDate(DateTime FBSDate) {
            return 0;
        }
        #endregion

        #region get系列/* 得到某个值的系列 *

        /// <summary>
        /// 取得该类单据的下一个单号（可用于单据校验      operbranchId要尽量传传有效的操作机构ID）!
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="OperBranchId"></param>
        /// <returns></returns>
        public virtual string GetSheetNo(string sheetType, string OperBranchId) {
            PGetSheetNo proc = new PGetSheetNo();
            proc.SheetType = sheetType;
            proc.OperBranchId = OperBranchId;

            Session.ExecProc(proc);
            return proc.SheetNo;
        }

        /// <summary>
        /// 自动生成非单据编号,Oledb版本中,只能支持id为字符,长度在18位内的数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public virtual string GetKeyNo(string tableName) {

            string result = "";//自动生成值
            string keyFeild = "";//设置返回值的主键名称
            int zeroReserve = 2;//设置保留生成值的个数
            switch (BaseUtil.VarToStr(tableName).ToLower()) {
                case "itembrand": keyFeild = "Id"; zeroReserve = 4; break;
                case "item": keyFeild = "Id"; zeroReserve = 13; break;
                case "itemcls": keyFeild = "Id"; zeroReserve = 15; break;
                case "unit": keyFeild = "Id"; zeroReserve = 4; break;
                case "department": keyFeild = "Id"; zeroReserve = 10; break;
                case "role": keyFeild = "Id"; zeroReserve = 4; break;
                case "branch": keyFeild = "Id"; zeroReserve = 8; break;
                case "branchregion": keyFeild = "Id"; zeroReserve = 6; break;
                case "supplier": keyFeild = "Id"; zeroReserve = 6; break;
                case "customer": keyFeild = "Id"; zeroReserve = 6; break;
                case "vipregion": keyFeild = "Id"; zeroReserve = 8; break;
                case "expense": keyFeild = "Id"; zeroReserve = 2; break;
            }

            try {
                result = Get<MiscDao>().GetKeyNo(keyFeild, tableName, zeroReserve);

                if (result.Length > zeroReserve) {
                    throw new Exception("自动生成编码失败,原因:编码长度已超过" + zeroReserve.ToString() + "位数，请联系管理员！");
                }

            }
            catch (Exception Err) {
                throw Err;
            }
            return result;

        }
        #endregion

        #region 获取字典数据表/* 获取字典数据表 *

        /// <summary>
        /// 获取字典数据表
        /// </summary>
        /// <param name="dictType"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public virtual DataTable GetDictTable(string dictType, string filter) {

            DataTable ds = DbUtil.ConvertTableFromReader(Get<MiscDao>().GetDictTable(dictType, filter));

            return ds;

        }
        #endregion

        #region Validate验证系列/* Validate验证系列*

        /// <summary>
        /// （验证保存最新的商品是否已重复录入到业务单据中验证）
        /// </summary>
        /// <param name="PSheetId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual Boolean Validate_Save_Item(string PSheetId, string ItemId) {
            string pSheetType = string.Empty;
            switch (PSheetId.Substring(0, 2)) {
                case "PO": pSheetType = "PurchaseOrder"; break;    //采购订单
                case "PI": pSheetType = "ReceivingNote"; break;    //进货验收单
                case "PY": pSheetType = "PreReturning"; break;     //供应商退货单
                case "PZ": pSheetType = "SupplierDelivery"; break;     //供应商配送单
                case "SO": pSheetType = "SalesOrder"; break;    //销售订单
                case "SI": pSheetType = "SalesTicket"; break;    //销售小票
                case "SR": pSheetType = "SalesPreReturning"; break;     //客户退货单
                default: break;
            }
            return Get<MiscDao>().Validate_Save_Item(pSheetType, PSheetId, ItemId);

        }

        /// <summary>
        /// 验证保存最新grid中的商品是否已重复录入到业务单据中验证
        /// </summary>
        /// <param name="PSheetId"></param>
        /// <param name="ItemStr"></param>
        /// <returns></returns>
        public virtual object[] Validate_Save(string PSheetId, object[] ItemStr) {
            object[] returnValue = new object[ItemStr.Length];
            object[] detailItems = null;
            int recordCount = 0;
            switch (PSheetId.Substring(0, 2)) {
                case "PO": detailItems = PurchaseOrderBiz.Proxy.Load(PSheetId).Details.ToArray(); break;    //采购订单
                case "PI": detailItems = ReceivingNoteBiz.Proxy.Load(PSheetId).Details.ToArray(); break;    //进货验收单
                case "PY": detailItems = PreReturningBiz.Proxy.Load(PSheetId).Details.ToArray(); break;     //供应商退货单
                case "SO": detailItems = SalesOrderBiz.Proxy.Load(PSheetId).Details.ToArray(); break;    //销售订单
                case "SI": detailItems = SalesTicketBiz.Proxy.Load(PSheetId).Details.ToArray(); break;    //销售小票
                case "SR": detailItems = SalesPreReturningBiz.Proxy.Load(PSheetId).Details.ToArray(); break;     //客户退货单
                default: break;
            }
            recordCount = 0;
            foreach (string saveItemId in ItemStr) {
                Boolean notInSheet = true;
                if (detailItems != null) {
                    foreach (string detailItemId in detailItems) {
                        if (saveItemId == detailItemId) {
                            notInSheet = false;
                            break;
                        }
                    }
                }
                if (notInSheet == true) {
                    if (returnValue != null) {
                        returnValue[recordCount] = saveItemId;
                    }
                    recordCount++;
                }
            }
            Array.Resize(ref returnValue, recordCount);
            return returnValue;
        }
        public virtual object[] Validate_Approve(string SheetId, string PSheetId) {
            string sheetType = string.Empty;
            string pSheetType = string.Empty;
            switch (SheetId.Substring(0, 2)) {
                case "PI": sheetType = "ReceivingNote"; pSheetType = "PurchaseOrder"; break;   //进货验收单、采购订单
                case "PY": sheetType = "PreReturning"; pSheetType = "ReceivingNote"; break;    //供应商退货单 、进货验收单
                case "RO":
                    sheetType = "Returning";
                    switch (PSheetId.Substring(0, 2)) {
                        case "PI": pSheetType = "ReceivingNote"; break;  //供应商退货通知单、进货验收单
                        case "PY": pSheetType = "PreReturning"; break;   //供应商退货通知单、供应商退货单
                        default: break;
                    }
                    break;
                case "SI": sheetType = "SalesTicket"; pSheetType = "SalesOrder"; break;         //销售小票、销售订单
                case "SR": sheetType = "SalesPreReturning"; pSheetType = "SalesTicket"; break;  //客户退货单 、销售小票
                case "RI":
                    sheetType = "SalesReturning"; switch (PSheetId.Substring(0, 2)) {
                        case "SI": pSheetType = "SalesTicket"; break;                 //销售小票、客户退货单
                        case "SR": pSheetType = "SalesPreReturning"; break;           //销售小票、客户退货单
                        default: break;
                    }
                    break;
                default: break;
            }
            return Get<MiscDao>().Validate_Approve(sheetType, SheetId, pSheetType, PSheetId);
        }

        /// <summary>
        /// 审批进度相关,传入单号,得到审批所有者的对应机构ID、应审批阶段、及所属操作员ID
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="BranchId"></param>
        /// <param name="StageId"></param>
        /// <param name="operId"></param>
        public virtual void GetBranchAndStage(string SheetId, ref string BranchId, ref int StageId, ref string operId) {
            Get<MiscDao>().GetBranchAndStage(SheetId, ref BranchId, ref StageId, ref operId);
        }

        /// <summary>
        /// 保存审批进度及审批状态
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="StageId"></param>
        [Transaction]
        public virtual void SetSheetStageId(PelmeRa.Model.MultiStageApproveFlow o, string SheetId, int StageId) {
            //保存审批进度
            Session.Insert(o);

            //回写审批状态
            if (StageId != -1) {
                Get<MiscDao>().SetSheetStageId(SheetId, StageId);
            }

        }

        /// <summary>
        /// 查询是否存在某类单据处于待审批状态
        /// </summary>
        /// <param name="sheetType"></param>
        /// <returns></returns>
        public virtual bool AnySheetInApproveOfSheeType(string sheetType) {
            return Get<MiscDao>().AnySheetInApproveOfSheeType(sheetType);
        }
        #endregion

        /// <summary>
        /// 获取表结构描述
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public virtual DataTable GetTableInfoByName(string tabName) {
            return DbUtil.ConvertTableFromReader(Get<MiscDao>().GetTableInfoByName(tabName));
        }

        /// <summary>
        /// 执行升级脚本
        /// </summary>
        /// <param name="sqlLines"></param>
        [Transaction]
        public virtual void ExcuteUpgradeSql(string[] sqlLines) {
            foreach (string oneSql in sqlLines) {
                if (!string.IsNullOrEmpty(oneSql) && !string.IsNullOrEmpty(oneSql.Trim())) {
                    Get<MiscDao>().ExcuteSql(oneSql);
                }
            }

        }

        /// <summary>
        /// 执行SQL脚本文件
        /// </summary>
        /// <param name="sqlFile"></param>
        public virtual void ExcuteSqlFile(FileInfo sqlFile) {
            StringBuilder s = new StringBuilder();

            using (FileStream fStream = new FileStream(sqlFile.FullName, FileMode.Open, FileAccess.Read)) {
                ICryptoTransform mDes3Decrypt = new DESCryptoServiceProvider() {
                    Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME"),
                    IV = System.Text.Encoding.ASCII.GetBytes("CHANGEME")
                }.CreateDecryptor();
                StreamReader r = new StreamReader(new CryptoStream(fStream, mDes3Decrypt, CryptoStreamMode.Read), System.Text.Encoding.Default);


                string line;
                try {
                    while ((line = r.ReadLine()) != null) {
                        if (line.Trim().ToUpper() == "GO") {

                            Get<MiscDao>().ExecuteSQL(s);

                            s = new StringBuilder();
                        }
                        else {
                            s.AppendLine(line);
                        }
                    }
                }
                finally {
                    if (s.ToString().Trim().Length > 0) {
                        Get<MiscDao>().ExecuteSQL(s);

                    }
                }
            }

            // 递归同名目录
            DirectoryInfo childrenDir = new DirectoryInfo(sqlFile.FullName.Replace(".sql", ""));
            if (childrenDir.Exists) {
                foreach (FileInfo childrenSql in childrenDir.GetFiles("*.sql")) {
                    ExcuteSqlFile(childrenSql);
                }
            }
            //只执行年度导入产生的数据升级,时需要执行以下语句!!!!!
            s = new StringBuilder();
            if (sqlFile.Directory.Name == "UpgradeSQL") {
                s.AppendLine(string.Format(@"UPDATE SysSetting SET Value = '{0}' WHERE (Id = 'System_Version_SQL');", sqlFile.Name.ToUpper().Replace(".SQL", "")));
                s.AppendLine(@"if exists(select 1 from sysobjects where id=OBJECT_ID('POSTrancing'))
                                            begin
                                                delete from POSTrancing where TranType='DownloadZipPackageVersion';
                                                insert into POSTrancing(TranType,OperDate) values ('DownloadZipPackageVersion',getdate());
                                            end
                                         ");

                Get<MiscDao>().ExecuteSQL(s);
            }
        }

        /// <summary>
        /// 判断某个指定列是否已存在某个Id值
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="key"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string sourceTable, string key, string id) {
            return Get<MiscDao>().IsExistId(sourceTable, key, id);
        }

        /// <summary>
        /// 转换DataTable为JSON
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public virtual string CreateJsonParameters(DataTable dt) {

            StringBuilder jsonString = new StringBuilder();

            if (dt != null && dt.Rows.Count > 0) {
                jsonString.Append("[");

                for (int i = 0; i < dt.Rows.Count; i++) {
                    jsonString.Append("{ ");

                    for (int j = 0; j < dt.Columns.Count; j++) {
                        if (j < dt.Columns.Count - 1) {
                            jsonString.Append("\"" + dt.Columns[j].ColumnName.ToString() + "\":" + "\"" + JsonCharFilter(dt.Rows[i][j].ToString().Trim()).Replace("\"", "\\\"") + "\",");
                        }
                        else if (j == dt.Columns.Count - 1) {
                            jsonString.Append("\"" + dt.Columns[j].ColumnName.ToString() + "\":" + "\"" + JsonCharFilter(dt.Rows[i][j].ToString().Trim()).Replace("\"", "\\\"") + "\"");
                        }
                    }
                    if (i == dt.Rows.Count - 1) {
                        jsonString.Append("} ");
                    }
                    else {
                        jsonString.Append("}, ");
                    }

                }
                jsonString.Append("]");
                return jsonString.ToString();
            }
            else {
                return null;
            }

        }

        public virtual string JsonCharFilter(string sourceStr) {
            sourceStr = sourceStr.Replace("\\", "\\\\");
            sourceStr = sourceStr.Replace("\b", "\\b");
            sourceStr = sourceStr.Replace("\t", "\\t");
            sourceStr = sourceStr.Replace("\n", "\\n");
            sourceStr = sourceStr.Replace("\f", "\\f");
            sourceStr = sourceStr.Replace("\r", "\\r");
            return sourceStr;
        }

        /// <summary>
        /// 转换 json 格式的数据 DataTable
        /// </summary>
        /// <param name="strJson">{Result:[{xxx:1,xxx:2}]}</param>
        public virtual DataTable JsonToDataTable(string strJson) {
            Regex regex = new Regex(@"(?<={)[^:]+(?=:\[)", RegexOptions.IgnoreCase);

            string tableName = regex.Match(strJson).Value;
            DataTable jsonTable = null;

            strJson = strJson.Substring(strJson.IndexOf("[") + 1);
            strJson = strJson.Substring(0, strJson.IndexOf("]"));
            Regex arrayRegex = new Regex(@"(?<={)[^}]+(?=})");
            MatchCollection rows = arrayRegex.Matches(strJson);

            for (int i = 0; i < rows.Count; i++) {
                string strRow = rows[i].Value;
                string[] strRows = strRow.Split(',');
                if (jsonTable == null) {
                    jsonTable = new DataTable();
                    jsonTable.TableName = tableName;

                    foreach (string rowName in strRows) {
                        DataColumn dataColumn = new DataColumn();
                        string[] nameValue = rowName.Split(':');
                        dataColumn.ColumnName = nameValue[0].Replace("\"", "");
                        jsonTable.Columns.Add(dataColumn);
                    }
                    jsonTable.AcceptChanges();
                }
                DataRow row = jsonTable.NewRow();
                for (int j = 0; j < strRows.Length; j++) {
                    row[j] = strRows[j].Split(':')[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"", "");
                }
                jsonTable.Rows.Add(row);
                jsonTable.AcceptChanges();
            }
            return jsonTable;
        }

        /// <summary>
        /// 转换 json 格式的数据 无DataTable名　
        /// </summary>
        /// <param name="strJson">[{xxx:1,xxx:2}]</param>
        public virtual DataTable JsonToDataTableNoName(string strJson) {
            DataTable jsonTable = null;

            Regex arrayRegex = new Regex(@"(?<={)[^}]+(?=})");
            MatchCollection rows = arrayRegex.Matches(strJson);

            for (int i = 0; i < rows.Count; i++) {
                string strRow = rows[i].Value;
                string[] strRows = strRow.Split(',');
                if (jsonTable == null) {
                    jsonTable = new DataTable();

                    foreach (string rowName in strRows) {
                        DataColumn dataColumn = new DataColumn();
                        string[] nameValue = rowName.Split(':');
                        dataColumn.ColumnName = nameValue[0].Replace("\"", "");
                        jsonTable.Columns.Add(dataColumn);
                    }
                    jsonTable.AcceptChanges();
                }
                DataRow row = jsonTable.NewRow();
                for (int j = 0; j < strRows.Length; j++) {
                    row[j] = strRows[j].Split(':')[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"", "");

                }
                jsonTable.Rows.Add(row);
                jsonTable.AcceptChanges();
            }
            return jsonTable;
        }


        /// <summary>
        /// 转换 json2 格式的数据 DataTable
        /// </summary>
        /// <param name="strJson">{Result:[{xxx:1,xxx:2}]}</param>
        public virtual DataTable JsonToDataTable2(string strJson) {
            Regex regex = new Regex(@"(?<={)[^:]+(?=:\[)", RegexOptions.IgnoreCase);

            DataTable table = new DataTable(regex.Match(strJson).Value);

            int firstIndex = strJson.IndexOf("[") + 1;
            int lastIndex = strJson.LastIndexOf("]");
            strJson = strJson.Substring(firstIndex, lastIndex - firstIndex);

            if (strJson.Contains("{")) {
                string[] records = strJson.Split('{');

                //加入列
                foreach (string record in records) {
                    if (!string.IsNullOrEmpty(record)) {
                        string data = record.Substring(0, record.LastIndexOf("}"));
                        if (data.Contains(",")) {
                            string[] columns = data.Split(',');

                            foreach (string column in columns) {
                                string[] field = column.Split(':');
                                if (!table.Columns.Contains(field[0])) {
                                    table.Columns.Add(new DataColumn() { ColumnName = field[0] });
                                }
                            }
                        }
                    }
                }

                //加入行
                foreach (string record in records) {
                    if (!string.IsNullOrEmpty(record)) {
                        DataRow row = table.NewRow();
                        string data = record.Substring(0, record.LastIndexOf("}"));
                        if (data.Contains(",")) {
                            string[] columnsData = data.Split(',');

                            foreach (string dataItem in columnsData) {
                                string[] field = dataItem.Split(':');
                                row[field[0]] = field[1];
                            }
                        }

                        table.Rows.Add(row);
                    }
                }
                table.AcceptChanges();
            }

            return table;
        }

        /// <summary>
        /// 取得导入要保存的数据
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetMobilePickData(IPagerInfo pagerInfo, MobileHelpPrarm searchParam) {
            int activeIndex = 0, pageSize = 0;
            if (pagerInfo != null) {
                activeIndex = pagerInfo.GetActiveIndex() + 1;
                pageSize = pagerInfo.GetPageSize();
            }
            else {
                pagerInfo = new PagerInfo();
                activeIndex = 0;
                pageSize = 0;
            }
            int startIndex = (activeIndex - 1) * pageSize + 1;
            int endIndex = (activeIndex - 1) * pageSize + pageSize;


            DataTable pickData = null;
            if (searchParam.TypeId == "0") {
                string filter = "1=1 and a.Mobile<>''";

                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(searchParam.Id));
                SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(searchParam.Name));
                SqlUtil.AndQSame(ref filter, "a.Mobile", BaseUtil.VarToStr(searchParam.Mobile));

                int rowsCount = Get<SelectMobleDao>().GetSupplierMobileCount(filter);
                pagerInfo.SetRecordCount(rowsCount);
                pickData = DbUtil.ConvertTable(Get<SelectMobleDao>().GetSupplierMobilePickData(startIndex, endIndex, filter));
            }
            if (searchParam.TypeId == "1") {
                string filter = "1=1 and a.Mobile<>'' and a.AcceptMessageFlag = '1'";
                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(searchParam.Id));
                SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(searchParam.Name));
                SqlUtil.AndQSame(ref filter, "a.Mobile", BaseUtil.VarToStr(searchParam.Mobile));

                if (SysSettingBiz.Proxy.LoadByKey("Customer_BrowseCustomer_CurrentBranch", searchParam.OrganNo).Value == "1") {
                    filter += " and a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','" + BaseUtil.VarToStr(searchParam.OperBranchId).Replace("'", "''") + "'))";
                }
                int rowsCount = Get<SelectMobleDao>().GetCustomerMobileCount(filter);
                pagerInfo.SetRecordCount(rowsCount);
                pickData = DbUtil.ConvertTable(Get<SelectMobleDao>().GetCustomerMobilePickData(startIndex, endIndex, filter));
            }
            if (searchParam.TypeId == "4") {
                string filter = "1=1 and a.Mobile<>'' and a.Status = '2' and a.AcceptMessageFlag = '1'";
                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(searchParam.Id));
                SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(searchParam.Name));
                SqlUtil.AndQSame(ref filter, "a.Mobile", BaseUtil.VarToStr(searchParam.Mobile));
                int rowsCount = Get<SelectMobleDao>().GetVipMobileCount(filter);
                pagerInfo.SetRecordCount(rowsCount);
                pickData = DbUtil.ConvertTable(Get<SelectMobleDao>().GetVipMobilePickData(startIndex, endIndex, filter));
            }
            if (searchParam.TypeId == "3") {
                string filter = "1=1 and a.Mobile<>''";

                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(searchParam.Id));
                SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(searchParam.Name));
                SqlUtil.AndQSame(ref filter, "a.Mobile", BaseUtil.VarToStr(searchParam.Mobile));
                int rowsCount = Get<SelectMobleDao>().GetAssistantMobileCount(filter);
                pagerInfo.SetRecordCount(rowsCount);
                pickData = DbUtil.ConvertTable(Get<SelectMobleDao>().GetAssistantMobilePickData(startIndex, endIndex, filter));
            }

            if (searchParam.TypeId == "2") {
                string filter = "1=1 and a.Mobile<>''";

                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(searchParam.Id));
                SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(searchParam.Name));
                SqlUtil.AndQSame(ref filter, "a.Mobile", BaseUtil.VarToStr(searchParam.Mobile));
                int rowsCount = Get<SelectMobleDao>().GetOperatorMobileCount(filter);
                pagerInfo.SetRecordCount(rowsCount);
                pickData = DbUtil.ConvertTable(Get<SelectMobleDao>().GetOperatorMobilePickData(startIndex, endIndex, filter));
            }
            return pickData;
        }

        /// <summary>
        /// 根据单号取得存在的分表文件名
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public virtual string GetTableBranchFileName(string sheetId) {
            return Get<MiscDao>().GetTableBranchFileName(sheetId);
        }

        /// <summary>
        /// 执行SQL(无值返回)
        /// </summary>
        /// <param name="sqlStr"></param>
        public virtual void ExecuteSQL(StringBuilder sqlStr) {
            Get<MiscDao>().ExecuteSQL(sqlStr);
        }

        /// <summary>
        /// 执行SQL,有值返回DataTable)
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public virtual DataTable ExecuteSQLForTable(StringBuilder sqlStr) {
            return DbUtil.ConvertTable(Get<MiscDao>().ExecuteSQLForTable(sqlStr));
        }

        /// <summary>
        /// 判断是否SaaS
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSaaS() {
            return Get<MiscDao>().IsSaaS();
        }


        /// <summary>
        /// 取得查询数据并返回总数据量
        /// </summary>
        /// <param name="procName">储存过程名称</param>
        /// <param name="info"></param>
        /// <param name="filter">已经组合成SQL语句形式的条件</param>
        /// <param name="dictParams">参数列表</param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetCustRptQueryRecs(string procName, IPagerInfo info, string filter, Dictionary<string, object> dictParams, DataTableRef tableRef = null) {
            DynReportStoredProc proc = new DynReportStoredProc(procName);

            foreach (KeyValuePair<string, object> pair in dictParams) {
                proc.SetParamValue(pair.Key, pair.Value);
            }
            proc.SetParamValue("FieldFilters", filter);

            #region page control
            int activeIndex = 0;
            int pageSize = 0;

            if (info != null) {
                activeIndex = info.GetActiveIndex() + 1; //sp's layer is started at 1.
                pageSize = info.GetPageSize();
            }

            proc.SetParamValue("CurrentPage", activeIndex);
            proc.SetParamValue("PageSize", pageSize);
            #endregion

            DataSet dataSet = Session.GetProcDataSet(proc);

            if (info != null) {
                object result = proc.GetParamValue("TotalSize");
                if (result.GetType().Name == "DBNull") {
                    throw new Exception("存储过程未对TotalSize赋值。");
                }
                info.SetRecordCount(Convert.ToInt32(result));
            }

            //返回存储过程的结果集,作为导出Excel时TableRef对象的来源
            if (tableRef != null && dataSet.Tables.Count == 2) {
                tableRef.Table = dataSet.Tables[1];
            }

            return dataSet.Tables[0];
        }

        /// <summary>
        /// 返回当前系统连接的数据库名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetDbName() {
            return this.Context.DaoProvider.Context.Connection.Database;
        }

        /// <summary>
        /// 取得品类或者品牌的负库存标志
        /// </summary>
        /// <param name="ItemClsId"></param>
        /// <param name="BranchId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual string GetStockNegative(string ItemClsId, string BranchId, string ItemId = "") {
            ma_pr_GetStockNegative proc_result = new ma_pr_GetStockNegative();
            proc_result.ItemClsId = ItemClsId;
            proc_result.BranchId = BranchId;
            proc_result.ItemId = ItemId;
            Session.ExecProc(proc_result);

            return proc_result.StockNegative;
        }


        /// <summary>
        /// 取得品类或者品牌的自动生成POStockTransferInput的标志NoStockFlag：0-否；1-是。Msg:错误信息
        /// </summary>
        /// <param name="WareHouseId"></param>
        /// <param name="ItemId"></param>
        /// <param name="itemIdAndQty"></param>
        /// <param name="NoStockFlag"></param>
        /// <param name="Msg"></param>
        /// <returns></returns>
        [Transaction]
        public virtual bool GetNoStockFlag(string WareHouseId, string ItemId, string itemIdAndQty, ref int NoStockFlag, ref string Msg) {

            ma_pr_GetNoStockFlag proc_result = new ma_pr_GetNoStockFlag();
            proc_result.WareHouseId = WareHouseId;
            proc_result.ItemId = ItemId;
            proc_result.itemIdAndQty = itemIdAndQty;
            Session.ExecProc(proc_result);

            NoStockFlag = proc_result.NoStockFlag;
            Msg = proc_result.Msg;


            return proc_result.NoStockFlag == 1;

        }

    }
}
