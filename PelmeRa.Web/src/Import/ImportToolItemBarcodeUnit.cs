/*
 * Supplies the settings for the ItemBarcodeUnit import: procedure Import_Pr_ItemBarcodeUnit, table
 * In_ItemBarcodeUnit and thirteen Excel columns. Six have ColumnState true: ItemId, Barcode,
 * UnitId, UnitFactor, PurchasePrice and RetailPrice. The package name, the wholesale price and the
 * member prices are false.
 */
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Import
{
    public class ImportToolItemBarcodeUnit:ImportToolBase
    {
        public override string ImportTypeName
        {
            get
            {
                return "ItemBarcodeUnit";
            }
        }
        public override string ImportProc
        {
            get
            {
                return "Import_Pr_ItemBarcodeUnit";
            }
        }
        public override string ImportTableName
        {
            get
            {
                return "In_ItemBarcodeUnit";
            }
        }
        /// <summary>
        /// A new list is built on each read, so callers cannot change the column set through it.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Nine columns are typed money, from UnitFactor through VipPrice5, and Barcode and
                // UnitId allow 16 and 4 characters. The member-price headers 会员价 and 会员价一 to 会员价四
                // map to VipPrice and then VipPrice2 to VipPrice5, so each numbered header is one
                // below its field's number.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName="商品编码",ColumnState=true,ColumnNameEng="ItemId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="国际条码",ColumnState=true,ColumnNameEng="Barcode",ColumnType="varchar(16)",ColumnLength=16},
                    new ImportToolExcelColumn(){ColumnName="大包装名称",ColumnState=false,ColumnNameEng="BarcodeName",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ColumnName="包装单位",ColumnState=true,ColumnNameEng="UnitId",ColumnType="varchar(4)",ColumnLength=4},
                    new ImportToolExcelColumn(){ColumnName="包装因子",ColumnState=true,ColumnNameEng="UnitFactor",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="进货价",ColumnState=true,ColumnNameEng="PurchasePrice",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="零售价",ColumnState=true,ColumnNameEng="RetailPrice",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="批发价",ColumnState=false,ColumnNameEng="SalesPrice",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="会员价",ColumnState=false,ColumnNameEng="VipPrice",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="会员价一",ColumnState=false,ColumnNameEng="VipPrice2",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="会员价二",ColumnState=false,ColumnNameEng="VipPrice3",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="会员价三",ColumnState=false,ColumnNameEng="VipPrice4",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="会员价四",ColumnState=false,ColumnNameEng="VipPrice5",ColumnType="money",ColumnLength=20},
                };
            }
        }

    }
}
