/*
 * Tests of BaseInfoServ's static sheet, delivery, enquiry and settlement methods, run against a
 * RecordingDb that stands in for the database during each using block. Each test queues answers on
 * Results in the order the method issues its commands, then checks the return value and the
 * recorded Log of command text, parameters and BEGIN/COMMIT/ROLLBACK markers. The queue is read
 * strictly in turn, so an extra or reordered command shifts every later answer. Disposing the
 * RecordingDb puts the previous provider back, which keeps one test's recorder from reaching the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using Xunit;

namespace Enterprise.Tests.MireLioBLLTests
{
    // BaseInfoServ's sheet, delivery, enquiry, batch and settlement look-ups: the rules they hold
    // beyond their SQL, through the recording connection.
    public class BaseInfoServSheetTests
    {
        /// <summary>
        /// Type "1" must count RetailIndent rows in state '1', type "0" must count DeliveryNote
        /// rows in status '3', and isNew must switch the match to r.O2oOrderno; in every case the
        /// count is passed back unchanged.
        /// </summary>
        [Theory]
        [InlineData("1", false, "from RetailIndent where Id=@Id and State='1'")]
        [InlineData("0", false, "from DeliveryNote where Id=@Id and Status='3'")]
        [InlineData("0", true, "r.O2oOrderno=@Id")]
        public void Finished_online_order_is_counted_by_kind(string type, bool isNew, string sql)
        {
            using (var db = new RecordingDb())
            {
                // The queued 2 answers the one count query. Log.Single below fails if the method
                // sends a second command.
                db.Results.Enqueue(2);
                Assert.Equal(2, BaseInfoServ.checkOnDeliveryOrderStatus("D1", type, isNew));
                Assert.Contains(sql, db.Log.Single());
            }
        }

        /// <summary>
        /// The queued number answers the sales look-up. Zero sales means the refund order can still
        /// be received; one sale carrying it means it cannot.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void Refund_order_can_be_received_until_a_sale_carries_it(int sales, bool expected)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(sales);
                Assert.Equal(expected, BaseInfoServ.CheckOnReceiving("O2O1"));
            }
        }

        [Fact]
        public void Pos_sheet_delete_takes_unapproved_lines_then_header_in_one_transaction()
        {
            using (var db = new RecordingDb())
            {
                // The queued 2 is the number of rows the line delete affects. ExecuteNonQuery
                // passes int results through, so the 0 queued next makes the header delete affect
                // no rows.
                db.Results.Enqueue(2);
                db.Results.Enqueue(0);
                // A header delete that affects no rows gives false, yet the log below still ends
                // in COMMIT rather than ROLLBACK.
                Assert.False(BaseInfoServ.DeletePosSheetInfo("StockAdjust", "SA1"));
                Assert.Equal("BEGIN", db.Log[0]);
                Assert.StartsWith("delete from StockAdjustEntry where SheetId=@SheetId and exists", db.Log[1]);
                Assert.StartsWith("delete from StockAdjust where Id=@SheetId and isnull(ApproveFlag,'0')='0'", db.Log[2]);
                Assert.Equal("COMMIT", db.Log[3]);
                // A sheet type that is not a plain name is refused before anything is sent. The
                // count of 4 shows that no BEGIN or delete was recorded for it.
                Assert.Throws<ArgumentException>(() => BaseInfoServ.DeletePosSheetInfo("Retail;drop", "SA1"));
                Assert.Equal(4, db.Log.Count);
            }
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        public void Allied_shop_debt_takes_the_shops_under_it_when_business_is_instead(string instead, bool related)
        {
            using (var db = new RecordingDb())
            {
                // The first answer is the "instead" setting and the 12.5 answers the debt query.
                // Only "1" must widen the second command with a Relation join to the shops under
                // the allied shop.
                db.Results.Enqueue(instead);
                db.Results.Enqueue(12.5);
                Assert.Equal(12.5, BaseInfoServ.GetAlliedShopSheetNeedPayAmt("J01", "9001"));
                Assert.Equal(related, db.Log[1].Contains("Relation"));
            }
        }

        [Fact]
        public void Auto_replenishment_lists_the_lines_of_the_requests_it_made()
        {
            using (var db = new RecordingDb())
            {
                // "DC01" answers the delivery-centre look-up and is passed on as @DCBranchId to
                // the command at Log[1].
                db.Results.Enqueue("DC01");
                // RecordingDb matches output parameters by name without the '@'. The two sheet ids
                // separated by ';' come back from that command and are bound as @S0 and @S1 in the
                // line query.
                db.Out["SheetId"] = "YH1;YH2";
                BaseInfoServ.GetAutoReplementList("B01", "1", "2024-01-01", "2024-01-07");
                Assert.Contains("@DCBranchId=DC01", db.Log[1]);
                Assert.Contains("in (@S0,@S1)", db.Log[2]);
                Assert.Contains("@S0=YH1 @S1=YH2", db.Log[2]);
                // With no ids coming back, the second call records two commands instead of three.
                // That makes 5 in total, and the line query is skipped in favour of an empty
                // table.
                db.Out["SheetId"] = "";
                Assert.Equal(0, BaseInfoServ.GetAutoReplementList("B01", "1", "2024-01-01", "2024-01-07").Rows.Count);
                Assert.Equal(5, db.Log.Count);
            }
        }

        [Fact]
        public void Delivery_amount_is_each_quantity_at_its_delivery_price()
        {
            using (var db = new RecordingDb())
            {
                // Every price procedure returns 2.5, so the amount is 2 × 2.5 + 4 × 2.5 = 15, with
                // one procedure call per line.
                db.Out["ReturnActualPrice"] = 2.5;
                var lines = new List<SheetDetail> { new SheetDetail { ItemId = "I1", ItemQty = 2 }, new SheetDetail { ItemId = "I2", ItemQty = 4 } };
                Assert.Equal(15, BaseInfoServ.GetDeliveryAmtByList("B01", "DC01", lines, "DO"));
                Assert.Equal(2, db.Log.Count(l => l.StartsWith("Dm_Pr_Get_Item_DeliveryPrice")));
            }
        }

        [Theory]
        [InlineData("", 0d, 2)]
        [InlineData("DC01", 7d, 3)]
        public void Delivery_centre_stock_comes_with_the_branch_stock(string dc, double dcQty, int commands)
        {
            using (var db = new RecordingDb())
            {
                // An empty centre id must skip the centre stock query, giving 2 commands. "DC01"
                // gives 3, so the centre's table is queued before the branch's.
                db.Results.Enqueue(dc);
                if (dc != "") db.Results.Enqueue(RecordingDb.Rows("StockQty", new object[] { dcQty }));
                db.Results.Enqueue(RecordingDb.Rows("StockQty", new object[] { 3 }));
                // Starting from -1 shows that the method sets deliveryQty even when there is no
                // centre, to 0 in that case.
                double deliveryQty = -1;
                Assert.Equal(3, BaseInfoServ.GetPosBranchAndDeliveryStock("I1", "B01", ref deliveryQty));
                Assert.Equal(dcQty, deliveryQty);
                Assert.Equal(commands, db.Log.Count);
            }
        }

        [Theory]
        [InlineData(0, "一级审核[店长]。")]
        [InlineData(1, "不能进行一级审核[店长]。")]
        public void Multistage_template_of_the_sheet_type_is_reported_with_its_first_stage(int denied, string tail)
        {
            using (var db = new RecordingDb())
            {
                // With nothing queued, Fill yields an empty table. The method then reports no
                // template and leaves msg as "".
                string msg = "";
                Assert.False(BaseInfoServ.HasMuApproveOneLever("B01", "SA", "1001", ref msg));
                Assert.Equal("", msg);
                // The stage name carries a trailing space that must not show inside the brackets.
                // An OperCount of 0 selects the second, longer tail.
                db.Results.Enqueue(RecordingDb.Rows("SeqName,OperCount", new object[] { "店长 ", 1 - denied }));
                Assert.True(BaseInfoServ.HasMuApproveOneLever("B01", "SA", "1001", ref msg));
                Assert.EndsWith(tail, msg);
            }
        }

        [Fact]
        public void Retail_sheet_found_by_id_and_amount_gives_its_card_else_minus_one()
        {
            using (var db = new RecordingDb())
            {
                // No row gives "-1". The negative amount is logged as 12.3, so sheets are matched
                // on the amount's absolute value.
                Assert.Equal("-1", BaseInfoServ.IsExistRetailId("RT1", -12.3, ""));
                Assert.Contains("@Amount=12.3", db.Log[0]);
                db.Results.Enqueue(RecordingDb.Rows("VipId", new object[] { "V001  " }));
                // The card number is returned without its trailing spaces.
                Assert.Equal("V001", BaseInfoServ.IsExistRetailId("RT1", 12.3, ""));
            }
        }

        [Fact]
        public void Online_delivery_done_releases_transit_stock_sets_status_and_balances_each_note()
        {
            using (var db = new RecordingDb())
            {
                string print = "";
                var retail = new RetailEntity { BranchId = "B01", OperId = "1001", OperBranchId = "B01",
                    DeliveryNoteList = new List<DeliveryNoteEntity> { new DeliveryNoteEntity { Id = "DA1", VoucherId = "RT9", DeliveryOper = "2002", SheetAmt = 8 } } };
                // Each note is handled in this order inside one transaction: transit stock
                // release, status update, balance procedure. The note's DeliveryOper goes to
                // @Payee and its VoucherId is passed back through print.
                Assert.Equal("1", BaseInfoServ.updateOnDeliveryStatus(retail, ref print, false, "", false));
                // Every line is reduced to its first word, except updates, which are labelled as a
                // whole so their differing SET text does not matter.
                Assert.Equal(new[] { "BEGIN", "Dm_Pr_Update_SalesTransitOutQty", "update DeliveryNote", "Dm_Pr_Balance_DeliveryNodeDone", "COMMIT" },
                    db.Log.Select(l => l.Split(' ')[0] == "update" ? "update DeliveryNote" : l.Split(' ')[0]));
                Assert.Contains("@Payee=2002", db.Log[2]);
                Assert.Equal("RT9", print);
            }
        }

        [Fact]
        public void Online_delivery_already_done_rolls_back_with_its_message()
        {
            using (var db = new RecordingDb())
            {
                string print = "";
                // The null answers the transit procedure and the 0 is the row count of the status
                // update. An update that touches no row means the note is already done.
                db.Results.Enqueue(null);
                db.Results.Enqueue(0);
                var retail = new RetailEntity { DeliveryNoteList = new List<DeliveryNoteEntity> { new DeliveryNoteEntity { Id = "DA1" } } };
                Assert.Contains("已经送货完成", BaseInfoServ.updateOnDeliveryStatus(retail, ref print, false, "", false));
                Assert.Equal("ROLLBACK", db.Log.Last());
                // The message is returned, the transaction rolls back, and the balance procedure
                // is never reached.
                Assert.DoesNotContain(db.Log, l => l.StartsWith("Dm_Pr_Balance_DeliveryNodeDone"));
            }
        }

        [Fact]
        public void Enquiry_quantity_over_the_centres_stock_is_refused_only_when_the_setting_is_on()
        {
            using (var db = new RecordingDb())
            {
                string msg;
                var request = new EnquiryRequest { DCBranchId = "DC01" };
                // The second id carries a trailing space. Only if it is merged with I1 do the
                // quantities (3 + 3 = 6) exceed the stock of 5 that appears in the message below.
                var lines = new List<SheetDetail> { new SheetDetail { ItemId = "I1", ItemQty = 3 }, new SheetDetail { ItemId = "I1 ", ItemQty = 3 } };
                // With nothing queued the setting reads as off. The method passes after one
                // command and never looks at stock.
                Assert.True(BaseInfoServ.ValiteItemMaxEnquiryQty(request, lines, out msg));
                Assert.Single(db.Log);
                db.Results.Enqueue("1");
                db.Results.Enqueue(RecordingDb.Rows("Name,StockQty", new object[] { "苹果", 5 }));
                Assert.False(BaseInfoServ.ValiteItemMaxEnquiryQty(request, lines, out msg));
                Assert.Equal("商品[I1]苹果要货数量不能大于配送中心可订货数量5。", msg);
                // With the setting on but no stock row returned, the lines are allowed.
                db.Results.Enqueue("1");
                Assert.True(BaseInfoServ.ValiteItemMaxEnquiryQty(request, lines, out msg));
            }
        }

        [Fact]
        public void Day_check_of_the_branch_compares_the_calendar_day()
        {
            using (var db = new RecordingDb())
            {
                // The queued 1 answers the day-check count and gives true.
                db.Results.Enqueue(1);
                Assert.True(BaseInfoServ.GetAccountFlag("B01", "1001", "2024/3/5 18:30:00"));
                // Only the calendar day of the date-time text is bound. Time and separators are
                // normalised to yyyy-MM-dd.
                Assert.Contains("@PayOperDate=2024-03-05", db.Log[0]);
                // With nothing queued the count is null, which reads as false.
                Assert.False(BaseInfoServ.GetAccountFlag("B01", "1001", "2024-03-05"));
            }
        }
    }
}
