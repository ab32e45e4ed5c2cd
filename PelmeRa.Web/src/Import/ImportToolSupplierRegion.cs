/*
 * Maps a supplier region sheet onto the In_SupplierRegion table and the Import_Pr_SupplierRegion
 * procedure, with no extra row processing.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolSupplierRegion : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "SupplierRegion"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_SupplierRegion"; }
        }
        public override string ImportTableName
        {
            get { return "In_SupplierRegion"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Built anew on each get. The code and name columns have ColumnState true, while
                // the parent region code and memo columns are false. Every ColumnLength equals its
                // varchar size, for example 8 for both region codes.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="供应商区域编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="供应商区域名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="供应商上级区域编码",ColumnState=false,ColumnNameEng="ParentId",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100}
                };
            }
        }
    }
}
