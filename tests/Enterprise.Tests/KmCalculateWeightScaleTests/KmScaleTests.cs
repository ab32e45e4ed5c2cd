/*
 * Tests the Km scale drivers and the item and camera helpers of KM_ScaleAutoGetItem. Driver tests
 * push text from a virtual serial scale, wait 150 ms for it to arrive, then read the dictionary
 * from GetScaleReturnParams. They check weight parsing, stability, error messages, and short or
 * split reads. The item tests write a kmjxc.ini in the working directory whose ItemInfoPath points
 * at a temporary comma-separated item file, then check the converted items. Both files are deleted
 * in finally blocks so later tests do not pick them up.
 */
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
        /// <summary>
        /// Sends data, waits 150 ms so the bytes arrive, then returns only the Weight entry.
        /// </summary>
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
                // Returns is 1 after a successful Open. The missing-port test below shows -1 on
                // failure.
                Assert.Equal(1, d.Returns);
                // Two decimals are implied: 123 gives 1.23 and 1234 gives 12.34. The two-character
                // read 99 is skipped, and the previous 12.34 is kept.
                Assert.Equal("1.23", Weight(d, scale, "  123     "));
                Assert.Equal("12.34", Weight(d, scale, " 1234     "));
                Assert.Equal("12.34", Weight(d, scale, "99"));
            }
        }

        /// <summary>
        /// Works like Weight but for any driver, and returns the whole dictionary.
        /// </summary>
        static Dictionary<string, string> Poll(CalulateWeight d, VirtualSerialScale scale, string data)
        {
            Dictionary<string, string> r;
            scale.Send(data);
            Thread.Sleep(150);
            d.GetScaleReturnParams(out r);
            return r;
        }

        [Fact]
        public void DaHuaAcsaKeepsItsPortOnASecondOpenAndReportsEachReplyOnItsOwn()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new DaHua_ACSA())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                // The second Open must keep the port usable, since the polls below still expect
                // data.
                d.Open();
                var r = Poll(d, scale, "\x02  1.500 KG");
                Assert.Equal(new[] { "1.500", "True", "" }, new[] { r["Weight"], r["IsStable"], r["ErrorMessage"] });
                // A reply with no readable weight sets IsStable to False and fills ErrorMessage.
                // The next good reply empties ErrorMessage again, so an error does not carry over.
                r = Poll(d, scale, "?????");
                Assert.Equal("False", r["IsStable"]);
                Assert.NotEmpty(r["ErrorMessage"]);
                r = Poll(d, scale, "\x02  1.250 KG");
                Assert.Equal(new[] { "1.250", "True", "" }, new[] { r["Weight"], r["IsStable"], r["ErrorMessage"] });
            }
        }

        [Fact]
        public void DaHuaAcs15Aa1BReadsTheAnswerToItsRequest()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new DaHua_ACS_15AA_1_B())
            {
                // The answering thread starts before Open and waits for the driver's request
                // before replying with 1.500.
                var answer = new Thread(() => { scale.Receive(); scale.Send("\x02  1.500 KG"); });
                answer.Start();
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                Dictionary<string, string> r;
                d.GetScaleReturnParams(out r);
                // Join makes sure the reply was sent before the assert.
                answer.Join();
                Assert.Equal("1.500", r["Weight"]);
            }
        }

        [Fact]
        public void AcsEcoAsiaReportsAFailedReadAsNotStable()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new ACS_ECO_ASIA())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                Dictionary<string, string> r;
                scale.Send("ST,NT,GS,0001,   1.250kg\r\n");
                Thread.Sleep(150);
                d.GetScaleReturnParams(out r);
                Assert.Equal(new[] { "1.250", "True" }, new[] { r["Weight"], r["IsStable"] });
                // A frame that stops after ST,NT resets the weight to 0.000 and IsStable to False.
                scale.Send("ST,NT\r\n");
                Thread.Sleep(150);
                d.GetScaleReturnParams(out r);
                Assert.Equal(new[] { "0.000", "False" }, new[] { r["Weight"], r["IsStable"] });
            }
        }

        [Fact]
        public void KaiShiAcsAbJoinsAFrameSplitOverTwoReads()
        {
            using (var scale = new VirtualSerialScale())
            using (var d = new KaiShiAcsAB())
            {
                d.ScaleInit(new[] { "9600", "8", scale.PortName, "1", "0" });
                d.Open();
                // The first read has the digits but no unit or line end. The second read completes
                // the frame, and 1250 is read as 1.250.
                Poll(d, scale, "   1250  ");
                Assert.Equal("1.250", Poll(d, scale, "  kg        \r\n")["Weight"]);
            }
        }

        [Fact]
        public void OpenOfAMissingPortReportsFailure()
        {
            using (var d = new DaHua_Asc60AB())
            {
                d.ScaleInit(new[] { "9600", "8", "/dev/no-such-scale", "1", "0" });
                // The path does not exist, so Open fails. The driver reports the failure through
                // Returns and Messages instead of throwing.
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
                // The ini names the item file under section YoYo, key ItemInfoPath.
                File.WriteAllText(ini, "[YoYo]\nItemInfoPath=" + itemFile + "\n", Encoding.Default);
                File.WriteAllText(itemFile, "00032,9526,修饰甘油,绝对岩藻三醇修饰甘油,168.00,1,100,瓶\n", Encoding.Default);
                string err;
                var items = new KM_ScaleAutoGetItem().Getitems(out err);
                // Worked example: code 00032 gets a leading 1 and becomes 100032, the third field
                // becomes the name, and 168.00 becomes 16800 cents. price_type comes back as 1,
                // stock as 0 and is_on as 1.
                Assert.Equal(new object[] { "100032", "修饰甘油", 16800, 1, 0, 1 },
                    new object[] { items[0].plu_code, items[0].name, items[0].price, items[0].price_type, items[0].stock, items[0].is_on });
                // A line with too few fields makes the whole load fail: Getitems returns null and
                // fills err, even though the first line is valid.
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

        /// <summary>The stand-in camera shows one still image; each Init after an Uninit starts it again.</summary>
        [Fact]
        public void TheCameraThatInitStartsTakesThePhotos()
        {
            string image = Path.GetTempFileName();
            try
            {
                using (var bmp = new System.Drawing.Bitmap(8, 6))
                {
                    bmp.Save(image, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                Environment.SetEnvironmentVariable("STANDIN_CAMERA_IMAGE", image);
                var scale = new KM_ScaleAutoGetItem();
                string err;
                // Two rounds check that Init succeeds again after Uninit, each time reading the
                // 8-pixel-wide image through the static camera field.
                for (int i = 0; i < 2; i++)
                {
                    Assert.True(scale.Init(out err));
                    Assert.Equal(8, Km_CalculateWeightScale.ObnoRio.AForgeCameraPhoto.GetPhoto(KM_ScaleAutoGetItem.camera).Width);
                    scale.Uninit();
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_CAMERA_IMAGE", null);
                File.Delete(image);
            }
        }

        [Fact]
        public void PriceWithThreeDecimalsIsRoundedToCents()
        {
            string itemFile = Path.GetTempFileName();
            string ini = Environment.CurrentDirectory + "\\kmjxc.ini";
            try
            {
                File.WriteAllText(ini, "[YoYo]\nItemInfoPath=" + itemFile + "\n", Encoding.Default);
                File.WriteAllText(itemFile, "00034,9528,散装果仁,散装果仁,12.346,1,100,kg\n", Encoding.Default);
                string err;
                // 12.346 times 100 is 1234.6, which rounds to 1235 cents.
                Assert.Equal(1235, new KM_ScaleAutoGetItem().Getitems(out err)[0].price);
            }
            finally
            {
                File.Delete(ini);
                File.Delete(itemFile);
            }
        }
    }
}
