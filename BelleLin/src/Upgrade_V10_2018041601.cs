/*
 * Rebuilds RetailEntry in the sale database so that it gains an AllPromotionSheet column. It
 * creates a new table, copies every row into it, drops the old table and renames the new one. Two
 * checks must pass first: the table must exist, and its stored CREATE statement must not mention
 * AllPromotionSheet. The base upgrade runs afterwards whether or not a rebuild happened.
 */
using MiraRen;

using System.Windows.Forms;


namespace BelleLin

{
    /// <summary>
    /// 拆单明细-RetailEntry add AllPromotionSheet 字段
    /// </summary>
    public class Upgrade_V10_2018041601 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string exec_str = "Select count(1) From sqlite_master where tbl_name='RetailEntry'";
            bool isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(exec_str).ToString()) > 0);
            if (isHas)
            {
                // The test searches the stored CREATE TABLE text. LIKE ignores ASCII case, and any
                // mention of the word, even inside another name, counts as present.
                exec_str = "Select count(1) From sqlite_master where type='table' and tbl_name='RetailEntry' and sql like '%AllPromotionSheet%'";
                // isHas changes meaning here and is true when the column is missing: a count of 0
                // gives true and leads to a rebuild.
                isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(exec_str).ToString()) == 0);
            }
            // The rebuild runs only when RetailEntry exists and does not yet have AllPromotionSheet.
            // Copied rows keep their FlowId values.
            if (isHas)
            {

                // The four statements run as one batch in this order. The copy names 21 columns,
                // so RetailEntry must already have Barcode and UnitFactor or the INSERT fails, and
                // copied rows get NULL for AllPromotionSheet. Inserting explicit FlowId values
                // into the AUTOINCREMENT table raises its sequence, so later rows are numbered
                // after the largest copied id.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_383328208](
                    [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                    ,[SheetId] varchar(20) NOT NULL
                    ,[Sequence] smallint NOT NULL
                    ,[ItemId] char(20) NOT NULL
                    ,[ActualQty] numeric(12,3) NOT NULL
                    ,[OriginalPrice] numeric(12,4) NOT NULL
                    ,[ActualPrice] numeric(12,4) NOT NULL
                    ,[SubAmt] numeric(14,2) NOT NULL
                    ,[AssistantId] char(8)
                    ,[CommissionAmt] numeric(14,2)
                    ,[PromotionFlag] char(1) NOT NULL
                    ,[PromotionSheet] varchar(84)
                    ,[TaxRate] numeric(5,4)
                    ,[Memo] varchar(20)
                    ,[InvoiceFlag] char(1) NOT NULL DEFAULT ('0')
                    ,[CommisionOper] varchar(20)
                    ,[PickUpType] char(1) DEFAULT ('0')
                    ,[ParentId] varchar(30)
                    ,[Deliverybranchid] varchar(20)
                    ,[Barcode] varchar(16)
                    ,[UnitFactor] numeric(9,3) NOT NULL DEFAULT 1
                    ,[AllPromotionSheet] varchar(8000)
   
                    );
                    Insert Into MAIN.[Temp_383328208] ([FlowId],[SheetId],[Sequence],[ItemId],[ActualQty],[OriginalPrice],[ActualPrice],[SubAmt],"+
                    "[AssistantId],[CommissionAmt],[PromotionFlag],[PromotionSheet],[TaxRate],[Memo],[InvoiceFlag],[CommisionOper],[PickUpType],[ParentId],[Deliverybranchid],[Barcode],[UnitFactor]) \r\n                     " +
                   "Select [FlowId],[SheetId],[Sequence],[ItemId],[ActualQty],[OriginalPrice],[ActualPrice],[SubAmt],"+
                   "[AssistantId],[CommissionAmt],[PromotionFlag],[PromotionSheet],[TaxRate],[Memo],[InvoiceFlag],[CommisionOper],[PickUpType],[ParentId],[Deliverybranchid],[Barcode],[UnitFactor]"+
                   " From MAIN.[RetailEntry];\r\n                    Drop Table MAIN.[RetailEntry];\r\n                    Alter Table MAIN.[Temp_383328208] Rename To [RetailEntry];");

            }

            base.UpgradePos(version);
        }
    }
}
