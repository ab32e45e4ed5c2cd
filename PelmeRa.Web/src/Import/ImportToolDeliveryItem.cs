/*
 * Supplies the settings for the DeliveryItem import: procedure Import_Pr_DeliveryItem, table
 * In_DeliveryItem and four Excel columns, each typed varchar(20). ColumnState is false only for
 * BranchId.
 */
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Import
{
    public class ImportToolDeliveryItem : ImportToolBase
    {
        public override string ImportTypeName
        {
            get
            {
                return "DeliveryItem";
            }
        }

        public override string ImportProc
        {
            get
            {
                return "Import_Pr_DeliveryItem";
            }
        }

        public override string ImportTableName
        {
            get
            {
                return "In_DeliveryItem";
            }
        }

        /// <summary>
        /// A new list is built on each read, in the order SupplierId, ItemId, BranchFlag, BranchId,
        /// and each entry pairs a Chinese header with its English field name.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ColumnName="供应商编码",ColumnState=true,ColumnNameEng="SupplierId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="商品编码",ColumnState=true,ColumnNameEng="ItemId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ColumnName="机构范围",ColumnState=true,ColumnNameEng="BranchFlag",ColumnType="varchar(20)",ColumnLength=8},
                    new ImportToolExcelColumn(){ColumnName="机构编码",ColumnState=false,ColumnNameEng="BranchId",ColumnType="varchar(20)",ColumnLength=8}
                };
            }
        }
    }
}
