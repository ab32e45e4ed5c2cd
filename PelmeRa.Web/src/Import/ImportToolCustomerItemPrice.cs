/*
 * Describes the CustomerItemPrice import. The three name overrides return fixed strings ending in
 * CustomerItemPrice, and ColHeaderList lists the five sheet columns with their English names, SQL
 * types and lengths.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolCustomerItemPrice : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "CustomerItemPrice"; }
        }

        public override string ImportProc
        {
            get { return "Import_Pr_CustomerItemPrice"; }
        }

        public override string ImportTableName
        {
            get { return "In_CustomerItemPrice"; }
        }

        /// <summary>
        /// Returns a new list on each read, in the order shown. CustomerId and ItemId are the two
        /// entries with ColumnState true. PreferentialPrice and Discount use the SQL money type
        /// with length 8, and PriceFlag is varchar(8).
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "客户编码", ColumnState = true,  ColumnNameEng ="CustomerId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = true,  ColumnNameEng ="ItemId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "价格类型", ColumnState = false,  ColumnNameEng ="PriceFlag" , ColumnType = "varchar(8)" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "优惠价", ColumnState = false,  ColumnNameEng ="PreferentialPrice" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "折扣", ColumnState = false,  ColumnNameEng ="Discount" , ColumnType = "money" , ColumnLength = 8}
    
                };
                return list;
            }
        }
    }
}
