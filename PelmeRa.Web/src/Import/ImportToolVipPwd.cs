/*
 * Declares the membership-card password import, where card number and plain password are required.
 * A hidden column 卡密码加密 is added to the sheet and filled per row with the encrypted password.
 * Because it is marked ColumnHide, it is written to In_VipPwd but left out of the error table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// 导入信息——会员卡密码
    /// </summary>
    public class ImportToolVipPwd : ImportToolBase
    {
        public override string ImportTypeName
        {
            get { return "VipPwd"; }
        }

        public override string ImportProc
        {
            get { return "Import_Pr_VipPwd"; }
        }

        public override string ImportTableName
        {
            get { return "In_VipPwd"; }
        }

        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                return new List<ImportToolExcelColumn>
                {
                      new ImportToolExcelColumn{ColumnName="会员卡号",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(20)",ColumnLength=20}
                    , new ImportToolExcelColumn{ColumnName="卡密码",ColumnState=true,ColumnNameEng="PasswordBefore",ColumnType="varchar(20)",ColumnLength=20}
                    , new ImportToolExcelColumn{ColumnName="卡密码加密",ColumnState=false,ColumnNameEng="Password",ColumnType="varchar(100)",ColumnLength=100,ColumnHide=true}
                };
            }
        }

        public override void AddColumn(System.Data.DataTable dt)
        {
            // A sheet that already has a 卡密码加密 column makes this Add throw DuplicateNameException,
            // as would a second call on the same table.
            dt.Columns.Add("卡密码加密", typeof(string));
        }

        public override void FillAddColumn(System.Data.DataRow dr)
        {
            // Runs after the row's cells are normalized, so the encrypted text skips the
            // character-stripping regex. A blank password leaves the column as the "" set earlier.
            if (dr.Table.Columns.Contains("卡密码") && dr["卡密码"].ToString().Trim() != "")
            {
                dr["卡密码加密"] = StreamUtil.Encrypt(dr["卡密码"].ToString().Trim(), "12345679");
            }
        }
    }
}
