/*
 * Maps a member region sheet onto In_VipRegion and Import_Pr_VipRegion, using the same four-column
 * shape as the supplier region import.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Member region import settings; every member overrides ImportToolBase.
    /// </summary>
    public class ImportToolVipRegion : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "VipRegion"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_VipRegion"; }
        }
        public override string ImportTableName
        {
            get { return "In_VipRegion"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Built anew on each get. Region code and name carry ColumnState true, while the
                // parent code (varchar(8), like the code itself) and the memo are false.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="会员区域编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="会员区域名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="会员上级区域编码",ColumnState=false,ColumnNameEng="ParentId",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100}
                };
            }
        }
    }
}
