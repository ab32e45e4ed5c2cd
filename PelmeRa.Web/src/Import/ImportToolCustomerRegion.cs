/*
 * Describes the CustomerRegion import with three fixed name strings and a four-column header list;
 * it adds no row handling of its own.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolCustomerRegion : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "CustomerRegion"; }
        }       
        
        public override string ImportProc
        {
            get { return "Import_Pr_CustomerRegion"; }
        }

        public override string ImportTableName
        {
            get { return "In_CustomerRegion"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Id and ParentId are both varchar(8), so a parent code has the same width as a
                // region code. Id and Name are the entries with ColumnState true, and the list is
                // rebuilt on every read.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "客户区域编码", ColumnState = true,  ColumnNameEng ="Id" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "客户区域名称", ColumnState = true,  ColumnNameEng ="Name" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "客户上级区域编码", ColumnState = false,  ColumnNameEng ="ParentId" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "备注", ColumnState = false,  ColumnNameEng ="Memo" , ColumnType = "varchar(100)" , ColumnLength = 100}                    
                };
                return list;
            }
        }
    }
}
