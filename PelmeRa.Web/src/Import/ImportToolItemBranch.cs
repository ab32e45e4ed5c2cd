/*
 * Describes the ItemBranch import. The three name strings end in ItemBranch, and ColHeaderList
 * lists a branch code, an item code and the price columns for that pair.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemBranch : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "ItemBranch"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_ItemBranch"; }
        }

        public override string ImportTableName
        {
            get { return "In_ItemBranch"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Five entries set ColumnState true: BranchId, ItemId, SalesPrice, RetailPrice and
                // VipPrice; VipPrice2 to VipPrice5 are false. The price entries use the SQL money
                // type with length 8, whereas the same price names in ImportToolItem carry length
                // 20. The list is rebuilt on every read, in the order shown.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName = "机构编码", ColumnState = true,  ColumnNameEng ="BranchId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = true,  ColumnNameEng ="ItemId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "批发价", ColumnState = true,  ColumnNameEng ="SalesPrice" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "零售价", ColumnState = true,  ColumnNameEng ="RetailPrice" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "会员价", ColumnState = true,  ColumnNameEng ="VipPrice" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "会员价一", ColumnState = false,  ColumnNameEng ="VipPrice2" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "会员价二", ColumnState = false,  ColumnNameEng ="VipPrice3" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "会员价三", ColumnState = false,  ColumnNameEng ="VipPrice4" , ColumnType = "money" , ColumnLength = 8},
                    new ImportToolExcelColumn(){ColumnName = "会员价四", ColumnState = false,  ColumnNameEng ="VipPrice5" , ColumnType = "money" , ColumnLength = 8}
                };
                return list;
            }
        }
    }
}
