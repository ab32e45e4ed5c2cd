using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Bll;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using Xunit;

namespace Enterprise.Tests.PelmeRaBllTests
{
    /// <summary>
    /// The back office's business objects as the web app reaches them: PelmeRaBizGlobal (made at
    /// start), the proxy per Biz class, the [Transaction] around a call; the database is FakeSql.
    /// The globals are static, so these share the "EntityGlobal" collection.
    /// </summary>
    [Collection("EntityGlobal")]
    public class PelmeRaBllTests
    {
        [Fact]
        public void StartFindsTheBizOfAnEntityByName()
        {
            FakeSql.Start();
            // PelmeRaSvcClient.GetBizObject asks for entityType.Name + "Biz".
            Assert.IsAssignableFrom<OperatorBiz>(PelmeRaBizGlobal.Instance.FindBizObject(typeof(Operator).Name + "Biz"));
            Assert.IsAssignableFrom<PriceAdjustBiz>(PelmeRaBizGlobal.Instance.FindBizObject("PriceAdjustBiz"));
            Assert.Throws<Exception>(() => PelmeRaBizGlobal.Instance.FindBizObject("NoSuchBiz"));
        }
            [Theory]
        [InlineData(2, true)]
        [InlineData(-1, false)]
        public void ApprovingAPriceAdjustFlagsTheSheetSetsItsStageAndAppliesThePrices(int maxStage, bool stageSet)
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["Bi_Pr_Approve_PriceAdjust"] = new[] { "@SheetId" };
            // The sheet's approval template gives its last stage.
            db.Answer = cmd => cmd.CommandText.Contains("max(SeqNum)") ? FakeSql.Rows("SeqNum", new object[] { maxStage }) : null;

            PriceAdjustBiz.Proxy.Approve("PA0001", true, "9");

            Assert.Equal("begin", db.Log[0]);
            Assert.Equal("Update PriceAdjust set ApproveFlag=1,ApproveOper=@ApproveOper,ApproveDate=getDate() where Id=@Id and IsNull(ApproveFlag,0)<>1"
                + " | @ApproveOper=9 @Id=PA0001", db.Log[1]);
            Assert.Equal(stageSet, db.Log.Contains("update PriceAdjust set StageId=2 where Id='PA0001'"));
            Assert.Equal(new[] { "Bi_Pr_Approve_PriceAdjust | @SheetId=PA0001", "commit" }, db.Log.Skip(db.Log.Count - 2));
        }

        [Fact]
        public void ASheetAlreadyApprovedIsRefusedAndNothingIsApplied()
        {
            FakeSql db = FakeSql.Start();
            db.Answer = cmd => cmd.CommandText.StartsWith("Update PriceAdjust") ? (object)0 : null;

            Exception e = Assert.Throws<Exception>(() => PriceAdjustBiz.Proxy.Approve("PA0001", true, "9"));

            Assert.Equal("本单据已经被他人审核,请勿再执行此操作！", e.Message);
            Assert.Equal("rollback", db.Log.Last());
            Assert.DoesNotContain(db.Log, l => l.StartsWith("Bi_Pr_Approve_PriceAdjust"));
        }

        [Theory]
        [InlineData("0", "1", false, "终止的单据未审核，无需终止删除即可！")]
        [InlineData("1", "0", false, "终止的单据已是终止状态，无需终止！")]
        [InlineData("1", "1", true, "终止的单据被配退单引用，不可以被终止！")]
        [InlineData("1", "1", false, "")]
        public void StoppingADeliveryReturnRequestNeedsAnApprovedLiveSheetNoReturnUses(string approved, string effect, bool used, string message)
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["Dm_Pr_Stop_DeliveryReturnRequest"] = new[] { "@SheetId", "@CancelOper", "@CancelReason", "@Message out" };
            db.Answer = cmd =>
            {
                if (cmd.CommandText.Contains("from DeliveryReturnRequest a") && cmd.CommandText.Contains("where a.Id =@Id"))
                    return FakeSql.Row(cmd, "Id", "DQ0001", "ApproveFlag", approved, "EffectFlag", effect);
                if (cmd.CommandText.Contains("from DeliveryReturning a") && used)
                    return FakeSql.Row(cmd, "Id", "YT0001", "VoucherId", "DQ0001");
                if (cmd.CommandText == "Dm_Pr_Stop_DeliveryReturnRequest")
                    ((SqlParameter)cmd.Parameters["@Message"]).Value = "";
                return null;
            };

            string result;
            DeliveryReturnRequestBiz.Proxy.OrderStop("DQ0001", "9", "why", out result);

            Assert.Equal(message, result);
            Assert.Equal(message == "", db.Log.Contains("Dm_Pr_Stop_DeliveryReturnRequest | @SheetId=DQ0001 @CancelOper=9 @CancelReason=why"));
        }
            [Theory]
        [InlineData("0", "0", 0, 30, 29, 0)]
        [InlineData("1", "0", 0, 30, 0, 0)]
        [InlineData("0", "1", 12, 30, 0, 12)]
        public void IssuingVipCardsSetsTheirEndDateByTheClassAndValidDays(string clsCardFlag, string paid, int validity, double validDay, int days, int months)
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["Vip_Pr_OpenCard"] = new[] { "@VipId", "@BeginDate", "@EndDate", "@BranchId" };
            db.Answer = cmd =>
            {
                if (cmd.CommandText.Contains("from Vip a"))
                    return FakeSql.Row(cmd, "Id", "V1", "VipClsId", "C1");
                if (cmd.CommandText.Contains("from VipCls a"))
                    return FakeSql.Row(cmd, "Id", "C1", "VipClsCardFlag", clsCardFlag, "PaidFlag", paid, "Validity", validity.ToString());
                return null;
            };

            // The web page sends the keys quoted; a quote inside a key stays inside its literal.
            VipMBiz.Proxy.DispenseVip("('V1','O''B')", "01", "9", validDay);

            Assert.Contains(" a.Id in ('V1','O''B') and (a.Status = '1' or a.Status = '5')", db.Log[1]);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string end = DateTime.Now.AddDays(days).AddMonths(months).ToString("yyyy-MM-dd");
            Assert.Contains("Vip_Pr_OpenCard | @VipId=V1 @BeginDate=" + today + " @EndDate=" + end + " @BranchId=01", db.Log);
        }
    }
}
