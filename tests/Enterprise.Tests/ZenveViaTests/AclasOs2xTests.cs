/*
 * Drives the Aclas_os2x driver through a VirtualSerialScale: each test calls ScaleInit with the
 * virtual port name third, opens the driver, has the scale send bytes, waits, then reads the
 * string dictionary from GetScaleReturnParams. One test splits a frame to check that partial data
 * is held until the rest arrives.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ScaleSim;
using Xunit;
using ZenveVia;

namespace Enterprise.Tests.ZenveViaTests
{
    public class AclasOs2xTests
    {
        /// <summary>SOH STX status sign weight(6) 3 bytes ETX EOT, as GetWeight looks for it.</summary>
        static byte[] Frame(char status, char sign, string weight)
        {
            // Frame('S', '+', "01.250") gives 15 bytes: four header bytes, the nine bytes of
            // "01.250kg " and the two closing bytes.
            var f = new List<byte> { 1, 2, (byte)status, (byte)sign };
            f.AddRange(Encoding.ASCII.GetBytes(weight + "kg "));
            f.AddRange(new byte[] { 3, 4 });
            return f.ToArray();
        }

        static Dictionary<string, string> Read(Aclas_os2x d, VirtualSerialScale scale, byte[] bytes)
        {
            Dictionary<string, string> r;
            scale.Send(bytes);
            // The pause gives the driver time to take in the sent bytes before the values are
            // read.
            Thread.Sleep(150);
            d.GetScaleReturnParams(out r);
            return r;
        }

        [Theory]
        [InlineData('S', '+', "01.250", "1.250", "True", "False", "False")]
        [InlineData('S', '-', "01.250", "1.250", "False", "True", "False")]
        [InlineData('S', '+', "------", "0", "False", "False", "True")]
        public void ReadsWeightAndStableOverloadUnderloadFlags(char status, char sign, string weight, string kg, string stable, string over, string below)
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new Aclas_os2x())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                var r = Read(d, scale, Frame(status, sign, weight));
                // Per the rows, leading zeros are dropped (01.250 becomes 1.250), a minus sign
                // gives IsOverLoad, and a dashed weight gives 0 with IsBelowLoad.
                Assert.Equal(new[] { kg, stable, over, below }, new[] { r["Weight"], r["IsStable"], r["IsOverLoad"], r["IsBelowLoad"] });
            }
        }

        [Fact]
        public void ASecondOpenKeepsReadingTheOpenPort()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new Aclas_os2x())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                // Calling Open again on an open driver must leave the port reading.
                d.Open();
                Assert.Equal("1.250", Read(d, scale, Frame('S', '+', "01.250"))["Weight"]);
            }
        }

        [Fact]
        public void JoinsAFrameSplitAcrossTwoReadsKeepingTheLastWeightMeanwhile()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new Aclas_os2x())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                Read(d, scale, Frame('S', '+', "01.250"));
                byte[] f = Frame('S', '+', "02.500");
                // The first six bytes end before the closing bytes, so the last full weight,
                // 1.250, is still reported until the remaining nine bytes arrive.
                Assert.Equal("1.250", Read(d, scale, new List<byte>(f).GetRange(0, 6).ToArray())["Weight"]);
                Assert.Equal("2.500", Read(d, scale, new List<byte>(f).GetRange(6, f.Length - 6).ToArray())["Weight"]);
            }
        }
    }
}
