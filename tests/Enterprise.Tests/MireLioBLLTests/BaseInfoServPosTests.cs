/*
 * Tests the POS members of BaseInfoServ through RecordingDb, checking what they return and the SQL
 * and parameters they send. Each test queues canned answers on db.Results, which are consumed in
 * the order of the calls, and sets output parameters on db.Out. It then asserts on db.Log, which
 * holds one "statement | @Name=value" line per call, plus BEGIN, COMMIT or ROLLBACK. Every test
 * opens its own RecordingDb in a using block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ElleRio;
using MireLio.BLL.Shop;
using Xunit;

namespace Enterprise.Tests.MireLioBLLTests
{
    // The rules of BaseInfoServ's POS members (branches and MAC addresses, operators, handovers,
    // online orders, SQL sent by the POS) beyond their SQL, through the recording connection.
    public class BaseInfoServPosTests
    {
        /// <summary>
        /// Adds the tables in argument order, so for the handover test takings become Tables[0] and
        /// hand-ins Tables[1] of the single queued answer.
        /// </summary>
        private static DataSet Set(params DataTable[] tables)
        {
            DataSet ds = new DataSet();
            foreach (DataTable t in tables)
                ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// "AA;BB" against "BB;CC;AA" gives "1" because both pending addresses are among the
        /// till's. "AA;XX" gives "0" because XX is not. A request of only ";" gives "0", so empty
        /// parts never count as a match.
        /// </summary>
        [Theory]
        [InlineData("AA;BB", "BB;CC;AA", "1")]
        [InlineData("AA;XX", "BB;CC;AA", "0")]
        [InlineData(";", "BB", "0")]
        public void A_request_waits_for_the_till_when_each_of_its_addresses_is_the_tills(string pending, string local, string expected)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("MacAddr", new object[] { pending }));
                Assert.Equal(expected, BaseInfoServ.MacAddrIsApproving(local));
                // Only requests still at ApproveFlag '0' are read.
                Assert.Contains("ApproveFlag='0'", db.Log[0]);
            }
        }

        [Theory]
        [InlineData("AA", true)]
        [InlineData("ZZ", false)]
        public void A_MAC_request_is_refused_while_one_for_the_address_waits(string pending, bool refused)
        {
            using (var db = new RecordingDb())
            {
                db.Results.Enqueue(RecordingDb.Rows("MacAddr", new object[] { pending }));
                string answer = BaseInfoServ.AddMacAddReq("AA", "1001", "01", "一店");
                Assert.Equal(refused, answer.Contains("审核阶段"));
                // A refusal stops after the lookup. Otherwise the insert follows as a second
                // statement, with the memo built as POS[branch] plus the branch name.
                Assert.Equal(refused ? 1 : 2, db.Log.Count);
                if (!refused)
                    Assert.Contains("'0',@Memo) | @OperBranchId=01 @OperId=1001 @MACAddr=AA @Memo=POS[01]一店", db.Log[1]);
            }
        }

        [Fact]
        public void A_handover_day_sums_takings_and_hand_ins_per_payment_with_their_difference()
        {
            using (var db = new RecordingDb())
            {
                // Trace for 2024-05-01/A: takings 80, hand-in 75, difference 75-80=-5. C has only
                // a hand-in of 20, so 0/20/20. On 05-02, A has takings of 100 and no hand-in, so
                // -100. Rows come out ordered by day, then payment.
                DataTable takings = RecordingDb.Rows("DutyTime,PayWay,CoinId,PayName,Amt,FactAmt",
                    new object[] { "2024-05-02", "A", "RMB", "现金", "100", "0" }, new object[] { "2024-05-01", "A", "RMB", "现金", "80", "0" });
                DataTable handIns = RecordingDb.Rows("DutyTime,PayWay,CoinId,PayName,Amt,FactAmt",
                    new object[] { "2024-05-01", "A", "RMB", "现金", "75", "75" }, new object[] { "2024-05-01", "C", "RMB", "银行卡", "20", "20" });
                db.Results.Enqueue(Set(takings, handIns));
                DataTable day = BaseInfoServ.GetPosHandoverDay(null, "", "2024-05-31", "01").Tables[0];
                Assert.Equal(new[] { "2024-05-01/A/80/75/-5", "2024-05-01/C/0/20/20", "2024-05-02/A/100/0/-100" },
                    day.Rows.Cast<DataRow>().Select(r => string.Join("/", r["DutyTime"], r["PayWay"], r["SalePayAmt"], r["PayAmt"], r["DiffAmt"])));
                // An empty begin date goes out as 2000-01-01.
                Assert.Contains("@BeginDate=2000-01-01 @EndDate=2024-05-31 @BranchId=01 @OperId=", db.Log[0]);
            }
        }

        [Theory]
        [InlineData(true, 2, "RT01", true, "Id in (@Id0,@Id1)")]
        [InlineData(false, 1, "O1", false, "VoucherId in (@Id0,@Id1)")]
        public void An_online_order_moves_unless_withdrawn_and_names_its_retail_sheet(bool isNew, int moved, string retailId, bool result, string key)
        {
            using (var db = new RecordingDb())
            {
                // The first answer is the count of rows the update moved; the second is the retail
                // sheet id read afterwards.
                db.Results.Enqueue(moved);
                db.Results.Enqueue("RT01");
                string sheet = null;
                // "O1; O2" is split and trimmed into @Id0 and @Id1. Orders with Status '2' are
                // never matched again.
                Assert.Equal(result, BaseInfoServ.updateOnLineStatus("O1; O2", "2", "01", isNew, ref sheet, "", ""));
                // With isNew, orders are matched by Id and the sheet comes from the second answer.
                // Otherwise they are matched by VoucherId, and the sheet is the first order id.
                // The second case moves one of two and expects false.
                Assert.Equal(isNew ? retailId : "O1", sheet);
                Assert.Contains("BranchId=@BranchId and isnull(Status,'0')<>'2' and " + key, db.Log[0]);
                Assert.Contains("@Flag=2 @BranchId=01 @Id0=O1 @Id1=O2", db.Log[0]);
            }
        }

        [Fact]
        public void Online_counts_take_the_state_asked_for_on_the_day()
        {
            using (var db = new RecordingDb())
            {
                DataTable orders = RecordingDb.Rows("Status,CreateDate", new object[] { "0", "2024-05-01 10:00" },
                    new object[] { "1", "2024-05-01 11:00" }, new object[] { "0", "2024-04-30 10:00" });
                db.Results.Enqueue(orders);
                // Both procedures get the same three rows. Only two fall on 2024-05-01, one per
                // status, and the 04-30 row is left out.
                db.Results.Enqueue(orders.Copy());
                // returnCount starts at 1 and still ends at 1, so the count is assigned rather
                // than added to.
                int orderCount = 0, returnCount = 1;
                BaseInfoServ.GetOnLineCount("01", "2024-05-01", ref orderCount, ref returnCount);
                Assert.Equal(1, orderCount);
                Assert.Equal(1, returnCount);
                Assert.Equal(new[] { "WCF_Pr_Get_OnLineOrder | @BranchId=01", "WCF_Pr_Get_OnLineRefundOrder | @BranchId=01" }, db.Log);
            }
        }

        [Theory]
        [InlineData("", null, false, "单据类型不存在")]
        [InlineData("PurchaseOrder", null, false, "单据不存在")]
        [InlineData("PurchaseOrder", "1", false, "已红冲")]
        [InlineData("PurchaseOrder", "2", false, "红冲单不能")]
        [InlineData("PurchaseOrder", "0", true, "")]
        public void A_sheet_can_be_reversed_once_and_a_reversal_never(string table, string redState, bool allowed, string why)
        {
            using (var db = new RecordingDb())
            {
                // The first answer is the table of the sheet type. An empty answer means the type
                // is unknown, and the rows are never checked.
                db.Results.Enqueue(table);
                // A null redState queues a RedState table with no rows, standing for a sheet that
                // is not found.
                db.Results.Enqueue(redState == null ? RecordingDb.Rows("RedState") : RecordingDb.Rows("RedState", new object[] { redState }));
                string msg = null;
                Assert.Equal(allowed, BaseInfoServ.GetRedStateFlag("po0001", ref msg));
                Assert.Contains(why, msg);
                // The sheet type sent is taken from the id, so po0001 gives PO.
                Assert.Contains("@SheetType=PO", db.Log[0]);
            }
        }

        [Fact]
        public void An_authoriser_holds_the_right_of_the_type_in_a_function_of_his_roles()
        {
            using (var db = new RecordingDb())
            {
                // FuncGrant digits line up with the comma-separated captions. For type "1" (the
                // fifth caption), 1001's "11111" and 1002's "11101" grant it, while "10100" does
                // not. 1003's captions lack it altogether.
                db.Results.Enqueue(RecordingDb.Rows("OperatorId,FuncGrant,FuncCaption",
                    new object[] { "1001", "10100", "浏览,新增,保存,删除,审核" }, new object[] { "1001", "11111", "浏览,新增,保存,删除,审核" },
                    new object[] { "1002", "11101", "浏览,新增,保存,删除,审核" }, new object[] { "1003", "1", "浏览,作废" }));
                DataTable dt = BaseInfoServ.GetAuthOperatorByType("1", "01", "1009");
                // 1001 is listed once although two of its rows qualify. The grant column is
                // dropped from the result.
                Assert.Equal(new[] { "1001", "1002" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["OperatorId"]));
                Assert.False(dt.Columns.Contains("FuncGrant"));
                Assert.Contains("@BranchId=01 @Right=审核", db.Log[0]);
                // Type "4" maps to no right and throws ArgumentException.
                Assert.Throws<ArgumentException>(() => BaseInfoServ.GetAuthOperatorByType("4", "01", "1009"));
            }
        }

        [Theory]
        [InlineData("1", "1", "13800000000", 0)]
        [InlineData("0", "0", "13800000000", 0)]
        [InlineData("0", "2", "13800000000", 0)]
        [InlineData("0", "1", "", 0)]
        [InlineData("0", "1", "13800000000", 1)]
        public void An_auth_code_goes_by_SMS_to_the_members_mobile_when_SMS_is_open(string messageType, string allow, string mobile, int sent)
        {
            using (var db = new RecordingDb())
            {
                // The first answer is the SMS switch and the second is the member's mobile.
                db.Results.Enqueue(allow);
                db.Results.Enqueue(mobile);
                Assert.Equal(sent, BaseInfoServ.SendAuthCode("1001", "V1", "123456", "一店", messageType, "储值消费"));
                // Only message type "0", switch "1" and a non-empty mobile send. The message names
                // the shop, the purpose and the code.
                Assert.Equal(sent == 1, db.Log.Last().StartsWith("Sms_Pr_SendMessage_Group | @UserType=1 @UserId=V1 @Describe=您在一店储值消费的验证码为123456。 @OperId=1001 @UserMobile=13800000000"));
            }
        }

        [Fact]
        public void Finance_statements_run_once_a_value_set_typed_in_one_transaction_and_give_their_outputs()
        {
            using (var db = new RecordingDb())
            {
                // Every statement run returns 7 for the output parameter NewId.
                db.Out["NewId"] = 7;
                FinanceEntity entity = new FinanceEntity
                {
                    sqlStr = new List<string[]> { new[] { "insert X" } },
                    inParamesName = new List<string[]> { new[] { "Amt", "Day" } },
                    dataTypes = new List<string[]> { new[] { "float", "string" } },
                    inParamesValue = new List<List<string[]>> { new List<string[]> { new[] { "1.5", "a" }, new[] { "2", "b" } } },
                    backParames = new List<string[]> { new[] { "NewId" } },
                    backDataTypes = new List<string[]> { new[] { "int" } },
                };
                string json = new StreamReader(BaseInfoServ.doOFSql(entity)).ReadToEnd();
                // One statement with two value sets runs twice inside a single BEGIN/COMMIT. "1.5"
                // is typed by its "float" declaration.
                Assert.Equal(new[] { "BEGIN", "insert X | @Amt=1.5 @Day=a", "insert X | @Amt=2 @Day=b", "COMMIT" }, db.Log);
                // Each run contributes one JSON object of its outputs, giving an array of two.
                Assert.Equal("[{\"NewId\":7},{\"NewId\":7}]", json);
            }
        }

        [Theory]
        [InlineData("SH01", "Ac_Pr_Get_VoucherData | @SheetType=PI @StoreList=01 @SheetNoList=SH01 @OneDateFlag=A")]
        [InlineData("", "Ac_Pr_Get_VoucherSheetNo | @SheetType=PI @StoreList=01 @voucherFromDate=2024-05-01 @VoucherDate=2024-05-31 @FinanceTime=A")]
        public void Finance_interface_data_is_a_sheets_vouchers_or_the_periods_sheets(string sheetNo, string call)
        {
            using (var db = new RecordingDb())
            {
                // The same rows serve both procedures, and either way they come back serialised as
                // JSON.
                db.Results.Enqueue(RecordingDb.Rows("Id", new object[] { "SH01" }));
                string json = new StreamReader(BaseInfoServ.getinterfacedata("01", "2024-05-31", "", "A", sheetNo, "PI", "2024-05-01")).ReadToEnd();
                // A sheet number asks for that sheet's vouchers, flagged by the fourth argument.
                // An empty one asks for the sheets of the period from 2024-05-01 to 2024-05-31.
                Assert.Equal(call, db.Log[0]);
                Assert.Equal("[{\"Id\":\"SH01\"}]", json);
            }
        }
    }
}
