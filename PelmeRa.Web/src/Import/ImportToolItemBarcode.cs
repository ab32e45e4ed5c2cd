/*
 * Describes the ItemBarcode import: three fixed name strings and a two-column list that pairs an
 * item code with a barcode.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemBarcode : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "ItemBarcode"; }
        }        
        
        public override string ImportProc
        {
            get { return "Import_Pr_ItemBarcode"; }
        }

        public override string ImportTableName
        {
            get { return "In_ItemBarcode"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Both entries set ColumnState true. ItemId is varchar(20) and Barcode is
                // varchar(16), the same widths as the Id and Barcode entries of ImportToolItem. A
                // new list is built on each read.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = true,  ColumnNameEng ="ItemId" , ColumnType = "varchar(20)" , ColumnLength = 20},                    
                    new ImportToolExcelColumn(){ColumnName = "国际条码", ColumnState = true,  ColumnNameEng ="Barcode" , ColumnType = "varchar(16)" , ColumnLength = 16}
                    
                };
                return list;
            }
        }
    }
}
