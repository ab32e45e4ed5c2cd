using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Km_CalculateWeightScale;
using Km_CalculateWeightScale.Km_ScaleAll;
using ScaleSim;
using Xunit;

namespace Enterprise.Tests.KmCalculateWeightScaleTests
{
    public class KmScaleTests
    {
        static string Weight(DaHua_Asc60AB d, VirtualSerialScale scale, string data)
        {
            Dictionary<string, string> r;
            scale.Send(data);
            Thread.Sleep(150);
            d.GetScaleReturnParams(out r);
            return r["Weight"];
        }

        [Fact]
        public void DaHuaAsc60ReadsTwoDecimalWeightsAndSkipsShortReads()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new DaHua_Asc60AB())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                Assert.Equal(1, d.Returns);
                Assert.Equal("1.23", Weight(d, scale, "  123     "));
                Assert.Equal("12.34", Weight(d, scale, " 1234     "));
                Assert.Equal("12.34", Weight(d, scale, "99"));
            }
        }

        [Fact]
        public void OpenOfAMissingPortReportsFailure()
        {
            using (var d = new DaHua_Asc60AB())
            {
                d.ScaleInit(new[] { "9600", "8", "/dev/no-such-scale", "1", "0" });
                d.Open();
                Assert.Equal(-1, d.Returns);
                Assert.NotEmpty(d.Messages);
            }
        }

        [Fact]
        public void LocalItemsBecomeRecognitionItemsWithPrefixedCodeAndPriceInCents()
        {
            string itemFile = Path.GetTempFileName();
            string ini = Environment.CurrentDirectory + "\\kmjxc.ini";
            try
            {
                File.WriteAllText(ini, "[YoYo]\nItemInfoPath=" + itemFile + "\n", Encoding.Default);
                File.WriteAllText(itemFile, "00032,9526,修饰甘油,绝对岩藻三醇修饰甘油,168.00,1,100,瓶\n", Encoding.Default);
                string err;
                var items = new KM_ScaleAutoGetItem().Getitems(out err);
                Assert.Equal(new object[] { "100032", "修饰甘油", 16800, 1, 0, 1 },
                    new object[] { items[0].plu_code, items[0].name, items[0].price, items[0].price_type, items[0].stock, items[0].is_on });
                File.AppendAllText(itemFile, "00033,9527,x\n", Encoding.Default);
                Assert.Null(new KM_ScaleAutoGetItem().Getitems(out err));
                Assert.NotEmpty(err);
            }
            finally
            {
                File.Delete(ini);
                File.Delete(itemFile);
            }
        }
    }
}
