/*
 * Declares the branch-region import: four template columns, with code and name required, loaded
 * into In_BranchRegion. It adds no derived columns.
 */
using System.Collections.Generic;
using System.Web;
using PelmeRa.Model;

namespace PelmeRa.Web.Import
{
    public class ImportToolBranchRegion : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "BranchRegion"; }
        }

        public override string ImportProc
        {
            get { return "Import_Pr_BranchRegion"; }
        }

        public override string ImportTableName
        {
            get { return "In_BranchRegion"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // With four template columns, CreatTableSql expects In_BranchRegion to hold 8
                // columns and rebuilds it otherwise.
                return new List<ImportToolExcelColumn>
                {
                     new ImportToolExcelColumn{ColumnName="机构区域编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(8)",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="机构区域名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(20)",ColumnLength=20}
,new ImportToolExcelColumn{ColumnName="机构上级区域编码",ColumnState=false,ColumnNameEng="ParentId",ColumnType="varchar(8)",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100}
                };
            }
        }
    }
}
