/*
 * Supplies the settings for the 期初账款导入 (opening accounts) import: type name BeginAccountSettings,
 * procedure Import_Pr_BeginAccountSettings, table In_BeginAccountSettings and the expected Excel
 * columns. Each column pairs a Chinese header with an English field name, a SQL type and a length;
 * ColumnState is true for all of them except Memo.
 */
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Import
{
    public class ImportToolBeginAccountSettings : ImportToolBase
    {
        public override string ImportTypeName
        {
            get
            {
                return "BeginAccountSettings";
            }
        }
        public override string ImportProc
        {
            get
            {
                return "Import_Pr_BeginAccountSettings";
            }
        }
        public override string ImportTableName
        {
            get
            {
                return "In_BeginAccountSettings";
            }
        }
        public override string ImportFileName
        {
            get
            {
                return "期初账款导入";
            }
        }
        /// <summary>
        /// A new list is built on every read, so edits to a returned list are not kept.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // SheetAmt is the only money column; BeginDate arrives as varchar text.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName="账款来源",ColumnState=true,ColumnNameEng="AccountFlag",ColumnType="varchar(20)",ColumnLength=50},
                    new ImportToolExcelColumn(){ColumnName="编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(50)",ColumnLength=50},
                    new ImportToolExcelColumn(){ColumnName="款项类型",ColumnState=true,ColumnNameEng="AccountType",ColumnType="varchar(20)",ColumnLength=50},
                    new ImportToolExcelColumn(){ColumnName="期初日期",ColumnState=true,ColumnNameEng="BeginDate",ColumnType="varchar(20)",ColumnLength=100},
                    new ImportToolExcelColumn(){ColumnName="期初金额",ColumnState=true,ColumnNameEng="SheetAmt",ColumnType="money",ColumnLength=50},
                    new ImportToolExcelColumn(){ColumnName="机构编码",ColumnState=true,ColumnNameEng="BranchId",ColumnType="varchar(20)",ColumnLength=50},
                    new ImportToolExcelColumn(){ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100}


                };
            }
        }

    }
}
