/*
 * Describes the ItemSup import: three fixed name strings and a three-column list that links an
 * item code to a supplier code with a purchase price.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemSup : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "ItemSup"; }
        }        
        
        public override string ImportProc
        {
            get { return "Import_Pr_ItemSup"; }
        }

        public override string ImportTableName
        {
            get { return "In_ItemSup"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // All three entries set ColumnState true. ItemId and SupplierId are varchar(20),
                // the same widths as Id and SupplierId in ImportToolItem. PurchasePrice uses the
                // money type with length 8, and a new list is built on each read.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = true,  ColumnNameEng ="ItemId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "供应商编码", ColumnState = true,  ColumnNameEng ="SupplierId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "进价", ColumnState = true,  ColumnNameEng ="PurchasePrice" , ColumnType = "money" , ColumnLength = 8}
                };
                return list;
            }
        }
    }
}
