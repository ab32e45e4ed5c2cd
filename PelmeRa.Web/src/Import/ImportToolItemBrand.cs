/*
 * Describes the ItemBrand import: three fixed name strings and a header list with a brand code, a
 * name and four price rate columns.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemBrand : ImportToolBase
    {
        /// <summary>
        /// Empty constructor. The class declares no fields, so every instance returns the same
        /// values.
        /// </summary>
        public ImportToolItemBrand()
        {

        }

        public override string ImportTypeName
        {
            get { return "ItemBrand"; }
        }      
        
        public override string ImportProc
        {
            get { return "Import_Pr_ItemBrand"; }
        }

        public override string ImportTableName
        {
            get { return "In_ItemBrand"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Id is varchar(6), the same width as ItemBrandId in ImportToolItem, and Id and
                // Name are the entries with ColumnState true. The four rate entries use the money
                // type with length 20, the same as in ImportToolItemCls. A new list is built on
                // each read.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "商品品牌编码", ColumnState = true,  ColumnNameEng ="Id" , ColumnType = "varchar(6)" , ColumnLength = 6},
                    new ImportToolExcelColumn(){ColumnName = "商品品牌名称", ColumnState = true,  ColumnNameEng ="Name" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "批发价加价率", ColumnState = false,  ColumnNameEng ="SalesPriceRate" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "零售价加价率", ColumnState = false,  ColumnNameEng ="RetailPriceRate" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "配送价加价率", ColumnState = false,  ColumnNameEng ="DeliveryPriceRate" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价加价率", ColumnState = false,  ColumnNameEng ="VipPriceRate" , ColumnType = "money" , ColumnLength = 20}
                    
                };
                return list;
            }
        }
    }
}
