/*
 * Sets up two base-database tables for items sold under several package barcodes. One holds each
 * barcode's unit, factor and prices; the other holds per-branch prices for the same barcodes. Each
 * table is created only when sqlite_master lists no table of that name. Its creation batch also
 * inserts a ts_t_transtype_info row with maxFlowId '-1', so sync begins pulling the new entity.
 * The second batch also changes PromotionEntry and resets promotion sync, which ties those changes
 * to the branch table's creation instead of checking them on their own.
 */
using MiraRen;
using System.Data.SQLite;

namespace BelleLin
{
    public class Upgrade_V10_2017082401 : UpgradeHelperBase
    {
        /// <summary>
        /// Creates the multi-package barcode table and its branch price table. Each batch also
        /// registers sync rows and changes related tables.
        /// </summary>
        public override void UpgradePos(string version)
        {
            
            //创建表-一品多包装
            string strSQL = "Select count(1) From sqlite_master where tbl_name='ItemBarcodeUnit' and type ='table'";
            // The type='table' filter stops an index or trigger on ItemBarcodeUnit from counting.
            // A count above zero means the table itself is present.
            bool isCrate = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString()) > 0;
            // Every price column in both tables is NOT NULL with a default of 0, so a row inserted
            // without a price stores 0 instead of failing.
            if (isCrate == false)
            {
                // The CREATE and INSERT are sent as one batch, so the sync row is added only when
                // the table is created here.
                SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[ItemBarcodeUnit](
                             [FlowId] integer PRIMARY KEY NOT NULL
                            ,[ItemId] varchar(20)         not null
                            ,[Barcode] varchar(16)        not null   
                            ,[BarcodeName] nvarchar(50)   not null                         
                            ,[UnitId]  nvarchar(4)        not null                    
                            ,[UnitFactor] numeric(9,3)    not null 
                            ,PurchasePrice          numeric(12, 4)  default(0)          not null,
							SalesPrice              numeric(12, 4)  default(0)          not null,
							RetailPrice             numeric(12, 4)  default(0)          not null, 
							MinRetailPrice          numeric(12, 4)  default(0)          not null, 
							DeliveryPrice           numeric(12, 4)  default(0)          not null,
							VipPrice                numeric(12, 4)  default(0)          not null,
							VipPrice2               numeric(12, 4)  default(0)          not null,
							VipPrice3               numeric(12, 4)  default(0)          not null,
							VipPrice4               numeric(12, 4)  default(0)          not null,
							VipPrice5	            numeric(12, 4)  default(0)          not null);
                            insert into ts_t_transtype_info(name,funname,laststatus,lastcount,
                            lastdate,lasttime,maxFlowId) values('一品多包装','ItemBarcodeUnitEntity',0,0,'','','-1');", null);
            }

            //创建表-门店一品多包装
             strSQL = "Select count(1) From sqlite_master where tbl_name='ItemBarcodeUnitBranch' and type ='table'";
            // This check does not depend on the first one. With ItemBarcodeUnit present and
            // ItemBarcodeUnitBranch missing, only the batch below runs.
            bool isCrateBran = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString()) > 0;
            // The promotion reset in this batch writes maxflowid as the text '-1', the same value
            // the registry inserts use. The item resets in other steps write the number -1.
            if (isCrateBran == false)
            {
                // This batch also adds PromotionEntry.Barcode and resets promotion sync; it runs
                // only when the branch table is missing. If Barcode already exists in
                // PromotionEntry, the ALTER fails.
                SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[ItemBarcodeUnitBranch](
                             [FlowId] integer PRIMARY KEY NOT NULL
                            ,[BranchId] varchar(20)         not null
                            ,[ItemId] varchar(20)         not null
                            ,[Barcode] varchar(16)        not null 
                            ,PurchasePrice           numeric(12, 4)  default(0)          not null
							,SalesPrice              numeric(12, 4)  default(0)          not null
							,RetailPrice             numeric(12, 4)  default(0)          not null 
							,DeliveryPrice           numeric(12, 4)  default(0)          not null
							,VipPrice                numeric(12, 4)  default(0)          not null
                            ,VipPrice2               numeric(12, 4)  default(0)          not null
							,VipPrice3               numeric(12, 4)  default(0)          not null
							,VipPrice4               numeric(12, 4)  default(0)          not null
							,VipPrice5	             numeric(12, 4)  default(0)          not null);
                            insert into ts_t_transtype_info(name,funname,laststatus,lastcount,
                            lastdate,lasttime,maxFlowId) values('一品多包装价格','ItemBarcodeUnitBranchEntity',0,0,'','','-1');
                            alter table PromotionEntry Add Barcode varchar(16) default('') not null;
                            update ts_t_transtype_info set maxflowid='-1' where funname ='PromotionEntity';
                            ", null);
            }
        }
    }
}
