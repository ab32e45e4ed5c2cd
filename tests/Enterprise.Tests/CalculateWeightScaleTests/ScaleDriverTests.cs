/*
 * Exercises the serial scale drivers against a virtual serial scale that either answers commands
 * or pushes frames, and checks the weight, stability, net, zero and tare values each driver
 * reports in the dictionary from GetScaleReturnParams. Most tests call ScaleInit with the
 * five-value array from Com, then Open, then feed frames and read. Polling drivers are fed through
 * Scale, which also records every command sent. Streaming drivers get frames sent directly,
 * followed by a short sleep before the read. Factory tests use the static weightCalculateFactory,
 * so tests that set up a scale there close or reset it in a finally block to keep later tests
 * unaffected.
 */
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
        /// <summary>
        /// Builds the ScaleInit parameter array with the port name in the third slot and the other
        /// four values fixed. The doubling factory test builds its own array because it needs a
        /// sixth value.
        /// </summary>
        static string[] Com(string port) { return new[] { "9600", "8", port, "1", "0" }; }

        /// <summary>
        /// A scale answering each poll command with the next frame (the last one again when they
        /// run out); commands holds what it got.
        /// </summary>
        static VirtualSerialScale Scale(List<string> commands, params string[] frames)
        {
            // Frames are handed out in order, one per command received. Once the queue is empty
            // the callback returns the last frame again, so a test may poll more times than it has
            // frames.
            var queue = new Queue<string>(frames);
            var scale = new VirtualSerialScale();
            string last = null;
            // The lambda records the command while holding a lock on the list, then stores the
            // frame it returns in last so that frame can be repeated.
            scale.AnswerLines(c => { lock (commands) commands.Add(c); return last = queue.Count > 0 ? queue.Dequeue() : last; });
            return scale;
        }

        /// <summary>BiCai reads the answer to the poll before; polls are spaced as the POS timer spaces them.</summary>
        static Dictionary<string, string> Poll(CalulateWeight d)
        {
            Dictionary<string, string> r;
            d.GetScaleReturnParams(out r);
            // Without the pause the next read could come before the reply has arrived and find
            // nothing new.
            Thread.Sleep(250);
            return r;
        }

        [Fact]
        public void BiCaiReadsStableNetWeightAndKeepsItOnABadFrame()
        {
            var commands = new List<string>();
            // Poll 1 sends eco00000 and gets frame 1, which poll 2 reads: ST is stable, NT is net,
            // and 1.250 is not zero. Poll 3 reads frame 2: US is unstable, GS is gross, and 0.000
            // is zero. Poll 4 reads the frame with an X in its digits, and the weight stays 0.000.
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
                // A zero tare is written as five digits, 00000, after the eco prefix.
                Assert.Equal("eco00000", commands[0]);
            }
        }

        [Fact]
        public void BiCaiSendsTareInPollCommandAndRefusesTareOverTenKg()
        {
            var commands = new List<string>();
            // Poll 2 reads 1.250, and the first SendTare takes it as the tare. No command is sent
            // at that point. The tare rides on the third command, sent by poll 3, as eco01250:
            // 1.250 written as five digits without the point.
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
                // Poll 3 read 9.000 before the second SendTare, and after that request the
                // reported tare is still 1.250.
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
                // Worked example: 12.5 becomes 001250, the price times 100 padded to six digits.
                // An empty price gives six zeros, and a price too large for six digits still comes
                // out as exactly six digits.
                d.SendPriceCommandToScale(price);
                // The six digits sit between fixed leading and trailing bytes, and Receive returns
                // everything the driver wrote, so the whole frame is compared.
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
            // Row 0 is the "0" entry, the choice meaning no scale.
            Assert.Equal("0", t.Rows[0]["ScaleType"]);
            Assert.Single(t.Select("ScaleType = 'BiCai_ECO_ASIA'"));
            decimal w, tare;
            string msg;
            // With scale type "0" the factory reads nothing: the weight comes back as -1 and msg
            // says why.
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
                    // The sixth value "1" turns on doubling, so 0.250 from the scale reads 0.500.
                    // As with BiCai, the first call only polls and the second call, 250 ms later,
                    // reads the answer.
                    weightCalculateFactory.ScaleInit("bicai_eco_asia", new[] { "9600", "8", scale.PortName, "1", "0", "1" });
                    weightCalculateFactory.GetScaleReturnParams("BiCai_ECO_ASIA", out r);
                    Thread.Sleep(250);
                    weightCalculateFactory.GetScaleReturnParams("BiCai_ECO_ASIA", out r);
                    Assert.Equal("0.500", r["Weight"]);
                }
                finally
                {
                    weightCalculateFactory.Close("BiCai_ECO_ASIA");
                    // The factory is static, so the scale is closed and the sixth value is set
                    // back to "0". Otherwise later factory tests would see doubled weights.
                    weightCalculateFactory.ScaleInit("", new[] { "", "", "", "", "", "0" });
                }
            }
        }

        [Fact]
        public void U215cnReadsTheReplyToItsOwnPoll()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new KaiShi_CAS_PLUS_U215CN())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // The answering thread waits until the poll arrives and then replies. The 1.250 in
                // the result comes from that reply, so this driver reads the answer to its own
                // poll in one call.
                var answer = new Thread(() => { scale.Receive(); scale.Send("\x02  1.250 KG"); });
                answer.Start();
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                // Join makes sure the answering thread has finished before the assert.
                answer.Join();
                Assert.Equal("1.250", r["Weight"]);
            }
        }

        /// <summary>The vendor library (lf_pos_dll) is not here, so every read throws.</summary>
        [Fact]
        public void LongFeiReportsAFailedReadAsAnError()
        {
            using (var d = new LongFei_ACS_CS())
            {
                Dictionary<string, string> r;
                // No ScaleInit or Open is called. The failed read comes back in ErrorMessage
                // instead of being thrown.
                d.GetScaleReturnParams(out r);
                Assert.NotEmpty(r["ErrorMessage"]);
            }
        }

        [Fact]
        public void AcsG310ReadsTheReplyToItsPollAfterASecondOpen()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new ACS_G310())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // The second Open must leave the port usable, which the read below checks.
                d.Open();
                var answer = new Thread(() => { scale.Receive(); scale.Send("1.250"); });
                answer.Start();
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                answer.Join();
                Assert.Equal("1.250", r["Weight"]);
            }
        }

        [Fact]
        public void DaHua15ABCeShiReadsAReplyShorterThanSevenCharacters()
        {
            var commands = new List<string>();
            // The four-digit reply 1250 is read as 1.250, with three decimals implied. Poll 1
            // sends P and gets the reply that poll 2 reads.
            using (var scale = Scale(commands, "1250\r\n"))
            using (var d = new DaHua_15AB_CeShi())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                Poll(d);
                Assert.Equal("1.250", Poll(d)["Weight"]);
                Assert.Equal("P", commands[0]);
            }
        }

        [Fact]
        public void DaHua30ABReportsAFrameItCannotReadAsUnstable()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new DaHua_30AB())
            {
                Dictionary<string, string> r;
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // The scale pushes this frame without being asked. Of the three numbers, the first
                // is the weight, so 1250 gives 1.250. The 200 ms sleep lets the bytes arrive
                // before the read.
                scale.Send("   1250   5000  6250");
                Thread.Sleep(200);
                d.GetScaleReturnParams(out r);
                Assert.Equal(new[] { "1.250", "True" }, new[] { r["Weight"], r["IsStable"] });
                // A non-digit inside the weight field makes the reading unstable.
                scale.Send("  12X50   5000  6250");
                Thread.Sleep(200);
                d.GetScaleReturnParams(out r);
                Assert.Equal("False", r["IsStable"]);
            }
        }

        [Fact]
        public void HengDingReadsTheNewestFrameOfARead()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new HengDing_1800())
            {
                // The end of an earlier frame, then two whole frames (01 02, 'S', weight, state).
                var bytes = new List<byte> { 0x20, 0x00 };
                foreach (string w in new[] { " 01.000", " 01.250" })
                {
                    bytes.AddRange(new byte[] { 0x01, 0x02, (byte)'S' });
                    bytes.AddRange(Encoding.ASCII.GetBytes(w + "kg   "));
                    bytes.Add(0x00);
                }
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // Both frames arrive in one read, and the later 1.250 wins over 1.000. The two
                // leading bytes must not be taken for a frame.
                scale.Send(bytes.ToArray());
                Thread.Sleep(200);
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                Assert.Equal(new[] { "1.250", "True" }, new[] { r["Weight"], r["IsStable"] });
            }
        }

        [Fact]
        public void LinLuoReadsANegativeWeightAndJoinsAFrameSplitAcrossTwoReads()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new LinLuoAcs_15())
            {
                Dictionary<string, string> r;
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // The first read holds a whole negative frame plus the start of the next. "-
                // 0.075" drops the space and gives -0.075. The leftover "ST,NT,+0" is kept and
                // joined to the next read to form +000.080, which is reported as 0.080.
                scale.Send("ST,NT,- 0.075 kg,09:41:20\r\nST,NT,+0");
                Thread.Sleep(200);
                d.GetScaleReturnParams(out r);
                Assert.Equal("-0.075", r["Weight"]);
                scale.Send("00.080 kg,09:41:21\r\n");
                Thread.Sleep(200);
                d.GetScaleReturnParams(out r);
                Assert.Equal("0.080", r["Weight"]);
            }
        }

        /// <summary>The driver class is internal; the POS reaches it through the factory.</summary>
        [Fact]
        public void PuRuiXunReadsTheNewestOfTwoRepliesInOneRead()
        {
            using (var scale = new VirtualSerialScale())
            {
                try
                {
                    // Each reply: STX, "zero,stable,?,tare,weight", CR, ETX, LF.
                    weightCalculateFactory.ScaleInit("PuRuiXun_AW100", Com(scale.PortName));
                    // Two replies arrive in one send, and the later weight, 00001.250, is reported
                    // as 1.250. No Open is called, so the factory's ScaleInit leaves the port
                    // ready to read.
                    scale.Send("\u00020,1,0,0.000,00001.000\r\u0003\n\u00020,1,0,0.000,00001.250\r\u0003\n");
                    Thread.Sleep(100);
                    Dictionary<string, string> r;
                    weightCalculateFactory.GetScaleReturnParams("PuRuiXun_AW100", out r);
                    Assert.Equal(new[] { "1.250", "True" }, new[] { r["Weight"], r["IsStable"] });
                }
                finally
                {
                    // Closing in finally releases the port the factory holds even when an assert
                    // fails.
                    weightCalculateFactory.Close("PuRuiXun_AW100");
                }
            }
        }

        [Fact]
        public void TScaleReadsANegativeWeightWithSpacesAfterTheSign()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new TScale())
            {
                d.ScaleInit(Com(scale.PortName));
                d.Open();
                // Spaces between the sign and the digits are dropped, so "-  0.125" gives -0.125.
                scale.Send("ST,NT,-  0.125,kg\r");
                Thread.Sleep(200);
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                Assert.Equal("-0.125", r["Weight"]);
            }
        }

        [Fact]
        public void ZhiQiPollsWithoutThrowingWhenItsPortCannotOpen()
        {
            using (var d = new ZhiQi_PC())
            {
                // The port path does not exist. Neither Open nor the read below throws, and the
                // read reports the weight as not stable.
                d.ScaleInit(Com("/dev/no-such-scale"));
                d.Open();
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                Assert.Equal("False", r["IsStable"]);
            }
        }

        /// <summary>ACS_UAPS_T opens through its vendor library, which is not installed here, so Open throws.</summary>
        [Fact]
        public void FactoryDropsAScaleThatFailedToOpenAndSaysWhy()
        {
            try
            {
                decimal w, tare;
                string msg;
                weightCalculateFactory.ScaleInit("ACS_UAPS_T", Com("x"));
                // Because the scale did not open, GetWeightFromScale returns -1 with a message
                // instead of a weight.
                weightCalculateFactory.GetWeightFromScale("ACS_UAPS_T", Com("x"), null, out w, out tare, out msg);
                Assert.Equal(-1m, w);
                Assert.False(string.IsNullOrEmpty(msg));
            }
            finally
            {
                weightCalculateFactory.Close("ACS_UAPS_T");
            }
        }
    }
}
