/*
 * Tests of BaseInfoServ's member-card, point, ticket and deposit methods against a RecordingDb.
 * Each test queues one answer per command in the order the method sends them and sets output
 * values such as SheetNo through Out. It then checks the Log: parameter values, which commands
 * appear, and their order relative to BEGIN, COMMIT and ROLLBACK. Several tests also show that a
 * method gives up before opening a transaction, since then nothing is logged. Ordering checks go
 * through At, which finds a command by a fragment of its logged text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using Xunit;

namespace Enterprise.Tests.MireLioBLLTests
{
    // BaseInfoServ's VIP, card, point, ticket and deposit members (area V) through a recording
    // connection: the rules they hold beyond their SQL. None goes through the balance cipher.
    public class BaseInfoServVipTests
    {
        /// <summary>
        /// Returns the index of the first logged command containing text, or -1 if none does. The
        /// ordering checks compare these indices.
        /// </summary>
        private static int At(RecordingDb db, string text)
        {
            return db.Log.FindIndex(l => l.Contains(text));
        }

        [Fact]
        public void VipSettleSumsPaymentAndSmallChangeOfThePaidLinesAndApprovesTheSheetAtOnce()
        {
            using (var db = new RecordingDb())
            {
                // The sheet-number procedure returns "GZ01" as its SheetNo output, and that number
                // then names the header, lines and approval.
                db.Out["SheetNo"] = "GZ01";
                // Entries may be given as attributes or as child elements. R3 has no RPFlag, so it
                // must be logged as null.
                XElement xml = XElement.Parse(@"<VipSettle><VipId>V1</VipId><PayWay>A</PayWay><OperId>9</OperId><BranchId>01</BranchId>
                    <VipSettleEntry VoucherId='R1' RPFlag='+' CreditAmt='300' PayAmt='300' SmallAmt='0.4'/>
                    <VipSettleEntry VoucherId='R2' RPFlag='+' CreditAmt='100' PayAmt='0' SmallAmt='0'/>
                    <VipSettleEntry><VoucherId>R3</VoucherId><CreditAmt>79.6</CreditAmt><PayAmt>79.6</PayAmt></VipSettleEntry></VipSettle>");

                Assert.True(BaseInfoServ.VipSettleExec(xml));

                // The sheet number is taken first, before BEGIN.
                Assert.Contains("sys_pr_get_sheetno | @SheetType=GZ @OperBranchId=01", db.Log[0]);
                // SettleAmt adds payment and small change over the paid lines: 300 + 0.4 + 79.6 =
                // 380. R2, which has PayAmt 0, adds nothing.
                Assert.Contains("@Id=GZ01 @VipId=V1 @SettleAmt=380 @PayWay=A", db.Log[At(db, "insert into VipSettle(")]);
                Assert.DoesNotContain(db.Log, l => l.Contains("@VoucherId=R2"));
                // R2 writes no line, so R3 becomes Sequence 2.
                Assert.Contains("@Sequence=2 @RPFlag=null @VoucherId=R3", db.Log[At(db, "@VoucherId=R3")]);
                // The header insert must come after BEGIN, and the last line before the approval
                // procedure, so the whole sheet is approved inside the same transaction.
                Assert.True(At(db, "BEGIN") < At(db, "insert into VipSettle(") && At(db, "@VoucherId=R3") < At(db, "Ac_Pr_Approve_VipSettle | @SheetId=GZ01"));
                Assert.Equal("COMMIT", db.Log.Last());
            }
        }

        [Fact]
        public void VipSettleWithNothingPaidMakesNoSheet()
        {
            using (var db = new RecordingDb())
            {
                // When every entry is unpaid the method returns false before even fetching a sheet
                // number.
                Assert.False(BaseInfoServ.VipSettleExec(XElement.Parse("<VipSettle><VipId>V1</VipId><VipSettleEntry CreditAmt='50' PayAmt='0'/></VipSettle>")));
                Assert.Empty(db.Log);
            }
        }

        [Fact]
        public void PointExchangePricesEachGiftByItsPlanAndApprovesTheExchangeSheet()
        {
            using (var db = new RecordingDb())
            {
                // Plan rows: G1 costs 100 points per 1 unit and G2 costs 50 per 2 units.
                db.Results.Enqueue(RecordingDb.Rows("ItemId,Barcode,Integral,ItemQty,LimitQty", new object[] { "G1", "B1", "100", "1", "0" }, new object[] { "G2", "B2", "50", "2", "0" }));
                db.Out["SheetNo"] = "VD01";
                var gifts = new List<GiftItem> { new GiftItem { ItemId = "G1", Barcode = "B1", Qty = "3" }, new GiftItem { ItemId = "G2", Barcode = "B2", Qty = "4" } };

                Assert.True(BaseInfoServ.VipPointExchange("V1", "01", "9", null, "R1", gifts));

                // 3 × 100 for G1 plus 4 ÷ 2 × 50 for G2 gives the 400 total.
                Assert.Contains("@TotalIntegral=400", db.Log[At(db, "INSERT INTO [dbo].[IntegralExChange]")]);
                Assert.Contains("Vip_Pr_Approve_IntegralExChange | @SheetId=VD01", db.Log);
                Assert.Equal("COMMIT", db.Log.Last());
            }
        }

        [Fact]
        public void PointExchangeOfAGiftNoPlanOffersWritesNothing()
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ItemId,Barcode,Integral,ItemQty,LimitQty", new object[] { "G1", "B1", "100", "1", "0" }));

                // A gift missing from the plan throws after only the plan read. Nothing is begun
                // or written.
                Assert.Throws<InvalidOperationException>(() => BaseInfoServ.VipPointExchange("V1", "01", "9", null, "", new List<GiftItem> { new GiftItem { ItemId = "G9", Barcode = "B9", Qty = "1" } }));
                Assert.Single(db.Log);
            }
        }

        [Fact]
        public void CardMergeTakesEachChildOnceLeavesOutTheMainCardAndStopsAtOneNotNormal()
        {
            using (var db = new RecordingDb())
            {
                // The first card read returns Status "4", which is not a normal card.
                db.Results.Enqueue(RecordingDb.Rows("Status,EncryptBalance,PresentBalance,Integral", new object[] { "4", "", "0", "0" }));

                // The list "M1;C1,C1" is split on both ';' and ','. The main card M1 is left out
                // and the repeated C1 is taken once.
                Assert.Throws<InvalidOperationException>(() => BaseInfoServ.MergeVipCard("M1", "10", "M1;C1,C1", "01", "9", "2024-05-06"));

                // Merging stops at the first card that is not normal and rolls back, so C1 is read
                // exactly once.
                Assert.Equal(new[] { "BEGIN", "select Status,EncryptBalance,PresentBalance,Integral from Vip where Id=@Id | @Id=C1", "ROLLBACK" }, db.Log);
            }
        }

        [Theory]
        [InlineData("V9")]
        [InlineData("")]
        public void OldMemberMovesIntoVipAndLeavesVipOldInOneTransaction(string found)
        {
            using (var db = new RecordingDb())
            {
                // The answer is the card id found for the old member, and that id is returned as
                // it is.
                db.Results.Enqueue(found);

                Assert.Equal(found, BaseInfoServ.CutoverVipInfo("13800"));

                // An empty id means no move and only the look-up is logged. A found id adds four
                // more commands.
                Assert.Equal(found == "" ? 1 : 5, db.Log.Count);
                // The insert into Vip must come before the delete from VipOld, and both must
                // precede the COMMIT at index 4.
                Assert.True(found == "" || At(db, "insert into Vip(Id,VipClsId,") == 2 && At(db, "delete from VipOld where Id=@Id | @Id=V9") == 3 && db.Log[4] == "COMMIT");
            }
        }

        [Fact]
        public void ReturnedCountItemsComeOffTheMemberWithTheirWorthRecordedOut()
        {
            using (var db = new RecordingDb())
            {
                var items = new List<VipConsumeItemEntity> { new VipConsumeItemEntity { ItemId = "I1", RemainCounter = "3", ActualPrice = 12.5 },
                    new VipConsumeItemEntity { ItemId = "I2", RemainCounter = "2", ActualPrice = 0.333 } };

                // RemainCounter is the count taken off the member, and its worth is logged as a
                // negative amount.
                Assert.True(BaseInfoServ.ReturnVipConsumeItem("V1", "9", "01", items));

                Assert.Contains("@Count=3", db.Log[At(db, "update VipConsumeItem")]);
                // 3 × 12.5 gives -37.5.
                Assert.Contains("@AcqtualAmt=-37.5", db.Log[At(db, "@ItemId=I1 @Count=3 @AcqtualAmt")]);
                // 2 × 0.333 = 0.666 is rounded to two places, giving -0.67.
                Assert.Contains("@AcqtualAmt=-0.67", db.Log[At(db, "@ItemId=I2 @Count=2 @AcqtualAmt")]);
                Assert.Equal("BEGIN", db.Log.First());
                Assert.Equal("COMMIT", db.Log.Last());
            }
        }

        [Theory]
        [InlineData(1, "", "COMMIT")]
        [InlineData(0, "礼券[T2]不存在、已使用或已过期；", "ROLLBACK")]
        public void TicketsAreUsedTogetherOrNotAtAll(int secondRows, string message, string end)
        {
            using (var db = new RecordingDb())
            {
                // The first ticket update affects 1 row and the second affects secondRows.
                db.Results.Enqueue(1);
                db.Results.Enqueue(secondRows);

                // If any ticket updates no row, its message is returned and everything rolls back.
                // When all succeed, "" is returned and the transaction commits.
                Assert.Equal(message, BaseInfoServ.GiftUseById(new List<string> { "T1", "T2" }, "V1", "R1"));
                Assert.Equal(end, db.Log.Last());
            }
        }

        [Fact]
        public void PaidPackageDatesTheCardGivesPointsAndNumbersItsTicketsOnFromTheDay()
        {
            using (var db = new RecordingDb())
            {
                DateTime day = DateTime.Today;
                string prefix = "P" + day.ToString("yyMMdd");
                // The class is paid with a validity of 12 months. Points (200) and tickets are
                // switched on, but the amount gift is off, so PresentAmt 50 is ignored.
                db.Results.Enqueue(RecordingDb.Rows("PaidFlag,Validity,OpenCardGiftFlag,PresentAmtFlag,PresentAmt,PresentIntegralFlag,PresentIntegral,PresentGiftFlag",
                    new object[] { "1", "12", "1", "0", "50", "1", "200", "1" }));
                // These two nulls answer the commands between the class read and the point total.
                db.Results.Enqueue(null);
                db.Results.Enqueue(null);
                // This is the member's point total after the gift, and it is passed back as
                // finalIntegral.
                db.Results.Enqueue("1200");
                // Two Q1 tickets with flag "0" are dated relative to the opening day: they begin 1
                // day later and run 30 days from then.
                db.Results.Enqueue(RecordingDb.Rows("GiftTicketClsId,GiftNumber,GiftValidPeriodFlag,GiftBeginDate,GiftEndDate,GiftBeginValidDays,GiftValidDays",
                    new object[] { "Q1", "2", "0", "", "", "1", "30" }));
                // This is the highest existing ticket number for today's prefix. New tickets
                // continue from it.
                db.Results.Enqueue(prefix + "000000004");
                double amt = 7, finalAmt = 8, integral = 0, finalIntegral = 0;
                string tickets = "";

                BaseInfoServ.VipOpenCardByPaidFlag(new VipMEntity { Id = "V1", VipClsId = "P1", BranchId = "01" }, "9", day.ToString("yyyy-MM-dd"), ref amt, ref finalAmt, ref integral, ref finalIntegral, ref tickets);

                // amt and finalAmt stay at their input values because the amount gift is off.
                // Points take the class's 200.
                Assert.Equal(new[] { 7.0, 8, 200, 1200 }, new[] { amt, finalAmt, integral, finalIntegral });
                // The numbers follow 000000004, and the tickets are joined with ','.
                Assert.Equal(prefix + "000000005," + prefix + "000000006", tickets);
                // Convert.ToString renders the expected dates the same way RecordingDb renders a
                // DateTime parameter. The card runs from the day to 12 months later.
                Assert.Contains("EndDate=@EndDate where Id=@Id | @Id=V1 @VipClsId=P1 @BeginDate=" + Convert.ToString(day) + " @EndDate=" + Convert.ToString(day.AddMonths(12)), db.Log[At(db, "update Vip set VipClsId")]);
                // Day + 1 to day + 1 + 30 = day + 31.
                Assert.Contains("@GiftBeginDate=" + Convert.ToString(day.AddDays(1)) + " @GiftEndDate=" + Convert.ToString(day.AddDays(31)), db.Log[At(db, prefix + "000000006")]);
                Assert.Equal("COMMIT", db.Log.Last());
            }
        }

        [Fact]
        public void UnpaidClassGetsNoPackage()
        {
            using (var db = new RecordingDb())
            {
                // PaidFlag "0" means the class is not paid, even though every gift flag is on.
                db.Results.Enqueue(RecordingDb.Rows("PaidFlag,Validity,OpenCardGiftFlag,PresentAmtFlag,PresentAmt,PresentIntegralFlag,PresentIntegral,PresentGiftFlag",
                    new object[] { "0", "12", "1", "1", "50", "1", "200", "1" }));
                double amt = 0, finalAmt = 0, integral = 0, finalIntegral = 0;
                string tickets = "";

                BaseInfoServ.VipOpenCardByPaidFlag(new VipMEntity { Id = "V1", VipClsId = "C1" }, "9", "2024-05-06", ref amt, ref finalAmt, ref integral, ref finalIntegral, ref tickets);

                // Only the class read is logged, and nothing is written.
                Assert.Single(db.Log);
            }
        }

        [Fact]
        public void PaidUpgradeCommitsClassAndDuesBeforeThePackage()
        {
            using (var db = new RecordingDb())
            {
                // These three nulls answer the upgrade's commands before the package's class read.
                for (int i = 0; i < 3; i++)
                    db.Results.Enqueue(null);
                db.Results.Enqueue(RecordingDb.Rows("PaidFlag", new object[] { "0" }));
                double amt, finalAmt, integral, finalIntegral;
                string tickets;

                Assert.True(BaseInfoServ.UploadPaidVip(new VipMEntity { Id = "V1", VipClsId = "P1", BranchId = "01" }, "9", out amt, out finalAmt, out integral, out finalIntegral, out tickets));

                // The dues row must carry the literal '10' in its insert text.
                Assert.Contains("'10'", db.Log[At(db, "insert into VipCashFlow")]);
                // Class change and dues commit first. The package's class read comes after COMMIT,
                // so a package step cannot undo the upgrade.
                Assert.True(At(db, "update Vip set VipClsId") < At(db, "insert into VipChangeFlow") && At(db, "insert into VipCashFlow") < At(db, "COMMIT")
                    && At(db, "COMMIT") < At(db, "from VipCls where Id=@VipClsId | @VipClsId=P1"));
            }
        }

        /// <summary>
        /// Case 1: ';' and '?' are removed from the key and Id, Mobile and Name are all matched.
        /// Case 2: notByName drops Name. Case 3: reader flag "1" matches Id only. Case 4: identity
        /// matches the identity card. Case 5: a 21-character key matches Sn. Case 6: a given mobile
        /// replaces the key.
        /// </summary>
        [Theory]
        [InlineData("M0;01?", false, false, "0", "", "(a.Id=@Key or a.Mobile=@Key or a.Name=@Key)", "M001")]
        [InlineData("M001", false, true, "0", "", "(a.Id=@Key or a.Mobile=@Key)", "M001")]
        [InlineData("M001", false, false, "1", "", "a.Id=@Key", "M001")]
        [InlineData("4401", true, false, "0", "", "a.IdentityCardId=@Key", "4401")]
        [InlineData("123456789012345678901", false, false, "0", "", "a.Sn=@Key", "123456789012345678901")]
        [InlineData("M001", false, false, "0", "13800", "a.Mobile=@Key", "13800")]
        public void MemberLookupMatchesByWhatWasTyped(string key, bool identity, bool notByName, string readerFlag, string mobile, string where, string value)
        {
            using (var db = new RecordingDb())
            {
                BaseInfoServ.GetVipByInputStr(key, identity, notByName, readerFlag, mobile);

                Assert.EndsWith("where " + where + " | @Key=" + value, db.Log.Single());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExchangedItemCountsAreOfThePromotionSheetBeforeItsLine(bool isGift)
        {
            using (var db = new RecordingDb())
            {
                // Counts arrive as text and are parsed into doubles and an int.
                db.Results.Enqueue(RecordingDb.Rows("DayQty,MonthQty,BetweenQty,LimitedTimes", new object[] { "1", "4", "6", "2" }));
                double day, month, between;
                int times;

                BaseInfoServ.GetVipDayMonthRetailNum(isGift, "I1", "B1", "V1", "PX01-12", out day, out month, out between, out times);

                Assert.Equal(new[] { 1.0, 4, 6, 2 }, new[] { day, month, between, times });
                // Only the part of "PX01-12" before '-' is bound as the promotion sheet id.
                Assert.EndsWith("@SheetId=PX01", db.Log.Single());
                // Only gift counting limits the rows to that promotion sheet.
                Assert.Equal(isGift, db.Log.Single().Contains("and e.PromotionSheet=@SheetId) t"));
            }
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(-1, 0)]
        public void DepositUploadedAgainIsNotWrittenTwice(int headerRows, int lines)
        {
            using (var db = new RecordingDb())
            {
                // 1 means the header was written. -1 means the deposit is already there, and no
                // lines are inserted, yet the method still returns true and commits.
                db.Results.Enqueue(headerRows);
                var deposit = new DepositEntity { Id = "D1", UniquenessStr = "U1", DepositEntryList = new List<DepositDialEntity> { new DepositDialEntity { Sequence = 1 }, new DepositDialEntity { Sequence = 2 } } };

                Assert.True(BaseInfoServ.UploadDeposit(deposit));

                // Lines are tied to the header through its UniquenessStr.
                Assert.Equal(lines, db.Log.Count(l => l.StartsWith("insert into DepositEntry") && l.Contains("@DepositUniquenessStr=U1")));
                Assert.Equal("COMMIT", db.Log.Last());
            }
        }

        [Theory]
        [InlineData("S1", "50", true)]
        [InlineData("S2", "50", false)]
        [InlineData("S1", "-50", false)]
        [InlineData(null, null, false)]
        public void RechargeMayBeTakenBackOnlyWhenTheLatestTopUpWasUnderTheScheme(string scheme, string amount, bool expected)
        {
            using (var db = new RecordingDb())
            {
                // This is the member's latest top-up row; the null case returns no row at all.
                db.Results.Enqueue(scheme == null ? RecordingDb.Rows("RechargeSchemeId,AcqtualAmt") : RecordingDb.Rows("RechargeSchemeId,AcqtualAmt", new object[] { scheme, amount }));

                // True only when that top-up used scheme S1 with a positive amount. A different
                // scheme, a negative amount or no top-up gives false.
                Assert.Equal(expected, BaseInfoServ.ValidateUnDepositItem("S1", "01", "V1"));
            }
        }

        [Fact]
        public void GiftSheetUploadWritesEachGivenTicketOnceAndUsesTheLinesDiscountTickets()
        {
            using (var db = new RecordingDb())
            {
                var gifts = new List<PromotionGiftEntity> { new PromotionGiftEntity { SheetId = "PX01", GiftIdList = new List<string> { "T1", "T2" } } };
                var lines = new List<RetailEntryEntity> { new RetailEntryEntity { GiftDiscountNo = "T0" }, new RetailEntryEntity() };

                Assert.True(BaseInfoServ.saveGiftTicketActivityEntry(gifts, lines, "00"));

                // Each given ticket is written through an "if not exists" insert, carrying the
                // sending branch.
                Assert.Equal(2, db.Log.Count(l => l.StartsWith("if not exists(select 1 from GiftTicketActivityEntry") && l.EndsWith("@SendBranchId=00")));
                // After BEGIN and the two ticket inserts, the line's discount ticket T0 is marked
                // Status '2'.
                Assert.Equal("update GiftTicketActivityEntry set Status='2' where GiftTicketId=@GiftTicketId | @GiftTicketId=T0", db.Log[3]);
                Assert.Equal(new[] { "BEGIN", "COMMIT" }, new[] { db.Log.First(), db.Log.Last() });
            }
        }

        [Fact]
        public void CardChangeFromBackupGivesTheNewCardThePointsAfterTheProcedure()
        {
            using (var db = new RecordingDb())
            {
                // The new card N1 gets the old card's balance through the procedure. Points (120)
                // and Num1 (3) are then set on N1 afterwards, inside the same transaction.
                Assert.Equal(1, BaseInfoServ.ChangeVipCardByBak("N1", "O1", "120", "01", "9", "88.5", "3"));

                Assert.Equal(new[] { "BEGIN", "Vip_Pr_ChangeVipCard | @NewVipId=N1 @OldVipId=O1 @OperId=9 @BranchId=01 @EncryptBalance=88.5",
                    "update Vip set Integral=@Integral,Num1=@Num1 where Id=@Id | @Integral=120 @Num1=3 @Id=N1", "COMMIT" }, db.Log);
            }
        }

        [Theory]
        [InlineData("PI0001", true, "单据[PO1]已被单据[PI0001]引用")]
        [InlineData("", false, "")]
        public void VoucherIsQuotedWhenASheetOfTheTypeNamesIt(string quoting, bool expected, string message)
        {
            using (var db = new RecordingDb())
            {
                // The first answer is the table name for sheet type PI.
                db.Results.Enqueue("Receiving]Note");
                // This is the id of a sheet quoting PO1; "" means none does.
                db.Results.Enqueue(quoting);
                string msg = "";

                Assert.Equal(expected, BaseInfoServ.IsPosVoucherHasQuote("PI", "PO1", ref msg));
                Assert.Equal(message, msg);
                // The table name is bracketed with its ']' doubled, so the name cannot end the
                // bracket early.
                Assert.StartsWith("select top 1 Id from [Receiving]]Note] where VoucherId=@VoucherId", db.Log[1]);
            }
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(2, "会员当前积分500，可兑换礼品2种")]
        public void PointTipCountsTheGiftsThePointsReach(int reachable, string tip)
        {
            using (var db = new RecordingDb())
            {
                // The row gives the member's points and how many gifts those points reach.
                db.Results.Enqueue(RecordingDb.Rows("Integral,Reachable", new object[] { "500", reachable.ToString() }));

                // Zero reachable gifts gives "". Otherwise the tip names the points and the gift
                // count.
                Assert.Equal(tip, BaseInfoServ.GetVipPointTip("V1", "01"));
            }
        }

        [Fact]
        public void SharedMemberSyncTakesEachNamedCardOnce()
        {
            using (var db = new RecordingDb())
            {
                BaseInfoServ.GetVipList("V1; V2,V1");

                // Ids are split on ';' and ',' and trimmed, and the repeated V1 is dropped. The ''
                // first in the list keeps the IN list valid.
                Assert.Equal("select * from Vip where Id in ('',@Id0,@Id1) | @Id0=V1 @Id1=V2", db.Log.Single());
            }
        }
    }
}
