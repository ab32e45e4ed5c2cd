/*
 * Drives CardController's Read, Write, Sendout and Clear for several device types against a reader
 * library that keeps each card as a file in the folder named by ICCARD_DIR. A test puts a card on
 * the reader by writing its name to the 'present' file, makes controller calls, then checks the
 * replies and the raw bytes of '<name>.card'. Each test instance makes its own temporary folder,
 * points ICCARD_DIR at it, and deletes it in Dispose.
 */
using System;
using System.IO;
using LocalService.Service.Controllers;
using LocalService.Service.Models;
using LocalService.Service.Models.Card;
using Xunit;

namespace Enterprise.Tests.LocalServiceTests
{
    /// <summary>
    /// CardController through the card operators and the reader stand-in (stubs/ICCardReaders),
    /// which keeps the card on the reader in $ICCARD_DIR.
    /// </summary>
    public class CardControllerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "iccard-test-" + Guid.NewGuid().ToString("N"));
        private readonly CardController controller = new CardController();

        public CardControllerTests()
        {
            Directory.CreateDirectory(dir);
            // Set before any controller call so the reader library finds this test's folder.
            Environment.SetEnvironmentVariable("ICCARD_DIR", dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private void PutCard(string name)
        {
            // Overwrites 'present', so one card is on the reader at a time and switching cards is
            // another call.
            File.WriteAllText(Path.Combine(dir, "present"), name);
        }

        private byte[] CardBytes(string name)
        {
            // The card's raw image; the tests index it by 16-byte block or by byte offset.
            return File.ReadAllBytes(Path.Combine(dir, name + ".card"));
        }

        /// <summary>
        /// Fills the fields shared by Write and Sendout requests, with port '1' and sector 2 unless
        /// given.
        /// </summary>
        private static WriteCardRequest Request(string type, string password, string s1 = null, string s2 = null, string s3 = null, int area = 2)
        {
            return new WriteCardRequest { DeviceType = type, CardPassword = password, Port = "1", CardArea = area, CardStr1 = s1, CardStr2 = s2, CardStr3 = s3 };
        }

        private string Read(string type, string password)
        {
            // Reads sector 2 on port 1; a failed read fails the test with the reply's message.
            JsonResponse r = controller.Read(new ReadCardRequest { DeviceType = type, CardPassword = password, Port = "1", CardArea = 2 });
            Assert.True(r.IsSuccess, r.Message);
            // Data's fields are read through reflection, by property name.
            Func<string, object> field = name => r.Data.GetType().GetProperty(name).GetValue(r.Data);
            // Fields join with '|', so absent fields leave empty slots, e.g. 'M002|Li|7' or 'x||'.
            return field("CardStr1") + "|" + field("CardStr2") + "|" + field("CardStr3");
        }

        /// <summary>
        /// Each row breaks one rule: sector 0 or 16 is outside 1 to 15, '01' is no known device
        /// type, an empty password is refused, and port '5' is outside 0 to 4 (device '7' takes a
        /// null password, so it reaches the port check).
        /// </summary>
        [Theory]
        [InlineData("1", "ffffffffffff", "1", 0, "扇区必须是[1~15]之间的数字")]
        [InlineData("1", "ffffffffffff", "1", 16, "扇区必须是[1~15]之间的数字")]
        [InlineData("01", "ffffffffffff", "1", 2, "未支持的设备类型标识")]
        [InlineData("1", "", "1", 2, "密码参数不能为空")]
        [InlineData("7", null, "5", 2, "错误的端口设置（0~4）")]
        public void Read_refuses_bad_requests_before_any_reader(string type, string password, string port, int area, string message)
        {
            // No card is put on the reader, so these replies come from request checks alone.
            JsonResponse r = controller.Read(new ReadCardRequest { DeviceType = type, CardPassword = password, Port = port, CardArea = area });
            Assert.False(r.IsSuccess);
            Assert.Equal(message, r.Message);
        }

        [Fact]
        public void Write_then_read_keeps_each_cards_data()
        {
            PutCard("card1");
            Assert.True(controller.Write(Request("1", "ffffffffffff", "M001", "Zhang", "10.50")).IsSuccess);
            PutCard("card2");
            Assert.True(controller.Write(Request("1", "ffffffffffff", "M002", "Li", "7")).IsSuccess);

            // Each card keeps its own fields: card2 reads back its data, and card1 put back still
            // reads its own.
            Assert.Equal("M002|Li|7", Read("1", "ffffffffffff"));
            PutCard("card1");
            Assert.Equal("M001|Zhang|10.50", Read("1", "ffffffffffff"));
            // the text goes onto the card as its bytes, zero-padded to the 16-byte block (sector 2 = block 8)
            Assert.Equal(new byte[] { 0x4D, 0x30, 0x30, 0x31, 0, 0 }, new ArraySegment<byte>(CardBytes("card1"), 8 * 16, 6));
        }

        [Fact]
        public void Read_without_a_card_fails_with_the_readers_message()
        {
            // No card was put on the reader here.
            JsonResponse r = controller.Read(new ReadCardRequest { DeviceType = "2", CardPassword = "ffffffffffff", Port = "1", CardArea = 2 });
            Assert.False(r.IsSuccess);
            Assert.Equal("请求失败,请确认卡片放在读卡器的感应范围内。", r.Message);
        }

        [Fact]
        public void Sendout_sets_the_card_password_and_only_it_opens_the_card()
        {
            PutCard("vip");
            // Sendout with '123456abcdef' makes that the card's key, after which the default
            // 'ffffffffffff' is refused.
            Assert.True(controller.Sendout(Request("2", "123456abcdef", "VIP", "Wang", "1")).IsSuccess);

            JsonResponse wrong = controller.Read(new ReadCardRequest { DeviceType = "2", CardPassword = "ffffffffffff", Port = "1", CardArea = 2 });
            Assert.False(wrong.IsSuccess);
            Assert.Equal("IC卡密码错误!", wrong.Message);
            Assert.Equal("VIP|Wang|1", Read("2", "123456abcdef"));
            // key A of sector 2's trailer (block 11) holds the packed password
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0xAB, 0xCD, 0xEF }, new ArraySegment<byte>(CardBytes("vip"), 11 * 16, 6));
        }

        [Fact]
        public void Sle4442_card_stores_fields_joined_by_percent_and_read_drops_spaces()
        {
            PutCard("c4442");
            Assert.True(controller.Sendout(Request("3", "abc123", "A 1", "B", "C")).IsSuccess);

            // The space stored in 'A 1' is gone on read, giving 'A1'.
            Assert.Equal("A1|B|C", Read("3", "abc123"));
            // Device '3' stores the fields joined by '%', 'A 1%B%C', from offset 1024 + 32 of the
            // card file.
            Assert.Equal("A 1%B%C", System.Text.Encoding.ASCII.GetString(CardBytes("c4442"), 1024 + 32, 7));
        }

        [Fact]
        public void Rf_u010_opens_a_new_card_with_the_factory_key_and_reads_back_the_text_written()
        {
            PutCard("u010");
            // The card is new, yet the write with password '123456abcdef' is expected to succeed,
            // and the text, including non-ASCII characters and a tab, to read back unchanged.
            Assert.True(controller.Write(Request("6", "123456abcdef", "M001", "张三", "a\tb")).IsSuccess);

            Assert.Equal("M001|张三|a\tb", Read("6", "123456abcdef"));
        }

        [Fact]
        public void Yle280_clear_zeroes_the_three_blocks()
        {
            PutCard("yle");
            Assert.True(controller.Write(Request("5", "ffffffffffff", "M001", "Zhang", "10.50")).IsSuccess);
            Assert.Equal("M001|Zhang|10.50", Read("5", "ffffffffffff"));

            // Clear zeroes sector 2's three data blocks, 8 to 10: 48 bytes from offset 8 * 16 =
            // 128.
            Assert.True(controller.Clear(new ClearCardRequest { DeviceType = "5", CardPassword = "ffffffffffff", Port = "1", CardArea = 2 }).IsSuccess);
            Assert.Equal(new byte[48], new ArraySegment<byte>(CardBytes("yle"), 8 * 16, 48));
        }

        [Fact]
        public void Sle4442_sendout_of_long_fields_stays_in_the_48_byte_area()
        {
            PutCard("long4442");
            // Joined, the fields take 30 + 1 + 30 + 1 + 1 = 63 bytes, more than the 48-byte area,
            // so they are cut at 48: thirty 'A's, '%' and seventeen 'B's (30 + 1 + 17 = 48).
            Assert.True(controller.Sendout(Request("3", "abc123", new string('A', 30), new string('B', 30), "C")).IsSuccess);

            // the data area is offset 32 to 80 of the card memory; the bytes after it stay zero
            Assert.Equal(new string('A', 30) + "%" + new string('B', 17), System.Text.Encoding.ASCII.GetString(CardBytes("long4442"), 1024 + 32, 48));
            Assert.Equal(new byte[176], new ArraySegment<byte>(CardBytes("long4442"), 1024 + 80, 176));
        }

        [Fact]
        public void Magnetic_card_reader_needs_no_password()
        {
            PutCard("mag");
            // Device '7' takes a null password; with only the first field given, the read shows
            // two empty fields after it.
            Assert.True(controller.Write(Request("7", null, "6222021234567890=2512")).IsSuccess);
            Assert.Equal("6222021234567890=2512||", Read("7", null));
        }
    }
}
