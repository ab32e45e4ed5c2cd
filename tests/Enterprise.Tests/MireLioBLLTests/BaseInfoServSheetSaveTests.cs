using System.Collections.Generic;
using System.IO;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;
using MireLio.BLL.Shop;
using Xunit;

namespace Enterprise.Tests.MireLioBLLTests
{
    // 010's sheet saves and approvals (BaseInfoServ.SheetSave) against a recording connection:
    // what each writes, in which order, and in which transaction.
    public class BaseInfoServSheetSaveTests
    {
        private static List<SheetDetail> TwoLines()
        {
            return new List<SheetDetail>
            {
                new SheetDetail { ItemId = "A", ItemQty = 2, UnitFactor = 6, ActualPrice = 1.5 },
                new SheetDetail { ItemId = "B", ItemQty = 3, UnitFactor = 1, ActualPrice = 2 },
            };
        }

        // A stocktaking entry sheet with two lines: the approved-check, then header and lines
        // (numbered, in the stock unit) and the approval in one transaction; no procedure posts it.
        [Fact]
        public void StockTakingSavesHeaderLinesAndApprovalInOneTransaction()
        {
            using (var db = new RecordingDb())
            {
                Assert.True(BaseInfoServ.SaveAndApproveStockTaking(new StockTaking { Id = "PD1", BranchId = "01", ReptFlag = "1", PreTackingId = "PR9", OperId = "O1" }, TwoLines()));

                Assert.Equal(7, db.Log.Count);
                Assert.Equal("select ApproveFlag from Stocktaking where Id=@Id | @Id=PD1", db.Log[0]);
                Assert.Equal("BEGIN", db.Log[1]);
                Assert.StartsWith("insert into Stocktaking([Id],[Type],[BatchId],[BranchId],[RepetFlag],", db.Log[2]);
                Assert.Contains("@Id=PD1 @Type=PD @BatchId=null @BranchId=01 @RepetFlag=1 @OperId=O1", db.Log[2]);
                Assert.Contains("@VoucherId=PR9 @LockTime=null @IsPosCreate=1", db.Log[2]);
                Assert.StartsWith("insert into StocktakingEntry([SheetId],[Sequence],[ItemId],", db.Log[3]);
                Assert.Contains("@SheetId=PD1 @Sequence=1 @ItemId=A", db.Log[3]);
                Assert.Contains("@StocktakingQty=2 @ActualQty=12", db.Log[3]);
                Assert.Contains("@Sequence=2 @ItemId=B", db.Log[4]);
                Assert.Equal("update Stocktaking set ApproveFlag=1,ApproveOper=@ApproveOper,ApproveDate=getDate() where Id=@Id and IsNull(ApproveFlag,0)<>1 | @ApproveOper=O1 @Id=PD1", db.Log[5]);
                Assert.Equal("COMMIT", db.Log[6]);
            }
        }

        // A sheet without id gets a number of its type for its branch and comes back with it; the
        // approval names the operator when no approver is given, then the web app's procedure posts it.
        [Fact]
        public void SalesTicketWithoutIdIsNumberedApprovedAndPosted()
        {
            using (var db = new RecordingDb())
            {
                db.Out["SheetNo"] = "SI0001";
                SalesTicket ticket = new SalesTicket { BranchId = "01", OperId = "O1" };

                Assert.True(BaseInfoServ.SaveAndApproveSalesTicket(ref ticket, TwoLines()));

                Assert.Equal("SI0001", ticket.Id);
                Assert.Equal("sys_pr_get_sheetno | @SheetType=SI @OperBranchId=01", db.Log[0]);
                Assert.Contains("@SalesQty=3 @ActualQty=3 @PieceQty=0 @ActualPrice=2 @SubAmt=6", db.Log[5]);
                Assert.EndsWith("| @ApproveOper=O1 @Id=SI0001", db.Log[6]);
                Assert.Equal("Sm_Pr_Approve_SalesTicket | @SheetId=SI0001", db.Log[7]);
                Assert.Equal("COMMIT", db.Log[8]);
            }
        }

