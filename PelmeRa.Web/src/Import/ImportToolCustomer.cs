/*
 * Describes the Customer import for ImportToolBase and fills in missing mnemonic codes.
 * ImportTypeName, ImportProc and ImportTableName return fixed strings ending in Customer.
 * ColHeaderList pairs each Chinese sheet header with an English name, a SQL type string and a
 * length. FillAddColumn works on one DataRow and FillNullColumn on a whole DataTable. Both rely on
 * GetMnemonicCode to replace a blank 助记码 cell with a code built from the trimmed 客户名称 cell.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    public class ImportToolCustomer : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "Customer"; }
        }
        
        public override string ImportProc
        {
            get { return "Import_Pr_Customer"; }
        }

        public override string ImportTableName
        {
            get { return "In_Customer"; }
        }

        /// <summary>
        /// Builds a new list on every read, so a caller that edits the returned list changes only
        /// its own copy, and entries keep the order written. Id, Name, CustomerRegionId and
        /// SalesMan are the four entries with ColumnState true. LeagueFlag is the only one with
        /// ColumnHide true.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get 
            { 
                // CustomerRegionId is varchar(8), the same width as Id in
                // ImportToolCustomerRegion. MnemonicCode is varchar(10), which matches the
                // 10-character cap in GetMnemonicCode.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "客户编码", ColumnState = true,  ColumnNameEng ="Id" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "客户名称", ColumnState = true,  ColumnNameEng ="Name" , ColumnType = "varchar(60)" , ColumnLength = 60},
                    new ImportToolExcelColumn(){ColumnName = "客户区域编码", ColumnState = true,  ColumnNameEng ="CustomerRegionId" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "联系人", ColumnState = false,  ColumnNameEng ="Linkman" , ColumnType = "varchar(18)" , ColumnLength = 18},
                    new ImportToolExcelColumn(){ColumnName = "手机", ColumnState = false,  ColumnNameEng ="Mobile" , ColumnType = "varchar(18)" , ColumnLength = 18},
                    new ImportToolExcelColumn(){ColumnName = "地址", ColumnState = false,  ColumnNameEng ="Addr" , ColumnType = "varchar(200)" , ColumnLength = 200},
                    new ImportToolExcelColumn(){ColumnName = "传真", ColumnState = false,  ColumnNameEng ="Fax" , ColumnType = "varchar(18)" , ColumnLength = 18},
                    new ImportToolExcelColumn(){ColumnName = "邮编", ColumnState = false,  ColumnNameEng ="Zip" , ColumnType = "varchar(10)" , ColumnLength = 10},
                    new ImportToolExcelColumn(){ColumnName = "电话", ColumnState = false,  ColumnNameEng ="Tel" , ColumnType = "varchar(18)" , ColumnLength = 18},
                    new ImportToolExcelColumn(){ColumnName = "Email", ColumnState = false,  ColumnNameEng ="Email" , ColumnType = "varchar(30)" , ColumnLength = 30},
                    new ImportToolExcelColumn(){ColumnName = "业务员编码", ColumnState = true,  ColumnNameEng ="SalesMan" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "结算方式", ColumnState = false,  ColumnNameEng ="SettleFlag" , ColumnType = "varchar(8)" , ColumnLength = 8},
                  
                    new ImportToolExcelColumn(){ColumnName = "加盟商属性", ColumnState = false,  ColumnNameEng ="LeagueFlag" , ColumnType = "varchar(8)" , ColumnLength = 8,ColumnHide=true},
                    new ImportToolExcelColumn(){ColumnName = "结算天数", ColumnState = false,  ColumnNameEng ="SettleDays" , ColumnType = "int" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "结账周期", ColumnState = false,  ColumnNameEng ="SettlePeriod" , ColumnType = "int" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "信用额度", ColumnState = false,  ColumnNameEng ="CreditLine" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "开户行", ColumnState = false,  ColumnNameEng ="Bank" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "账号", ColumnState = false,  ColumnNameEng ="AccountNo" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "税务登记号", ColumnState = false,  ColumnNameEng ="TaxNo" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "营业执照号", ColumnState = false,  ColumnNameEng ="BusinessLicenseNo" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "现金开户行", ColumnState = false,  ColumnNameEng ="CashBank" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "开户人", ColumnState = false,  ColumnNameEng ="CashBankHolder" , ColumnType = "varchar(16)" , ColumnLength = 16},
                    new ImportToolExcelColumn(){ColumnName = "现金行账号", ColumnState = false,  ColumnNameEng ="CashBankAcctNo" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "助记码", ColumnState = false,  ColumnNameEng ="MnemonicCode" , ColumnType = "varchar(10)" , ColumnLength = 10},
                    new ImportToolExcelColumn(){ColumnName = "接收短信", ColumnState = false,  ColumnNameEng ="AcceptMessageFlag" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "状态", ColumnState = false,  ColumnNameEng ="Status" , ColumnType = "varchar(8)" , ColumnLength = 8}
    
                };
                return list;
            }
        }

        /// <summary>
        /// Passes the text to ChineseConvertor.GetChineseSpell and keeps at most the first 10
        /// characters of the result.
        /// </summary>
        private string GetMnemonicCode(string mnemonicCode)
        {
            string str = ChineseConvertor.GetChineseSpell(mnemonicCode);
            // Example: a 14-character result is cut to its first 10 characters, while a result of
            // 10 characters or fewer comes back unchanged.
            if (str.Length > 10)
            {
                str = str.Substring(0, 10);
            }

            return str;
        }

        /// <summary>
        /// Fills the code for one row. The column check goes through dr.Table, so a row from a
        /// table without 助记码 is left alone. A DBNull cell becomes an empty string through ToString,
        /// so null, empty and whitespace-only cells all count as blank.
        /// </summary>
        public override void FillAddColumn(DataRow dr)
        {
            if (dr.Table.Columns.Contains("助记码") && dr["助记码"].ToString().Trim() == "")
            {
                // 客户名称 is read without a check, so a table that holds 助记码 must also hold 客户名称.
                dr["助记码"] = GetMnemonicCode(dr["客户名称"].ToString().Trim());
            }
        }

        /// <summary>
        /// Applies the FillAddColumn rule to every row of dt, checking for the column once before
        /// the loop. A missing 助记码 column or an empty table leaves dt unchanged.
        /// </summary>
        public override void FillNullColumn(DataTable dt)
        {
            if (dt.Columns.Contains("助记码"))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Only blank cells are rewritten; a code already in the sheet is kept exactly
                    // as it is, untrimmed and not cut to 10 characters.
                    if (dr["助记码"].ToString().Trim() == "")
                    {
                        dr["助记码"] = GetMnemonicCode(dr["客户名称"].ToString().Trim());
                    }
                }
            }
        }

    }
}
