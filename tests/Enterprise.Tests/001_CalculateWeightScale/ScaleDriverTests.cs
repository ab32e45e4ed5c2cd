using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Threading;
using CalculateWeightScale;
using ScaleSim;
using Xunit;

namespace Enterprise.Tests.CalculateWeightScaleTests
{
    public class ScaleDriverTests
    {
        static string[] Com(string port) { return new[] { "9600", "8", port, "1", "0" }; }

        /// <summary>
        /// A scale answering each poll command with the next frame (the last one again when they
        /// run out); commands holds what it got.
        /// </summary>
        static VirtualSerialScale Scale(List<string> commands, params string[] frames)
        {
            var queue = new Queue<string>(frames);
            var scale = new VirtualSerialScale();
            string last = null;
            scale.AnswerLines(c => { lock (commands) commands.Add(c); return last = queue.Count > 0 ? queue.Dequeue() : last; });
            return scale;
        }

        /// <summary>BiCai reads the answer to the poll before; polls are spaced as the POS timer spaces them.</summary>
        static Dictionary<string, string> Poll(CalulateWeight d)
        {
            Dictionary<string, string> r;
            d.GetScaleReturnParams(out r);
            Thread.Sleep(250);
            return r;
        }

        [Fact]
        public void BiCaiReadsStableNetWeightAndKeepsItOnABadFrame()
        {
            var commands = new List<string>();
            using (var scale = Scale(commands, "ST,NT,  1.250kg", "US,GS,  0.000kg", "ST,NT,1.2X4kg"))
            using (var d = new BiCai_ECO_ASIA())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                Poll(d);
                var r = Poll(d);
                Assert.Equal(new[] { "1.250", "True", "True", "False" }, new[] { r["Weight"], r["IsStable"], r["IsSuttle"], r["IsZero"] });
                r = Poll(d);
                Assert.Equal(new[] { "0.000", "False", "False", "True" }, new[] { r["Weight"], r["IsStable"], r["IsSuttle"], r["IsZero"] });
                Assert.Equal("0.000", Poll(d)["Weight"]);
                Assert.Equal("eco00000", commands[0]);
            }
        }

        [Fact]
        public void BiCaiSendsTareInPollCommandAndRefusesTareOverTenKg()
        {
            var commands = new List<string>();
            using (var scale = Scale(commands, "ST,GS,  1.250kg", "ST,GS,  9.000kg"))
            using (var d = new BiCai_ECO_ASIA())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                Poll(d);
                Poll(d);
                d.SendTare("");
                Poll(d);
                d.SendTare("");
                Assert.Equal("eco01250", commands[2]);
                Assert.Equal("1.250", Poll(d)["TareWeight"]);
            }
        }

        /// <summary>The port is opened here: Mono's SerialPort lacks ReceivedBytesThreshold, which VivaScale4211.Open sets.</summary>
        [Theory]
        [InlineData("12.5", "001250")]
        [InlineData("", "000000")]
        [InlineData("12345.678", "123467")]
        public void VivaSendsUnitPriceAsSixAsciiDigits(string price, string digits)
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new VivaScale4211())
            {
                d.SerialPortCurrentInstance = new SerialPort(scale.PortName);
                d.SerialPortCurrentInstance.Open();
                d.IsOpened = true;
                d.SendPriceCommandToScale(price);
                var expected = new List<byte> { 0x04, 0x02, 0x30, 0x31, 0x1B };
                expected.AddRange(Encoding.ASCII.GetBytes(digits));
                expected.AddRange(new byte[] { 0x1B, 0x03 });
                Assert.Equal(expected.ToArray(), scale.Receive());
            }
        }

        [Fact]
        public void FactoryListsScaleTypesAndRefusesNoScale()
        {
            DataTable t = weightCalculateFactory.GetWeightSacleTypeList();
            Assert.Equal("0", t.Rows[0]["ScaleType"]);
            Assert.Single(t.Select("ScaleType = 'BiCai_ECO_ASIA'"));
            decimal w, tare;
            string msg;
            weightCalculateFactory.GetWeightFromScale("0", Com("x"), null, out w, out tare, out msg);
            Assert.Equal(-1m, w);
            Assert.NotEmpty(msg);
        }

        [Fact]
        public void FactoryDoublesWeightWhenJinFlagIsSet()
        {
            using (var scale = Scale(new List<string>(), "ST,NT,  0.250kg"))
            {
                try
                {
                    Dictionary<string, string> r;
                    weightCalculateFactory.ScaleInit("bicai_eco_asia", new[] { "9600", "8", scale.PortName, "1", "0", "1" });
                    weightCalculateFactory.GetScaleReturnParams("BiCai_ECO_ASIA", out r);
                    Thread.Sleep(250);
                    weightCalculateFactory.GetScaleReturnParams("BiCai_ECO_ASIA", out r);
                    Assert.Equal("0.500", r["Weight"]);
                }
                finally
                {
                    weightCalculateFactory.Close("BiCai_ECO_ASIA");
                    weightCalculateFactory.ScaleInit("", new[] { "", "", "", "", "", "0" });
                }
            }
        }
    }
}
