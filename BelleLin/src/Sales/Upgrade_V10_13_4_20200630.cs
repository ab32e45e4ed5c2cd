/*
 * Creates the CouponRetail and CouponRetailPay tables in the sale database when CouponRetail is
 * not yet listed in sqlite_master. Unlike most steps here, it does not call the base upgrade step.
 */
using MiraRen;
using System.Data.SQLite;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Xml.Schema;

namespace BelleLin.Sales
{
    public class Upgrade_V10_13_4_20200630 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {

            //券本
            string strSql = "Select count(1) From sqlite_master where tbl_name='CouponRetail'";
            // count(1) over sqlite_master counts every object whose tbl_name is CouponRetail,
            // including its indexes, so 0 means the table does not exist; the scalar goes through
            // ToString and int.Parse.
            bool tableMissing = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Sale(strSql, null).ToString()) == 0;
            if (tableMissing)
            {
                // The batch holds both CREATE statements but only CouponRetail is checked, so
                // CouponRetailPay is created only together with it; its rows get their own
                // AUTOINCREMENT FlowId.
                strSql = @"CREATE TABLE CouponRetail (
				Id varchar(20) not  NULL  PRIMARY KEY,   
                BranchId varchar(10) not NULL default('') ,
                VipId varchar(20) not NULL default('') ,
                Amount numeric(14,2) not null default(0),
                PayAmt numeric(14,2) not null default(0),
                BusinessDate datetime not null ,
                OperId varchar(10) not null default(''),
                OperBranchId varchar(10) not null default(''),
                OperDate datetime not null ,
                SalesMan varchar(20) not null default(''),
                DutyTime datetime not null ,
                Memo varchar(400) not null default('')
			    );
                CREATE TABLE CouponRetailPay (
                FlowId integer PRIMARY KEY AUTOINCREMENT NOT NULL,
				SheetId varchar(20) not  NULL default(''),    
				Sequence numeric(16,0) not null default(0),
                PayWay char(1) not null default(''), 
                CardId varchar(20) not null default(''),    
                CoinId varchar(20) not null default(''),   
                ExchangeRate numeric(12,4) not null default(0),
                PayAmt  numeric(14,2) not null default(0),
                SellWay char(1) not null default('')
			    );    ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
            }

           

        }
    }
}
