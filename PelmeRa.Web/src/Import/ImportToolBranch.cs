/*
 * Declares the branch import: 26 template columns, the first four required, loaded into In_Branch.
 * A blank mnemonic code 助记码 is filled from the branch name in two ways: FillAddColumn does it per
 * row during ValidateColumnLength, and FillNullColumn does it over a whole table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// 导入信息——机构信息
    /// </summary>
    public class ImportToolBranch : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "Branch"; }
        }

        public override string ImportProc
        {
            get { return "Import_Pr_Branch"; }
        }

        public override string ImportTableName
        {
            get { return "In_Branch"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Builds a new list on every read, and ValidateColumnLength reads it once per
                // cell, so edits to a returned list never carry over. The order here is the column
                // order of the created In_Branch table after InDateTime.
                return new List<ImportToolExcelColumn>
                {
                      new ImportToolExcelColumn{ColumnName="机构编码",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(20)",ColumnLength=20}
,new ImportToolExcelColumn{ColumnName="机构名称",ColumnState=true,ColumnNameEng="Name",ColumnType="varchar(60)",ColumnLength=60}
,new ImportToolExcelColumn{ColumnName="属性",ColumnState=true,ColumnNameEng="Property",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="机构区域编码",ColumnState=true,ColumnNameEng="BranchRegion",ColumnType="varchar(8)",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="上级机构编码",ColumnState=false,ColumnNameEng="ParentId",ColumnType="varchar(20)",ColumnLength=20}
,new ImportToolExcelColumn{ColumnName="机构类别编码",ColumnState=false,ColumnNameEng="BranchClsId",ColumnType="varchar(15)",ColumnLength=15}
,new ImportToolExcelColumn{ColumnName="配送中心编码",ColumnState=false,ColumnNameEng="DeliveryBranchId",ColumnType="varchar(20)",ColumnLength=20}
,new ImportToolExcelColumn{ColumnName="配送价格类型",ColumnState=false,ColumnNameEng="DeliveryPriceFlag",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="加盟等级编码",ColumnState=false,ColumnNameEng="LeagueId",ColumnType="varchar(20)",ColumnLength=20}
,new ImportToolExcelColumn{ColumnName="加盟店加价率",ColumnState=false,ColumnNameEng="DeliveryRisingRate",ColumnType="money",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="配送功能状态",ColumnState=false,ColumnNameEng="DeliveryFlag",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="允许出入库状态",ColumnState=false,ColumnNameEng="InOutStockFlag",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="零售功能状态",ColumnState=false,ColumnNameEng="POSFlag",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="配送周期",ColumnState=false,ColumnNameEng="ReplenishCycle",ColumnType="int",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="送货天数",ColumnState=false,ColumnNameEng="DeliveryDays",ColumnType="int",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="零售打印小票模板编码",ColumnState=false,ColumnNameEng="PosPrintTemplate",ColumnType="varchar(16)",ColumnLength=16}
,new ImportToolExcelColumn{ColumnName="助记码",ColumnState=false,ColumnNameEng="MnemonicCode",ColumnType="varchar(60)",ColumnLength=60}
,new ImportToolExcelColumn{ColumnName="地址",ColumnState=false,ColumnNameEng="Addr",ColumnType="varchar(80)",ColumnLength=80}
,new ImportToolExcelColumn{ColumnName="联系人",ColumnState=false,ColumnNameEng="Linkman",ColumnType="varchar(16)",ColumnLength=16}
,new ImportToolExcelColumn{ColumnName="电话",ColumnState=false,ColumnNameEng="Tel",ColumnType="varchar(28)",ColumnLength=18}
,new ImportToolExcelColumn{ColumnName="传真",ColumnState=false,ColumnNameEng="Fax",ColumnType="varchar(18)",ColumnLength=18}
,new ImportToolExcelColumn{ColumnName="邮编",ColumnState=false,ColumnNameEng="Zip",ColumnType="varchar(10)",ColumnLength=10}
,new ImportToolExcelColumn{ColumnName="Email",ColumnState=false,ColumnNameEng="Email",ColumnType="varchar(40)",ColumnLength=40}
,new ImportToolExcelColumn{ColumnName="营业面积",ColumnState=false,ColumnNameEng="OperatingArea",ColumnType="int",ColumnLength=8}
,new ImportToolExcelColumn{ColumnName="缴款账号",ColumnState=false,ColumnNameEng="PaymentAccountNo",ColumnType="varchar(100)",ColumnLength=100}
,new ImportToolExcelColumn{ColumnName="缴款银行",ColumnState=false,ColumnNameEng="PaymentBank",ColumnType="varchar(40)",ColumnLength=40}
                };
            }
        }

        /// <summary>
        /// Turns a branch name into the text ChineseConvertor.GetChineseSpell returns for it, cut
        /// to its first 10 characters, well within the 60 allowed for 助记码.
        /// </summary>
        private string GetMnemonicCode(string mnemonicCode)
        {
            string mnemonic_Code = ChineseConvertor.GetChineseSpell(mnemonicCode);
            //如果超过10就截段
            if (mnemonic_Code.Length > 10)
            {
                mnemonic_Code = mnemonic_Code.Substring(0, 10);
            }
            return mnemonic_Code;
        }

        public override void FillAddColumn(DataRow dr)
        {
            // ValidateColumnLength has already turned a blank optional 助记码 into "", so this
            // equality test catches it.
            if (dr.Table.Columns.Contains("助记码") && dr["助记码"].ToString().Trim()=="")
            {
                // Reads 机构名称 by name, so a table lacking that column throws here.
                dr["助记码"] = GetMnemonicCode(dr["机构名称"].ToString().Trim());
            }
        }

        public override void FillNullColumn(DataTable dt)
        {
               // Skips tables without a 助记码 column, but, like FillAddColumn, assumes 机构名称 exists.
               if (dt.Columns.Contains("助记码"))
               {
                   foreach (var dr in dt.Rows)
                   {
                        DataRow drs = (DataRow)dr;
                        // Also fills DBNull cells, since their ToString is empty. The generated
                        // value is written directly, without the length and character checks of
                        // ValidateColumnLength.
                        if (drs["助记码"].ToString().Trim() == "")
                        {
                           drs["助记码"] = GetMnemonicCode(drs["机构名称"].ToString().Trim());
                        }
                    }
               }
        }

    }
}
