/*
 * Maps a sheet of per-member, per-item consumption counts and date ranges onto In_VipConsumeItem
 * and Import_Pr_VipConsumeItem. It is the only type here that also overrides ImportFileName.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    public class ImportToolVipConsumeItem : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "VipConsumeItem"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_VipConsumeItem"; }
        }
        public override string ImportTableName
        {
            get { return "In_VipConsumeItem"; }
        }

        /// <summary>
        /// 导入功能名称
        /// </summary>
        public override string ImportFileName
        {
            // Returns the fixed Chinese title 计次期限 rather than the English name used by
            // ImportTypeName.
            get { return "计次期限"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // A new list is built on each get. Member code, item code, start date and end date
                // have ColumnState true, while the total and remaining counts are false. Both
                // counts and both dates are declared varchar(20) rather than numeric or date
                // types.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="会员编码",ColumnState=true,ColumnNameEng="VipId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="商品编码",ColumnState=true,ColumnNameEng="ItemId",ColumnType="varchar(30)",ColumnLength=30},
                    new ImportToolExcelColumn(){ ColumnName="限定消费次数",ColumnState=false,ColumnNameEng="TotalCounter",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="剩余消费次数",ColumnState=false,ColumnNameEng="RemainCounter",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="起始日期",ColumnState=true,ColumnNameEng="BeginDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结束日期",ColumnState=true,ColumnNameEng="EndDate",ColumnType="varchar(20)",ColumnLength=20}
                };
            }
        }
    }
}
