/*
 * Describes the ItemCls import: three fixed name strings and a header list with a class code, its
 * name, an optional parent code and four price rate columns.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemCls : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "ItemCls"; }
        }
        
        public override string ImportProc
        {
            get { return "Import_Pr_ItemCls"; }
        }

        public override string ImportTableName
        {
            get { return "In_ItemCls"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Id and ParentId are both varchar(15), so a parent code has the width of a class
                // code; ItemClsId in ImportToolItem uses the same width. Only Id and Name set
                // ColumnState true. The rate entries repeat those of ImportToolItemBrand, and the
                // list is rebuilt on every read.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "商品类别编码", ColumnState = true,  ColumnNameEng ="Id" , ColumnType = "varchar(15)" , ColumnLength = 15},
                    new ImportToolExcelColumn(){ColumnName = "商品类别名称", ColumnState = true,  ColumnNameEng ="Name" , ColumnType = "varchar(40)" , ColumnLength = 40},
                    new ImportToolExcelColumn(){ColumnName = "上级商品类别编码", ColumnState = false,  ColumnNameEng ="ParentId" , ColumnType = "varchar(15)" , ColumnLength = 15},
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
