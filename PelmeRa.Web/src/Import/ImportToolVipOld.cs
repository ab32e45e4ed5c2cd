/*
 * Defines the import template for old-style member cards: three properties return fixed names for
 * the import type, stored procedure and staging table, and ColHeaderList maps each Chinese sheet
 * header to an English column name with its SQL type and length. The only state the methods share
 * is the DataTable passed in. AddColumn must run on the table before FillAddColumn runs on any of
 * its rows, because FillAddColumn writes to the added encrypted columns by name. Each row's plain
 * password and balance are trimmed and encrypted into those columns, and blank or missing values
 * are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PelmeRa.Bll;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Member template, staged in In_VipOld and processed by Import_Pr_VipOld. It mirrors
    /// ImportToolVip but has no 卡状态, openID, 电子零钱 or 其中赠送金额 columns. It therefore adds and encrypts
    /// only the password and the balance.
    /// </summary>
    public class ImportToolVipOld : ImportToolBase
    {
        /// <summary>
        /// The constructor has no work to do, because every member returns a constant or builds its
        /// result from its arguments.
        /// </summary>
        public ImportToolVipOld() { }
        public override string ImportTypeName
        {
            get { return "VipOld"; }
        }
        /// <summary>
        /// This procedure name and the table name below are paired; a procedure that reads a
        /// different staging table would find none of the rows staged here.
        /// </summary>
        public override string ImportProc
        {
            get { return "Import_Pr_VipOld"; }
        }
        public override string ImportTableName
        {
            get { return "In_VipOld"; }
        }
        /// <summary>
        /// The two trailing entries, 卡密码加密 and 卡余额加密, are produced by AddColumn and FillAddColumn
        /// rather than typed in the sheet.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            // A new list is built on every read, so a caller that edits the returned list or its
            // entries does not change what later reads return.
            get
            {
                // Exactly three entries set ColumnState to true: 会员卡号, 卡类别编码 and 卡类型. All the
                // others are false, including the two encrypted columns at the end.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="会员卡号",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡类别编码",ColumnState=true,ColumnNameEng="VipClsId",ColumnType="varchar(2)",ColumnLength=2},
                    new ImportToolExcelColumn(){ ColumnName="卡类型",ColumnState=true,ColumnNameEng="CardFlag",ColumnType="varchar(20)",ColumnLength=1},
                    new ImportToolExcelColumn(){ ColumnName="会员姓名",ColumnState=false,ColumnNameEng="Name",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="介绍人卡号",ColumnState=false,ColumnNameEng="IntroduceCard",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="会员等级",ColumnState=false,ColumnNameEng="Grade",ColumnType="varchar(2)",ColumnLength=2},
                    new ImportToolExcelColumn(){ ColumnName="生日",ColumnState=false,ColumnNameEng="Birthday",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="手机",ColumnState=false,ColumnNameEng="Mobile",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="电话",ColumnState=false,ColumnNameEng="Tel",ColumnType="varchar(16)",ColumnLength=16},
                    new ImportToolExcelColumn(){ ColumnName="性别",ColumnState=false,ColumnNameEng="Sex",ColumnType="varchar(4)",ColumnLength=4},
                    new ImportToolExcelColumn(){ ColumnName="身高cm",ColumnState=false,ColumnNameEng="Height",ColumnType="varchar(6)",ColumnLength=6},
                    new ImportToolExcelColumn(){ ColumnName="体重kg",ColumnState=false,ColumnNameEng="Weight",ColumnType="varchar(6)",ColumnLength=6},
                    new ImportToolExcelColumn(){ ColumnName="会员地址",ColumnState=false,ColumnNameEng="Addr",ColumnType="varchar(200)",ColumnLength=200},
                    new ImportToolExcelColumn(){ ColumnName="身份证号",ColumnState=false,ColumnNameEng="IdentityCardId",ColumnType="varchar(18)",ColumnLength=18},
                    new ImportToolExcelColumn(){ ColumnName="原始卡号",ColumnState=false,ColumnNameEng="OriginalId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="开始有效期",ColumnState=false,ColumnNameEng="BeginDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="结束有效期",ColumnState=false,ColumnNameEng="EndDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="制卡日期",ColumnState=false,ColumnNameEng="MakeDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="注册日期",ColumnState=false,ColumnNameEng="RegistDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="发卡机构",ColumnState=false,ColumnNameEng="BranchId",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="发卡日期",ColumnState=false,ColumnNameEng="SendDate",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="邮编",ColumnState=false,ColumnNameEng="Zip",ColumnType="varchar(10)",ColumnLength=10},
                    new ImportToolExcelColumn(){ ColumnName="Email",ColumnState=false,ColumnNameEng="Email",ColumnType="varchar(30)",ColumnLength=30},
                    new ImportToolExcelColumn(){ ColumnName="QQ",ColumnState=false,ColumnNameEng="QQ",ColumnType="varchar(30)",ColumnLength=30},
                    new ImportToolExcelColumn(){ ColumnName="区域",ColumnState=false,ColumnNameEng="VipRegionId",ColumnType="varchar(8)",ColumnLength=8},
                    new ImportToolExcelColumn(){ ColumnName="工作单位",ColumnState=false,ColumnNameEng="WorkUnit",ColumnType="varchar(40)",ColumnLength=40},
                    new ImportToolExcelColumn(){ ColumnName="行业",ColumnState=false,ColumnNameEng="Idss",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="网上商城支付",ColumnState=false,ColumnNameEng="VipOnlinePayFlag",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="押金",ColumnState=false,ColumnNameEng="Deposit",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡密码",ColumnState=false,ColumnNameEng="PasswordBefore",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡余额",ColumnState=false,ColumnNameEng="Balance",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡积分",ColumnState=false,ColumnNameEng="Integral",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="接收短信",ColumnState=false,ColumnNameEng="AcceptMessageFlag",ColumnType="varchar(200)",ColumnLength=200},
                    new ImportToolExcelColumn(){ ColumnName="营业员编码",ColumnState=false,ColumnNameEng="SalesMan",ColumnType="varchar(8)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="备注",ColumnState=false,ColumnNameEng="Memo",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ ColumnName="卡密码加密",ColumnState=false,ColumnNameEng="Password",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ ColumnName="卡余额加密",ColumnState=false,ColumnNameEng="EncryptBalance",ColumnType="varchar(100)",ColumnLength=100}
                };
            }
        }

        /// <summary>
        /// Must run before FillAddColumn. DataColumnCollection.Add throws DuplicateNameException if
        /// the sheet already has a column with either name. The new cells start as DBNull.
        /// </summary>
        public override void AddColumn(DataTable dt)
        {
            // These names must match the ColHeaderList entries and the names used in FillAddColumn
            // character for character. The DataRow string indexer throws ArgumentException for an
            // unknown column, so a rename in only one place makes FillAddColumn fail.
            dt.Columns.Add("卡密码加密", typeof(string));
            // The two columns are appended after whatever columns the sheet already has, so their
            // position follows the sheet's own column count.
            dt.Columns.Add("卡余额加密", typeof(string));
        }

        /// <summary>
        /// Uses the same per-row rule as ImportToolVip. An encrypted cell is written only when its
        /// source column exists and the trimmed text is non-empty. A blank, whitespace-only or
        /// DBNull password or balance leaves the encrypted cell unset. The trimmed text, not the
        /// raw cell, is what gets encrypted.
        /// </summary>
        public override void FillAddColumn(DataRow dr)
        {
            // The Contains check lets a sheet with no 卡密码 header pass through. Without it,
            // dr["卡密码"] would throw ArgumentException on such a table.
            if (dr.Table.Columns.Contains("卡密码"))
            {
                // DBNull.ToString() returns an empty string, so a null cell is skipped in the same
                // way as a blank one. For example, "   " trims to "" and is skipped, while " 888 "
                // is encrypted as "888".
                if (dr["卡密码"].ToString().Trim() != "")
                    dr["卡密码加密"] = StreamUtil.Encrypt(dr["卡密码"].ToString().Trim(), "12345679");
            }
            // The balance is encrypted from its ToString text rather than as a number, so "100.5"
            // and "100.50" give different inputs to the encryption.
            if (dr.Table.Columns.Contains("卡余额"))
            {
                // This call passes the same key argument as the password call above, so changing
                // the key in only one place would leave the two columns encrypted with different
                // keys.
                if (dr["卡余额"].ToString().Trim() != "")
                    dr["卡余额加密"] = StreamUtil.Encrypt(dr["卡余额"].ToString().Trim(), "12345679");
            }
        }
    }
}
