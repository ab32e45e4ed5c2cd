/*
 * Sets up a sale database table holding one row per coupon record tied to an offline bill number,
 * with coupon codes, amounts, state and dates. The inline SQL comments give each field's meaning.
 */
using MiraRen;
using System.Data.SQLite;


namespace BelleLin.Sales
{
    /// <summary>
    /// Creates evtatix_t_pay_ticket_list only when no object with that table name exists yet. This step
    /// does not call the base step.
    /// </summary>
    public class Upgrade_V10_2018011501 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
             string strSql = "Select count(1) From sqlite_master where tbl_name='evtatix_t_pay_ticket_list'";
             // count(1) returns 0 only when sqlite_master lists nothing under that tbl_name; the
             // scalar is turned into text and parsed with int.Parse.
             bool tableMissing = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Sale(strSql, null).ToString()) == 0;
             if (tableMissing)
             {
                 // FlowId is AUTOINCREMENT, so ids are never reused after deletes; apart from it,
                 // cBill_C, couponCode and dbusiness are the only required fields.
                 strSql = @"CREATE TABLE evtatix_t_pay_ticket_list (
                FlowId integer PRIMARY KEY AUTOINCREMENT NOT NULL,
				cBill_C varchar(30)  NOT NULL,    --线下单号
				couponCode varchar(30) NOT NULL , --券编号
				dbusiness datetime  NOT NULL ,    --营业日期
				couponDesc  varchar(255) NULL ,    --券描述
				couponPrice  numeric(14,4) NULL ,  --券付款金额
				couponDiscountPrice  numeric(14,4) NULL ,--购券金额
				disamount  numeric(14,4) NULL ,    --优惠金额
				couponState  char(1)  NULL,        --券状态
				couponName  varchar (50)  NULL,    --券名称
				expireDate  datetime NULL ,        --过期日期
				buyingDate  datetime NULL ,        --购买日期
				usingDate  datetime NULL ,         --使用日期
				couponType  varchar (2)  NULL,     --券类型
				operid  varchar (10)  NULL,        --操作员
				other2  varchar (50)  NULL,        --备注2
				couponNum  int NULL ,              --核销券数量
				couponAllCode  varchar(500) NULL   --券号（多张券号用,号隔开）
			    )";
                 MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
             }
        }
    }
}
