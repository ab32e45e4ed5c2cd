/*
 * Maps a member card spreadsheet onto In_Vip and Import_Pr_Vip, and adds encrypted copies of the
 * card password, balance and small-change values. AddColumn first adds three string columns to the
 * table. FillAddColumn then fills them row by row from the plain 卡密码, 卡余额 and 电子零钱 cells through
 * StreamUtil.Encrypt, using one fixed key string for all three. That order is required, because
 * writing a 加密 cell before AddColumn has run fails when the row's table has no such column. The
 * three added headers also appear near the end of the column list, mapped to Password,
 * EncryptBalance and SmallChange.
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
    /// Member card import settings; every member other than the constructor overrides
    /// ImportToolBase.
    /// </summary>
    public class ImportToolVip : ImportToolBase
    {
        public ImportToolVip() { }
        public override string ImportTypeName
        {
            get { return "Vip"; }
        }
        public override string ImportProc
        {
            get { return "Import_Pr_Vip"; }
        }
        public override string ImportTableName
        {
            get { return "In_Vip"; }
        }
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // Returns a new list on each get. Only the card number, card class code, card type
                // and card status entries have ColumnState true. 卡密码 maps to PasswordBefore and
                // 电子零钱 maps to SmallChangeBefore, while their encrypted columns take Password and
                // SmallChange; 卡余额 keeps Balance alongside EncryptBalance. Dates such as 生日 and
                // 开始有效期 are declared varchar(20), and amounts such as 押金, 卡余额 and 卡积分 are money.
                return new List<ImportToolExcelColumn>()
                {
                    new ImportToolExcelColumn(){ ColumnName="会员卡号",ColumnState=true,ColumnNameEng="Id",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡类别编码",ColumnState=true,ColumnNameEng="VipClsId",ColumnType="varchar(2)",ColumnLength=2},
                    new ImportToolExcelColumn(){ ColumnName="卡类型",ColumnState=true,ColumnNameEng="CardFlag",ColumnType="varchar(20)",ColumnLength=1},
                    new ImportToolExcelColumn(){ ColumnName="卡状态",ColumnState=true,ColumnNameEng="Status",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="会员姓名",ColumnState=false,ColumnNameEng="Name",ColumnType="varchar(20)",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="会员openID",ColumnState=false,ColumnNameEng="OpenId",ColumnType="varchar(50)",ColumnLength=50},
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
                    new ImportToolExcelColumn(){ ColumnName="电子零钱",ColumnState=false,ColumnNameEng="SmallChangeBefore",ColumnType="money",ColumnLength=20},
                    new ImportToolExcelColumn(){ ColumnName="卡密码加密",ColumnState=false,ColumnNameEng="Password",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ ColumnName="卡余额加密",ColumnState=false,ColumnNameEng="EncryptBalance",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ ColumnName="电子零钱加密",ColumnState=false,ColumnNameEng="SmallChange",ColumnType="varchar(100)",ColumnLength=100},
                    new ImportToolExcelColumn(){ ColumnName="其中赠送金额",ColumnState=false,ColumnNameEng="PresentBalance",ColumnType="money",ColumnLength=20}
                };
            }
        }

        /// <summary>
        /// Adds the three target columns as string type, so every row already in the table starts
        /// with DBNull in each of them. DataColumnCollection.Add throws DuplicateNameException when
        /// a column of that name already exists. The table passed in must therefore not already
        /// carry 卡密码加密, 卡余额加密 or 电子零钱加密 headers.
        /// </summary>
        public override void AddColumn(DataTable dt)
        {
            dt.Columns.Add("卡密码加密", typeof(string));
            dt.Columns.Add("卡余额加密", typeof(string));
            dt.Columns.Add("电子零钱加密", typeof(string));
        }

        /// <summary>
        /// Encrypts each source value that is present and non-blank after trimming, and writes the
        /// result to the matching 加密 column of the same row. A source column missing from the
        /// sheet, or a cell that is blank or DBNull, is skipped, and its target cell keeps its
        /// current value. The three checks are independent, so a row with only a balance gets only
        /// 卡余额加密 filled.
        /// </summary>
        public override void FillAddColumn(DataRow dr)
        {
            if (dr.Table.Columns.Contains("卡密码"))
            {
                if (dr["卡密码"].ToString().Trim() != "")
                    dr["卡密码加密"] = StreamUtil.Encrypt(dr["卡密码"].ToString().Trim(), "12345679");
            }
            if (dr.Table.Columns.Contains("卡余额"))
            {
                if (dr["卡余额"].ToString().Trim() != "")
                    dr["卡余额加密"] = StreamUtil.Encrypt(dr["卡余额"].ToString().Trim(), "12345679");
            }
            // The small-change value follows the same rule and key as the password and balance
            // checks above.
            if (dr.Table.Columns.Contains("电子零钱"))
            {
                if (dr["电子零钱"].ToString().Trim() != "")
                    dr["电子零钱加密"] = StreamUtil.Encrypt(dr["电子零钱"].ToString().Trim(), "12345679");
            }
        }
    }
}
