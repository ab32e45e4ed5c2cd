using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorraVik;
using JalnoVo;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    /// <summary>
    /// 027 DorraVik's rules at the POS that need no local database.
    /// </summary>
    public class DorraVikTests
    {
        /// <summary>
        /// ItemBLL.CheckFreshCutItem at the POS sale (type 1) refuses no item.
        /// </summary>
        [Fact]
        public void CheckFreshCutItem_PosSaleRefusesNoItem()
        {
            string message;
            bool refused = new ItemBLL().CheckFreshCutItem("0001", new Item { Id = "10001" }, out message, 1);

            Assert.False(refused);
            Assert.Equal("", message);
        }

        /// <summary>
        /// VipBll_Ys.GetYSVipOrder: a sale paid 80 in cash and 20 with an ordinary gift voucher
        /// (pay way N, not an online gift) sends both pay lines, the voucher as type 9, and pays 100.
        /// </summary>
        [Fact]
        public void GetYSVipOrder_SendsOrdinaryGiftVoucherPayLine()
        {
            Retail retail = new Retail
            {
                Id = "R0001",
                UniquenessStr = "U-0001",
                OperDate = "2024-05-01 10:00:00",
                RetailEntryList = new List<RetailEntry>(),
                RetailPayList = new List<RetailPay>
                {
                    new RetailPay { SellWay = "A", PayWay = "A", PayWayName = "现金", PayAmt = 80 },
                    new RetailPay { SellWay = "A", PayWay = "N", PayWayName = "礼券", PayAmt = 20, IsOnlineGiftItem = "0" },
                },
            };

            YsVipOrder order = VipBll_Ys.GetYSVipOrder(retail, "0001", null);

            Assert.Equal(10000, order.payMoney);
            Assert.Equal(new[] { "A:5:8000", "N:9:2000" }, order.payLists.Select(p => p.erpPayTypeCode + ":" + p.payType + ":" + p.payMoney).OrderBy(s => s));
        }

        /// <summary>
        /// A signing or encryption library that fails (here: not there) leaves the text it was given
        /// out of the interface log.
        /// </summary>
        [Fact]
        public void Md5Encrypt_FailingLibraryKeepsInputOutOfLog()
        {
            string input = "mid=M1&key=Md5Input" + Guid.NewGuid().ToString("N");

            Assert.Equal("", MD5BLL.MD5_Encrypt(input));
            Assert.DoesNotContain(input, InterfaceLogText());
        }

        [Fact]
        public void PaymentByShop_FailingEncryptionKeepsShopKeyOutOfLog()
        {
            string shopKey = "ShopKey" + Guid.NewGuid().ToString("N");
            EvtatixLastPayResult result = null;

            EvtatixPayBLL.PaymentByShop_s("M1", "0001", "门店", "", "", "", "01", "收银员", "", "01", "", 12.5, "R0001", shopKey, "0", "", "", "", ref result);

            Assert.Contains("\"third_order_no\":\"R0001\"", InterfaceLogText());
            Assert.DoesNotContain(shopKey, InterfaceLogText());
        }

        private static string InterfaceLogText()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Interface_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }
    }
}
