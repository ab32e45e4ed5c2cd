/*
 * Describes the Deposit import. Besides the three name strings, it is the only class here that
 * also overrides ImportFileName, returning 寄存商品; the other classes keep the ImportToolBase value.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolDeposit : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "Deposit"; }
        }       
        public override string ImportProc
        {
            get { return "Import_Pr_Deposit"; }
        }

        public override string ImportTableName
        {
            get { return "In_Deposit"; }
        }

        public override string ImportFileName
        {
            get { return "寄存商品"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Builds a fresh list on each read. VipId, ItemId, BranchId and Qty set
                // ColumnState true, and Barcode is the only entry with it false. Qty uses the SQL
                // money type, so fractional quantities fit.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "会员编码", ColumnState = true,  ColumnNameEng ="VipId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = true,  ColumnNameEng ="ItemId" , ColumnType = "varchar(30)" , ColumnLength = 30},
                    new ImportToolExcelColumn(){ColumnName = "机构编码", ColumnState = true,  ColumnNameEng ="BranchId" , ColumnType = "varchar(30)" , ColumnLength = 30},
                    new ImportToolExcelColumn(){ColumnName = "寄存数量", ColumnState = true,  ColumnNameEng ="Qty" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "国际条码", ColumnState = false,  ColumnNameEng ="Barcode" , ColumnType = "varchar(16)" , ColumnLength = 30},
                };
                return list;
            }
        }
    }
}