        // An approved sheet is refused before anything is written.
        [Fact]
        public void ApprovedSheetIsRefused()
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ApproveFlag", new object[] { "1" }));

                Assert.False(BaseInfoServ.SaveAndApproveStockAdjust(new StockAdjust { Id = "OO1" }, TwoLines()));

                Assert.Single(db.Log);
            }
        }

        // A sheet saved before but not approved is replaced: its lines and header go first.
        [Fact]
        public void UnapprovedSheetIsReplaced()
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ApproveFlag", new object[] { "0" }));

                Assert.True(BaseInfoServ.SaveAndApproveTransferOut(new TransferOut { Id = "TB1" }, TwoLines()));

                Assert.Equal("delete from TransferOutEntry where SheetId=@Id | @Id=TB1", db.Log[2]);
                Assert.Equal("delete from TransferOut where Id=@Id | @Id=TB1", db.Log[3]);
                Assert.StartsWith("insert into TransferOut(", db.Log[4]);
                Assert.Equal("Dm_Pr_Approve_TransferOut | @SheetId=TB1", db.Log[8]);
            }
        }

        // When the approval finds the sheet approved by another in the meantime, all is rolled back.
        [Fact]
        public void FailedApprovalRollsBack()
        {
            using (var db = new RecordingDb())
            {
                foreach (object r in new object[] { null, null, null, 0 })
                    db.Results.Enqueue(r);

                var e = Assert.Throws<System.Exception>(() => BaseInfoServ.SaveAndApproveStockAdjust(
                    new StockAdjust { Id = "OO1" }, new List<SheetDetail> { TwoLines()[0] }));

                Assert.Contains("已经被他人审核", e.Message);
                Assert.Equal("ROLLBACK", db.Log[db.Log.Count - 1]);
                Assert.DoesNotContain("COMMIT", db.Log);
                Assert.DoesNotContain(db.Log, l => l.StartsWith("St_Pr_Approve_StockAdjust"));
            }
        }

        // An enquiry request keeps the POS's payments with it, takes effect on approval and is posted.
        [Fact]
        public void EnquiryRequestSavesPaymentsTakesEffectAndIsPosted()
        {
            using (var db = new RecordingDb())
            {
                Assert.True(BaseInfoServ.SaveAndApproveEnquiryRequest(new EnquiryRequest { Id = "YH1", OperId = "O1" }, TwoLines(),
                    new List<RetailPayEntity> { new RetailPayEntity { PayWay = "A", PayAmt = "9" } }, new ZFBRetailEntryEntity { TradeNo = "T1" }));

                Assert.StartsWith("insert into RetailPay([SheetId],[Sequence],[SellWay],[PayWay]", db.Log[5]);
                Assert.Contains("@SheetId=YH1 @Sequence=1 @SellWay=null @PayWay=A", db.Log[5]);
                Assert.Contains("@SheetId=YH1 @OfflineTradeNo=null @OnlineTradeNo=null @TradeNo=T1", db.Log[6]);
                Assert.StartsWith("update EnquiryRequest set ApproveFlag=1", db.Log[7]);
                Assert.Equal("update EnquiryRequest set EffectFlag=1 where Id=@Id | @ApproveOper=O1 @Id=YH1", db.Log[8]);
                Assert.Equal("Dm_Pr_Approve_EnquiryRequest | @SheetId=YH1", db.Log[9]);
            }
        }

        // A processing sheet's lines are its Details, and its id comes back.
        [Fact]
        public void ProcessingSavesItsDetailsAndGivesItsId()
        {
            using (var db = new RecordingDb())
            {
                var pro = new ProcessingEntity { Id = "JG1", Details = new List<ProcessingEntryEntity> { new ProcessingEntryEntity { ItemId = "A", ProcessingQty = 4, Flag = "1" } } };

                Assert.Equal("JG1", BaseInfoServ.SaveAndApproveProcessing(pro));

                Assert.EndsWith("| @SheetId=JG1 @Sequence=1 @ItemId=A @ProcessingQty=4 @RetailPrice=0 @Flag=1", db.Log[3]);
                Assert.Equal("St_Pr_Approve_Processing | @SheetId=JG1", db.Log[5]);
            }
        }

        // Items taken in at the POS storage become an approved inbound stock adjust of the storage.
        [Fact]
        public void ItemReceiveIsAnInboundStockAdjustOfThePosStorage()
        {
            using (var db = new RecordingDb())
            {
                db.Out["SheetNo"] = "OO9";

                Assert.True(BaseInfoServ.ItemReceive("01", "0109", "O1", new Dictionary<string, double> { { "A", 5 } }));

                Assert.Equal("sys_pr_get_sheetno | @SheetType=OO @OperBranchId=0109", db.Log[0]);
                Assert.Contains("@Id=OO9 @Type=OO @BranchId=0109 @IOFlag=1 @Reason=null", db.Log[3]);
                Assert.Contains("@OperBranchId=01 @Memo=报溢验收确认", db.Log[3]);
                Assert.EndsWith("| @SheetId=OO9 @Sequence=1 @ItemId=A @ActualQty=5", db.Log[4]);
                Assert.Equal("St_Pr_Approve_StockAdjust | @SheetId=OO9", db.Log[6]);
            }
        }

        // A customer settlement of a sales ticket takes the ticket's open account as its line, then
        // the payments, and is approved by its procedure.
        [Fact]
        public void CustSettleSettlesTheTicketsOpenAccount()
        {
            using (var db = new RecordingDb())
            {
                var ticket = new SalesTicket { Id = "SI1", CustSettleId = "CS1", CustomerId = "C1", Amount = 30, OperId = "O1" };

                Assert.True(BaseInfoServ.InsertCustSettle(ticket, new List<RetailPayEntity> { new RetailPayEntity { PayWay = "A" } }, null));

                Assert.Contains("@Id=CS1 @Type=CS @CustomerId=C1 @BranchId=null @PayWay=null @SheetAmt=30 @SheetPayAmt=30", db.Log[2]);
                Assert.Contains("from CustSheetStatus where SheetId=@VoucherId | @SheetId=CS1 @VoucherId=SI1 @PayAmt=30", db.Log[3]);
                Assert.StartsWith("insert into RetailPay(", db.Log[4]);
                Assert.Equal("Ac_Pr_Approve_CustSettle | @SheetId=CS1", db.Log[6]);
            }
        }

        // A supplier receiving gives the sheet's items once each, none when it was refused.
        [Theory]
        [InlineData("0", true, "A,B")]
        [InlineData("1", false, "")]
        public void SupplierReceivingGivesItsItems(string approved, bool saved, string items)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ApproveFlag", new object[] { approved }));
                List<SheetDetail> lines = TwoLines();
                lines.Add(new SheetDetail { ItemId = "A" });
                string itemIds;

                Assert.Equal(saved, BaseInfoServ.SaveAndApproveSupplierDeliveryReceiving(new ReceivingNote { Id = "PI1" }, lines, "1", out itemIds));

                Assert.Equal(items, itemIds);
            }
        }

        // A new-item application is refused for an existing item id; else it gets the next FlowId and
        // its id as barcode.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NewItemApplyIsRefusedForAnExistingItem(bool exists)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(exists ? RecordingDb.Rows("Id", new object[] { "N1" }) : null);
                db.Results.Enqueue(7);
                string errMsg = "";

                Assert.Equal(!exists, BaseInfoServ.SaveNewItemApplyEntity(new NewItemApplyEntity { Id = "N1" }, ref errMsg));

                Assert.Equal(exists ? "商品编码[N1]已经存在,不允许重复。" : "", errMsg);
                Assert.Equal(exists ? 1 : 3, db.Log.Count);
                if (!exists)
                    Assert.Contains("| @FlowId=7 @Id=N1 @Barcode=N1 @SellWay=null", db.Log[2]);
            }
        }

        // The mobile's enquiry ("ItemId,Qty") is saved for approval, not approved; its id comes back.
        [Fact]
        public void MobileEnquiryIsSavedUnapproved()
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("BranchId,DeliveryBranchId", new object[] { "01", "DC" }));
                db.Results.Enqueue(RecordingDb.Rows("UnitId,UnitFactor,ActualPrice,RetailPrice", new object[] { "U", "1", "2.5", "4" }));
                db.Out["SheetNo"] = "YH7";
                string key;

                Assert.True(BaseInfoServ.SaveEnquiryRequest(new List<string> { "A,2", "" }, "O1", out key));

                Assert.Equal("YH7", key);
                Assert.Equal("select UnitId,1 as UnitFactor,DeliveryPrice as ActualPrice,RetailPrice from Item where Id=@ItemId | @ItemId=A", db.Log[1]);
                Assert.Contains("@BranchId=01 @DCBranchId=DC @Amount=5", db.Log[5]);
                Assert.EndsWith("| @SheetId=YH7 @Sequence=1 @ItemId=A @UnitId=U @EnquiryQty=2 @UnitFactor=1 @ActualQty=2 @PieceQty=null @ActualPrice=2.5 @SubAmt=5 @Memo=null @RetailPrice=4", db.Log[6]);
                Assert.Equal("COMMIT", db.Log[7]);
            }
        }

        // A mobile list the sheet can't take gives false and the reason.
        [Fact]
        public void MobileEnquiryFailureGivesTheReason()
        {
            using (var db = new RecordingDb())
            {
                string key;

                Assert.False(BaseInfoServ.SaveEnquiryRequest(new List<string> { "A,x" }, "O1", out key));

                Assert.False(string.IsNullOrEmpty(key));
            }
        }

        // The mobile's receiving of a delivery is refused when the delivery is not there, else
        // approved with the delivery line's unit and price.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MobileReceivingTakesTheDeliverysLines(bool found)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(found ? RecordingDb.Rows("BranchId,DCBranchId", new object[] { "01", "DC" }) : null);
                db.Results.Enqueue(RecordingDb.Rows("Barcode,UnitId,UnitFactor,ActualPrice,RetailPrice", new object[] { "69", "U", "6", "10", "2" }));
                db.Out["SheetNo"] = "DI1";

                Assert.Equal(found, BaseInfoServ.SaveDeliveryReceiving(new List<string> { "A,3" }, "O1", "DS1"));

                Assert.Equal(found ? 10 : 1, db.Log.Count);
                if (found)
                {
                    Assert.Contains("@Id=DI1 @Type=DI @BranchId=01 @DCBranchId=DC @VoucherId=DS1 @Amount=30", db.Log[5]);
                    Assert.EndsWith("@ItemId=A @Barcode=69 @UnitId=U @ReceiveQty=3 @UnitFactor=6 @ActualQty=18 @ActualPrice=10 @SubAmt=30 @RetailPrice=2", db.Log[6]);
                    Assert.Equal("Dm_Pr_Approve_DeliveryReceiving | @SheetId=DI1", db.Log[8]);
                }
            }
        }

        // The price-tag tool's list (a JSON array or plain list) names items by id or barcode; their
        // rows come back as JSON.
        [Fact]
        public void ImportItemInfoReadsTheListedItems()
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("ItemId,ItemName", new object[] { "A1", "Tea" }));

                Stream stream = BaseInfoServ.ImportItemInfo("[\"A1\", \"6901\"]");

                Assert.Equal("[{\"ItemId\":\"A1\",\"ItemName\":\"Tea\"}]", new StreamReader(stream).ReadToEnd());
                Assert.EndsWith("where a.Id in (@Key0,@Key1) or a.Barcode in (@Key0,@Key1) order by a.Id | @Key0=A1 @Key1=6901", db.Log[0]);
            }
        }

        // The retail sheet's delivery notes are marked delivered: "1" when one was.
        [Theory]
        [InlineData(1, "1")]
        [InlineData(0, "0")]
        public void DeliveryNoteOfTheRetailSheetIsMarkedDelivered(int rows, string result)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(rows);

                Assert.Equal(result, ShopSheetServ.UpdateDeliveryNoteStatus("RT1"));

                Assert.Equal("update DeliveryNote set Status='3' where VoucherId=@VoucherId and isnull(Status,'0')<>'3' | @VoucherId=RT1", Assert.Single(db.Log));
            }
        }
    }
}
