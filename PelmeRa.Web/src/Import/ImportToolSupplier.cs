/*
 * Maps a supplier spreadsheet onto the In_Supplier table and the Import_Pr_Supplier procedure, and
 * fills in a blank mnemonic code from the supplier name. The column list pairs each Chinese sheet
 * header with its English field name, SQL type and length. The two fill methods share
 * GetMnemonicCode: FillAddColumn works on a single row and FillNullColumn sweeps a whole table.
 * Both overwrite a 助记码 cell only when it is empty after trimming, so codes typed into the sheet
 * are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PelmeRa.Bll;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Supplier import settings; every member here except GetMnemonicCode overrides ImportToolBase.
    /// </summary>
    public class ImportToolSupplier : ImportToolBase
    {
        public ImportToolSupplier() { }

        /// <summary>
        /// The three name properties return fixed strings, so every call gives the same type name,
        /// procedure name and table name.
        /// </summary>
        public override string ImportTypeName
        {
            get { return "Supplier"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_Supplier"; }
        }
        public override string ImportTableName
        {
            get { return "In_Supplier"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // A new list is built on every get, so a caller that edits the returned list
                // changes nothing seen by the next caller. Only the code, name, region code, sell
                // way and salesman entries have ColumnState set to true. ColumnLength equals the
                // varchar size for each text column, while the money and numeric(2,0) columns
                // carry 20.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="供应商编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="供应商名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(60)",ColumnLength=60},
                    new ImportToolExcelColumn(){ ColumnName="供应商区域编码",ColumnState=true,ColumnNameEng="SupplierRegionId",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="经营方式",ColumnState=true,ColumnNameEng="SellWay",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="联营扣点",ColumnState=false,ColumnNameEng="PoolRate",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="业务员编码",ColumnState=true,ColumnNameEng="SalesMan",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="联系人",ColumnState=false,ColumnNameEng="Linkman",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="手机",ColumnState=false,ColumnNameEng="Mobile",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="地址",ColumnState=false,ColumnNameEng="Addr",ColumnType="varchar(80)",ColumnLength=80},
                    new ImportToolExcelColumn(){ ColumnName="电话",ColumnState=false,ColumnNameEng="Tel",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="传真",ColumnState=false,ColumnNameEng="Fax",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="Email",ColumnState=false,ColumnNameEng="Email",ColumnType="varchar(30)",ColumnLength=30},
                    new ImportToolExcelColumn(){ ColumnName="邮编",ColumnState=false,ColumnNameEng="Zip",ColumnType="varchar(10)",ColumnLength=10},
                    new ImportToolExcelColumn(){ ColumnName="采购周期",ColumnState=false,ColumnNameEng="PurchasePeriod",ColumnType="numeric(2,0)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="送货天数",ColumnState=false,ColumnNameEng="DeliverDays",ColumnType="numeric(2,0)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结算方式",ColumnState=false,ColumnNameEng="SettleFlag",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结算机构编码",ColumnState=false,ColumnNameEng="SettleBranchId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结算天数",ColumnState=false,ColumnNameEng="SettleDays",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结账日",ColumnState=false,ColumnNameEng="SettleDay",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="信用额度",ColumnState=false,ColumnNameEng="CreditLine",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="开户行",ColumnState=false,ColumnNameEng="Bank",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="账号",ColumnState=false,ColumnNameEng="AccountNo",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="税务登记号",ColumnState=false,ColumnNameEng="TaxNo",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="营业执照号",ColumnState=false,ColumnNameEng="BusinessLicenseNo",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="现金开户行",ColumnState=false,ColumnNameEng="CashBank",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="开户人",ColumnState=false,ColumnNameEng="CashBankHolder",ColumnType="varchar(16)",ColumnLength=16},
                    new ImportToolExcelColumn(){ ColumnName="现金行账号",ColumnState=false,ColumnNameEng="CashBankAcctNo",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="助记码",ColumnState=false,ColumnNameEng="MnemonicCode",ColumnType="varchar(10)",ColumnLength=10},
                    new ImportToolExcelColumn(){ ColumnName="状态",ColumnState=false,ColumnNameEng="Status",ColumnType="varchar(20)",ColumnLength=20}
                };
            }
        }

        /// <summary>
        /// Builds a mnemonic from the given text through ChineseConvertor.GetChineseSpell and caps
        /// it at 10 characters, the size of the varchar(10) MnemonicCode column. For example, a
        /// 14-character result keeps only its first 10 characters, while a 6-character result is
        /// returned unchanged.
        /// </summary>
        private string GetMnemonicCode(string mnemonicCode)
        {
            string strMnemonicCode = ChineseConvertor.GetChineseSpell(mnemonicCode);
            // Substring(0, 10) is reached only when the length is above 10, so it never reads past
            // the end of the string.
            if (strMnemonicCode.Length > 10)
                strMnemonicCode = strMnemonicCode.Substring(0, 10);
            return strMnemonicCode;
        }

        /// <summary>
        /// Per-row fill: when the row's table has a 助记码 column and that cell trims to empty, the
        /// cell is set from the trimmed 供应商名称 value. A DBNull cell reads as an empty string through
        /// ToString, so missing values are filled too. In that case the table must also hold a
        /// 供应商名称 column, because the DataRow indexer throws for an unknown column name.
        /// </summary>
        public override void FillAddColumn(DataRow dr)
        {
            if (dr.Table.Columns.Contains("助记码"))
            {
                if (dr["助记码"].ToString().Trim() == "")
                    dr["助记码"] = GetMnemonicCode(dr["供应商名称"].ToString().Trim());
            }
        }

        /// <summary>
        /// Whole-table form of the same rule: the column check runs once, then each row with a
        /// blank 助记码 gets a code derived from its own 供应商名称. Rows that already have a code are left
        /// as typed, and a table with no 助记码 column is not touched.
        /// </summary>
        public override void FillNullColumn(DataTable dt)
        {
            if (dt.Columns.Contains("助记码"))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["助记码"].ToString().Trim() == "")
                        dr["助记码"] = GetMnemonicCode(dr["供应商名称"].ToString().Trim());
                }
            }
        }
    }
}
