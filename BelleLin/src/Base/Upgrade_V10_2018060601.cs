/*
 * Rebuilds the Promotion table to a fixed column list if a Promotion entry exists in
 * sqlite_master. It uses SQLite's create-copy-drop-rename route. The new table keeps the listed
 * columns with their types and NOT NULL rules, with Id as primary key. Any other column of the old
 * table is not copied and is lost once the old table is dropped. No column check guards the
 * rebuild, so every run rebuilds the table again.
 */
using MiraRen;
using System;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018060601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            // tbl_name is compared with = under the default binary collation, so the check is
            // case-sensitive. An index on Promotion also carries that tbl_name and adds to the
            // count.
            string sql = "Select count(1) From sqlite_master where tbl_name='Promotion'";
            bool tableExists = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (tableExists)
            {
                // The statements run in order. The copy must come before the drop, or the rows are
                // lost, and the rename must follow the drop, because the name Promotion is taken
                // until then. The copy needs every listed column to exist in the old table, every
                // NOT NULL column to hold a value in each row, and unique Ids; otherwise the
                // INSERT fails. VipBirthdayFlag's default of 0 applies only to later inserts that
                // omit it. Copied rows keep their own values, NULL included.
                SQLiteHelper.ExecuteNonQuery_Base(@"
                    Create  TABLE MAIN.[Temp_105173838](
                    [Id] char(16) NOT NULL
                    ,[Type] char(2) NOT NULL
                    ,[BranchFlag] char(1) NOT NULL
                    ,[BranchId] varchar(200)
                    ,[PromotionFlag] char(1) NOT NULL
                    ,[VipClsId] varchar(1000)
                    ,[ShresholdAmt] numeric(14,2)
                    ,[AffixAmt] numeric(14,2)
                    ,[Discount] numeric(5,4)
                    ,[VipDiscountFlag] char(1) NOT NULL
                    ,[ProfitAmt] numeric(14,2)
                    ,[ProfitType] char(1)
                    ,[SuitePrice] numeric(14,2)
                    ,[PromotionWay] char(1) NOT NULL
                    ,[BeginDate] varchar(30)
                    ,[EndDate] varchar(30)
                    ,[WeekdayFlag] char(1) NOT NULL
                    ,[WeekdayStr] char(7)
                    ,[OperId] char(8) NOT NULL
                    ,[OperDate] varchar(30) NOT NULL
                    ,[OperBranchId] char(20) NOT NULL
                    ,[ApproveOper] char(8)
                    ,[ApproveDate] smallmoney
                    ,[ApproveFlag] char(1) NOT NULL
                    ,[EffectFlag] char(1) NOT NULL
                    ,[WholeFlag] char(1) NOT NULL
                    ,[FoldedFlag] char(1) NOT NULL
                    ,[PromotionAmtFlag] char(1) NOT NULL
                    ,[PresentFlag] char(1) NOT NULL
                    ,[MultiplicateFlag] char(1) NOT NULL
                    ,[PeriodFlag] char(1) NOT NULL
                    ,[BeginTime] char(4)
                    ,[EndTime] char(4)
                    ,[StageId] char(2)
                    ,[Memo] varchar(40)
                    ,[TransFlag] char(1)
                    ,[PromotionWayStr] varchar(100)
                    ,[PromotionModel] varchar(20)
                    ,[PromotionFun] varchar(20)
                    ,[GiftTicketClsId] varchar(6)
                    ,[GiftValidPeriodFlag] varchar(1)
                    ,[GiftBeginDate] varchar(30)
                    ,[GiftEndDate] varchar(30)
                    ,[GiftValidDays] varchar(10)
                    ,[VipBirthdayFlag] varchar(1) DEFAULT 0
                    ,[GiftBeginValidDays] varchar(10)
                    , Primary Key(Id)   
                    );
                    Insert Into MAIN.[Temp_105173838] ([Id],[Type],[BranchFlag],[BranchId],[PromotionFlag],[VipClsId],[ShresholdAmt],[AffixAmt],[Discount],[VipDiscountFlag],[ProfitAmt],[ProfitType],[SuitePrice],[PromotionWay],[BeginDate],[EndDate],[WeekdayFlag],[WeekdayStr],[OperId],[OperDate],[OperBranchId],[ApproveOper],[ApproveDate],[ApproveFlag],[EffectFlag],[WholeFlag],[FoldedFlag],[PromotionAmtFlag],[PresentFlag],[MultiplicateFlag],[PeriodFlag],[BeginTime],[EndTime],[StageId],[Memo],[TransFlag],[PromotionWayStr],[PromotionModel],[PromotionFun],[GiftTicketClsId],[GiftValidPeriodFlag],[GiftBeginDate],[GiftEndDate],[GiftValidDays],[VipBirthdayFlag],[GiftBeginValidDays]) 
                     Select [Id],[Type],[BranchFlag],[BranchId],[PromotionFlag],[VipClsId],[ShresholdAmt],[AffixAmt],[Discount],[VipDiscountFlag],[ProfitAmt],[ProfitType],[SuitePrice],[PromotionWay],[BeginDate],[EndDate],[WeekdayFlag],[WeekdayStr],[OperId],[OperDate],[OperBranchId],[ApproveOper],[ApproveDate],[ApproveFlag],[EffectFlag],[WholeFlag],[FoldedFlag],[PromotionAmtFlag],[PresentFlag],[MultiplicateFlag],[PeriodFlag],[BeginTime],[EndTime],[StageId],[Memo],[TransFlag],[PromotionWayStr],[PromotionModel],[PromotionFun],[GiftTicketClsId],[GiftValidPeriodFlag],[GiftBeginDate],[GiftEndDate],[GiftValidDays],[VipBirthdayFlag],[GiftBeginValidDays] From MAIN.[Promotion];
                    Drop Table MAIN.[Promotion];
                    Alter Table MAIN.[Temp_105173838] Rename To [Promotion];", null);
            }

            // Runs whether or not Promotion was found.
            base.UpgradePos(version);
        }
    }
}
