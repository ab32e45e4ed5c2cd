/*
 * Maps a member class sheet onto In_VipCls and Import_Pr_VipCls; it adds no columns and changes no
 * row data.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Member class import settings, all supplied through ImportToolBase overrides.
    /// </summary>
    public class ImportToolVipCls : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "VipCls"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_VipCls"; }
        }
        public override string ImportTableName
        {
            get { return "In_VipCls"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Rebuilt on every get. Only the class code (varchar(2)) and class name have
                // ColumnState true. The flag, type and price columns are all varchar(8). 折扣 and 押金
                // are money with a ColumnLength of 8, rather than the 20 used by the money columns
                // in the supplier and member lists. 备注 allows 100 characters.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="会员类别编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(2)",ColumnLength=2},
                    new ImportToolExcelColumn(){ ColumnName="会员类别名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(30)",ColumnLength=30},
                    new ImportToolExcelColumn(){ ColumnName="积分状态",ColumnState=false,ColumnNameEng="IntegralFlag",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="储值状态",ColumnState=false,ColumnNameEng="SavingFlag",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="优惠状态",ColumnState=false,ColumnNameEng="PreferentialFlag",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="优惠类型",ColumnState=false,ColumnNameEng="PreferentialType",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="折扣",ColumnState=false,ColumnNameEng="Discount",ColumnType="money",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="价格",ColumnState=false,ColumnNameEng="PriceType",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="押金",ColumnState=false,ColumnNameEng="Deposit",ColumnType="money",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100}
                };
            }
        }
    }
}
