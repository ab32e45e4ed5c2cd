/*
 * Creates the PromotionGifts table in the local SQLite database when sqlite_master has no entry
 * with that tbl_name. It is skipped on later runs once the table exists.
 */
using System.Windows.Forms;
using MiraRen;
namespace BelleLin.Base
{
    /// <summary>  
    /// 功    能：升级库
    /// </summary>              
    public class Upgrade_V10_22_2_20211016 : UpgradeHelperBase
    {

        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            #region POS
            string cmdText = "Select count(1) From sqlite_master where tbl_name='PromotionGifts'";
            // isHave is true when the count is 0, which means the table is still missing.
            bool isHave = int.Parse(SQLiteHelper.ExecuteScalar_Base(cmdText).ToString()) == 0;
            if (isHave == true)
            {
                // FlowId is a NUMERIC primary key rather than INTEGER, so SQLite does not generate
                // it, and NOT NULL means every insert must supply a value. Gift dates are stored
                // as text up to 30 characters.
                cmdText = @"
                  CREATE TABLE PromotionGifts (
                            [FlowId] numeric(16,0) PRIMARY KEY NOT NULL,
                            [SheetId] CHAR(16) NOT NULL,
                            [GiftTicketClsId] varchar(6) NOT NULL,
	                        [GiftValidPeriodFlag] varchar(1) NULL,
	                        [GiftBeginDate] varchar(30) NULL,
	                        [GiftEndDate] varchar(30) NULL,
	                        [GiftBeginValidDays] numeric(16, 0) NULL,
	                        [GiftValidDays] numeric(16, 0) NULL,
	                        [GiftNumber] INT  NULL ,
	                        [MaxGiftNumber] INT NULL );  ";
                SQLiteHelper.ExecuteNonQuery_Base(cmdText);
            }
            #endregion
           
        }
    }
}
