/*
 * Checks BaseInfoServ's item queries through a RecordingDb whose queued results the calls consume
 * in order and whose Log records each statement with its parameters. Each test opens RecordingDb
 * in a using block, queues what the calls will read, and checks db.Log by position, entry 0 being
 * the first statement run, alongside the values returned. Several tests queue nothing and only
 * check the SQL sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using Xunit;

namespace Enterprise.Tests.MireLioBLLTests
{
    // BaseInfoServ's items, classes, price tags, pictures and take-out stock (BaseInfoServ.Item.cs).
    public class BaseInfoServItemTests
    {
        [Fact]
        public void LabelLinesTakeThePosQuotedItemsAndPrintAZeroVipPriceAsTheSalePrice()
        {
            using (RecordingDb db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("prt_flag,item_num,item_no,item_subno,item_name,unit_no,spec_price,sale_price,vipspec_price,vip_price,vip_price1,vip_price2,"
                    + "vip_price3,vip_price4,item_clsno,item_size,print_date,item_other3,item_subname,start_date,end_date,valid_days,item_brand,item_brname,item_clsname,"
                    + "Property1,Property2,Property3,Property4,Property5,Property6",
                    new object[] { "1", "2", "A1", "690", "Apple", "kg", "8", "10", "0", "0", "0", "0", "0", "0", "01", "", "d", "0042", "", "", "", "3", "B", "Br", "Fruit", "", "", "", "", "", "" }));
                // The item list arrives SQL-quoted; 'B''2' becomes parameter @Item1 = B'2, and
                // @SheetNo=0042 is taken from the sheet id.
                string[] fields = BaseInfoServ.GetBarcodePrintDataBrServices("'A1','B''2'", "01", "XS0100420042").TrimEnd('\r', '\n').Split('\t');

                // Each label is one tab-separated line of 50 fields, its trailing newline removed
                // first.
                Assert.Equal(50, fields.Length);
                // Fields 6 to 10: spec price 8, sale price 10, '80%' (8 of 10), vip spec price 0,
                // and vip price printed as 10 because the queued vip price is 0.
                Assert.Equal(new[] { "8", "10", "80%", "0", "10" }, fields.Skip(6).Take(5));
                Assert.Contains("| @SheetId=XS0100420042 @Item0=A1 @Item1=B'2 @BranchId=01 @SheetNo=0042", db.Log[0]);
            }
        }

        /// <summary>
        /// Kind '0' takes every current item, 'c' filters by ModifyDate, 'B' by OperDate, 'S' by
        /// sp.BeginDate and 'F' by valuation flag; each keeps the ItemStatus filter and the
        /// ordering.
        /// </summary>
        [Theory]
        [InlineData("0", "1=1")]
        [InlineData("c", "i.ModifyDate>=@SpecDate")]
        [InlineData("B", "i.OperDate>=@SpecDate")]
        [InlineData("S", "sp.BeginDate>=@SpecDate")]
        [InlineData("F", "i.ValuationFlag in ('1','2')")]
        public void PriceTagKindsPickTheirItems(string kind, string where)
        {
            using (RecordingDb db = new RecordingDb())
            {
                BaseInfoServ.GetPriceTagItemListALL("1001", "01", kind, "2024-05-01");
                Assert.Contains("where i.ItemStatus in ('0','3') and " + where + " order by i.Id |", db.Log[0]);
            }
        }

        [Fact]
        public void UnknownPriceTagKindsAndAttributeFlagsAreRefusedBeforeAnyQuery()
        {
            using (RecordingDb db = new RecordingDb())
            {
                // Kind 'X' and flag '9' throw ArgumentException, and the empty log shows no
                // statement ran first.
                Assert.Throws<ArgumentException>(() => BaseInfoServ.GetPriceTagItemCBS("X"));
                Assert.Throws<ArgumentException>(() => BaseInfoServ.GetItemAttributeList("9"));
                Assert.Empty(db.Log);
            }
        }

        [Fact]
        public void PriceTagStreamsAreGb2312XmlOfTheRows()
        {
            using (RecordingDb db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("Id,Name", new object[] { "C", "调价商品" }));
                // The stream is a MemoryStream of GB2312 XML that DataSet.ReadXml reads back,
                // keeping the non-ASCII name intact.
                byte[] bytes = ((MemoryStream)BaseInfoServ.PriceTagDataType()).ToArray();
                DataSet ds = new DataSet();
                ds.ReadXml(new MemoryStream(bytes));

                // The root element follows the declaration directly, with no newline between.
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"GB2312\"?><", Encoding.GetEncoding("GB2312").GetString(bytes));
                Assert.Equal("调价商品", ds.Tables["PriceTagDataType"].Rows[0]["Name"]);
            }
        }

        /// <summary>
        /// Page n covers items 20 * (n - 1) + 1 to 20 * n: page 1 gives 1 to 20, page 3 gives 41 to
        /// 60.
        /// </summary>
        [Theory]
        [InlineData("1", "@From=1 @To=20")]
        [InlineData("3", "@From=41 @To=60")]
        public void PhonePagesHoldTwentyItems(string page, string range)
        {
            using (RecordingDb db = new RecordingDb())
            {
                BaseInfoServ.GetClsToItemList("01", "1001", page);
                Assert.EndsWith("@ItemClsId=01 @OperId=1001 " + range, db.Log[0]);
            }
        }

        [Fact]
        public void ThePhonesClassLevelIsASettingOfItsOwnBesideTheSystemsLevels()
        {
            using (RecordingDb db = new RecordingDb())
            {
                // The value is trimmed to '2' before it is saved under Mobile_ItemCls_Levels.
                BaseInfoServ.SetItemClsLevels(" 2 ");
                // Results are queued after the save, so the two reads get '2' and '3' in order.
                db.Results.Enqueue("2");
                db.Results.Enqueue("3");

                Assert.Equal("2", BaseInfoServ.GetItemClsLevelsSet());
                Assert.Equal("3", BaseInfoServ.GetItemClsLevels());
                Assert.EndsWith("| @Id=Mobile_ItemCls_Levels @Value=2", db.Log[0]);
                // The phone's level is read from Mobile_ItemCls_Levels and the system's from
                // Base_ItemCls_Levels, two separate settings.
                Assert.EndsWith("| @Id=Mobile_ItemCls_Levels", db.Log[1]);
                Assert.EndsWith("| @Id=Base_ItemCls_Levels", db.Log[2]);
            }
        }

        [Fact]
        public void ASalesPriceByBarcodeFindsTheItemFirstAndAMessageGivesNoPrice()
        {
            using (RecordingDb db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ItemId", new object[] { "A1" }));
                db.Results.Enqueue(RecordingDb.Rows("ActualPrice", new object[] { "12.5" }));
                // By barcode, the item id A1 is looked up first, then its price through
                // Bi_Pr_Get_Item; the text '12.5' comes back as the number 12.5.
                Assert.Equal(12.5, BaseInfoServ.GetItemSalesPrice("SO", "C1", "01", "", "690"));
                Assert.StartsWith("Bi_Pr_Get_ItemBarcodeUnitPrice |", db.Log[0]);
                Assert.StartsWith("Bi_Pr_Get_Item |", db.Log[1]);
                Assert.Contains("@ItemId=A1", db.Log[1]);

                // An output Message makes the call return 0 in place of a price.
                db.Out["Message"] = "商品不存在";
                Assert.Equal(0, BaseInfoServ.GetItemSalesPrice("SO", "C1", "01", "A1", ""));
            }
        }

        [Fact]
        public void BulkStockFillsEachLineAndNamesUncountedComponents()
        {
            using (RecordingDb db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("StocktakingQty,InQty,OutQty,StockAmt,StockQty", new object[] { "10", "5", "2", "30", "12" }));
                db.Results.Enqueue(RecordingDb.Rows("BulkItemId,ItemId", new object[] { "M1", "C2" }));
                BulkItemStocktakingEntryEntity line = new BulkItemStocktakingEntryEntity { ItemId = "C1", StocktakingQty = 4, UnitFactor = 2, RetailPrice = 3 };
                List<string> messages = new List<string>();
                // OperDate goes out as the date alone, '2024-05-01'.
                BaseInfoServ.GetBulkItemStocktInfo("1001", "01", new List<BulkItemStocktakingEntryEntity> { line }, new DateTime(2024, 5, 1), ref messages);

                // Worked numbers: cost price 30 / 12 = 2.5; actual quantity 4 * 2 = 8; sale
                // quantity 10 + 5 - 2 - 8 = 5; retail amount 5 * 3 = 15.
                Assert.Equal(new[] { 10, 5, 2, 2.5, 8, 5, 15 }, new[] { line.LastQty, line.InQty, line.OutQty, line.CostPrice, line.ActualQty, line.SaleQty, line.RetailAmt });
                // Component C2 of bulk item M1 is not among the lines passed in, so one message
                // names it.
                Assert.Equal("散装商品[M1]的成分[C2]没有盘点;", messages.Single());
                Assert.EndsWith("| @ItemId=C1 @BranchId=01 @OperDate=2024-05-01", db.Log[0]);
            }
        }

        [Theory]
        [InlineData("1", "case when isnull(s.StockQty,0)<=isnull(i.EVTATIXLimitStockQty,0) then '1'")]
        [InlineData("0", "case when 1=0 then '1'")]
        public void TakeOutItemsSellOutOnlyWhileTheHeadOfficeKeepsTheirStock(string setting, string soldOut)
        {
            using (RecordingDb db = new RecordingDb())
            {
                // The setting read takes this value and the item query is the second log entry;
                // '1' compares branch stock with the limit, while '0' gives 'case when 1=0', which
                // never matches.
                db.Results.Enqueue(setting);
                BaseInfoServ.GetEvtatixFullOrSoldOutByBranchId("01");
                Assert.Contains(soldOut, db.Log[1]);
            }
        }

        [Fact]
        public void AnOrderFindsItsTakeOutItemSoldOutFromTheBranchStock()
        {
            using (RecordingDb db = new RecordingDb())
            {
                db.Results.Enqueue("0");
                // With the setting '0', only the setting read runs and the result is false.
                Assert.False(BaseInfoServ.UpdateEvtatixItemStockFlag("01", "A1"));
                Assert.Single(db.Log);

                db.Results.Enqueue("1");
                // With '1' the update reports 1 row; it is the third log entry, after the two
                // setting reads.
                db.Results.Enqueue(1);
                Assert.True(BaseInfoServ.UpdateEvtatixItemStockFlag("01", "A1"));
                Assert.EndsWith("| @BranchId=01 @ItemId=A1", db.Log[2]);
            }
        }

        [Fact]
        public void ReturnReasonsComeFromTheDictionaryOfEachKindNamed()
        {
            using (RecordingDb db = new RecordingDb())
            {
                // An empty kind list gives an empty table without a query, as the single entry
                // after the next call shows.
                Assert.Equal(0, BaseInfoServ.GetReturnReason("").Rows.Count);
                // Kinds '1,3,3' give one union query with @Dict1 and @Dict3; the repeated '3' adds
                // no further parameter.
                BaseInfoServ.GetReturnReason("1,3,3");

                Assert.Single(db.Log);
                Assert.StartsWith("select '1' as Type,OptionId as Id,OptionName as Name from DictTable where DictType=@Dict1 union all select '3' as Type", db.Log[0]);
                Assert.EndsWith("| @Dict1=SalesReturn @Dict3=DeliveryReturn", db.Log[0]);
            }
        }

        [Fact]
        public void PicturesAreReadForTheNamedItemsOnly()
        {
            using (RecordingDb db = new RecordingDb())
            {
                // An empty id list gives an empty table and runs nothing.
                Assert.Equal(0, BaseInfoServ.GetDownLoadPicture(new List<string>()).Rows.Count);
                Assert.Empty(db.Log);
                BaseInfoServ.GetDownLoadPicture(new List<string> { "A1", "B2" });
                // Each id gets its own parameter, @File0, @File1 and so on, so no id goes into the
                // SQL text.
                Assert.EndsWith("where ItemId in (@File0,@File1) | @File0=A1 @File1=B2", db.Log[0]);
            }
        }

        /// <summary>
        /// Empty filters leave only the valuation flag condition; each given filter adds its own
        /// clause: class by prefix with like, supplier by equality, and barcode matching either
        /// Barcode or Id.
        /// </summary>
        [Theory]
        [InlineData("", "", "", "where i.ValuationFlag in ('1','2') order by i.Id | @BranchId=01")]
        [InlineData("01", "S1", "690", "('1','2') and i.ItemClsId like @ItemClsId+'%' and i.SupplierId=@SupplierId and (i.Barcode=@BarCode or i.Id=@BarCode) order by i.Id")]
        public void FreshItemsAreNarrowedOnlyByTheFiltersGiven(string cls, string supplier, string barcode, string tail)
        {
            using (RecordingDb db = new RecordingDb())
            {
                BaseInfoServ.GetFreshItemInfo("01", cls, supplier, barcode, "Cls");
                Assert.Contains(tail, db.Log[0]);
            }
        }
    }
}
