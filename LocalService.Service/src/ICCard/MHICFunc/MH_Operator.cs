/*
 * Reads, writes, wipes and issues a card whose three data blocks sit in sector CardArea, using a
 * native library the base class loads. Each public operation goes through Handle, which opens the
 * reader on Port, optionally beeps, requests a card and then runs a callback with the device
 * handle. Every callback runs Auth before it touches any block. Each native call goes through a
 * private wrapper that fetches the export by name with Invoke and returns 100 when no delegate
 * comes back. A session with a valid handle ends with rf_exit, which also calls UnLoadDll, and the
 * public methods either return true or throw.
 */
using System;
using System.Text;

namespace LocalService.Service.ICCard.MHICFunc
{
    public class MH_Operator : BaseCardOperator
    {
        /// <summary>
        /// The base class receives the native library name, and every wrapper below looks its
        /// export up through the base Invoke method.
        /// </summary>
        public MH_Operator()
            : base("mwrf32MH.dll")
        {

        }
        #region MH
        /// <summary>
        /// rf_init's delegate returns an int device handle, which Handle requires to be above 0;
        /// the others return a short status, and callers that check it treat anything but 0 as
        /// failure.
        /// </summary>
        private delegate int MH_rf_initDelegate(short port, int baud);
        private delegate short MH_rf_exiteDelegate(int icdev);
        private delegate short MH_rf_beepDelegate(int icdev, int msec);
        private delegate short MH_rf_get_statusDelegate(int icdev, Byte[] state);
        private delegate short MH_rf_load_keyDelegate(int icdev, int mode, int secnr, Byte[] keybuff);
        private delegate short MH_rf_load_key_hexDelegate(int icdev, int mode, int secnr, Byte[] keybuff);
        private delegate short MH_a_hexDelegate(Byte[] asc, Byte[] hex, int len);
        private delegate short MH_rf_cardDelegate(int icdev, int mode, out UInt32 snr);
        private delegate short MH_rf_authenticationDelegate(int icdev, int mode, int secnr);
        private delegate short MH_rf_changeb3Delegate(
            int icdev, int sector, Byte[] keya,
            int B0, int B1, int B2, int B3, int Bk,
            Byte[] keyb
            );
        private delegate short MH_rf_writeDelegate(int icdev, int blocknr, Byte[] databuff);
        private delegate short MH_rf_readDelegate(int icdev, int blocknr, Byte[] databuff);
        private delegate short MH_hex_aDelegate(Byte[] hex, Byte[] asc, int len);

        /// <summary>
        /// Each field is overwritten by its wrapper on every call with a freshly looked-up
        /// delegate, so its value only matters inside that wrapper call.
        /// </summary>
        private MH_rf_initDelegate MH_rf_init;
        private MH_rf_exiteDelegate MH_rf_exit;
        private MH_rf_beepDelegate MH_rf_beep;
        private MH_rf_get_statusDelegate MH_rf_get_status;
        private MH_rf_load_keyDelegate HCE300_rf_load_key;
        private MH_rf_load_key_hexDelegate HCE300_rf_load_key_hex;
        private MH_a_hexDelegate HCE300_a_hex;
        private MH_rf_cardDelegate MH_rf_card;
        private MH_rf_authenticationDelegate MH_rf_authentication;
        private MH_rf_changeb3Delegate MH_rf_changeb3;
        private MH_rf_writeDelegate MH_rf_write;
        private MH_rf_readDelegate MH_rf_read;
        private MH_hex_aDelegate MH_hex_a;

        /// <summary>
        /// Runs one reader session. The port number is parsed from Port as Int16, so a non-numeric
        /// or out-of-range value throws before any native call. rf_init opens the port at 9600
        /// baud, and rf_card in mode 1 must return 0; the serial number it yields is not used
        /// further. Only then does func get the handle. Its result becomes Handle's result, and any
        /// exception, including the ones raised here, reaches the caller.
        /// </summary>
        private bool Handle(Func<int, bool> func)
        {
            var icdev = 0;
            try
            {
                byte[] statekey = new byte[30];

                icdev = rf_init(Int16.Parse(this.Port), 9600);

                // A handle of 0 or below counts as failure to open the port; it also makes the
                // finally block skip rf_exit.
                if (icdev <= 0)
                {
                    throw new Exception("打开串口失败,请检查端口是否占用!");
                }

                // 5 goes to the native msec argument, and the beep's status is not checked.
                if (IsBeep)
                {
                    rf_beep(icdev, 5);
                }

                uint snr;
                if (rf_card(icdev, 1, out snr) != 0)
                {
                    throw new Exception("请求失败,请确认卡片放在读卡器的感应范围内。");
                }

                return func(icdev);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // rf_exit, and with it UnLoadDll, runs only for a handle above 0, whether func
                // succeeded or threw.
                if (icdev > 0)
                    rf_exit(icdev);
            }
        }
        /// <summary>
        /// Loads the password as the key for sector CardArea and authenticates that sector; every
        /// callback runs it before any block read, write or key change. a_hex is told to take 12
        /// ASCII characters of the password. Both native calls use mode 0 and the same sector, and
        /// a non-zero status from either throws.
        /// </summary>
        private void Auth(int icdev, string password)
        {
            Byte[] keybyte = new Byte[7];

            Byte[] oldpass = System.Text.Encoding.ASCII.GetBytes(password);
            a_hex(oldpass, keybyte, 12);

            if (rf_load_key(icdev, 0, CardArea, keybyte) != 0)
            {
                throw new Exception("密码加载失败!");
            }

            if (rf_authentication(icdev, 0, CardArea) != 0)
            {
                throw new Exception("IC卡密码错误!");
            }
        }

        /// <summary>
        /// Rewrites the sector's keys with rf_changeb3. The 12-character newPassword becomes the
        /// 6-byte keya through a_hex, keyb is six 0xff bytes, and B0..B3 and Bk are passed as 0, 0,
        /// 0, 1, 0. Callers run it only after Auth has succeeded in the same session.
        /// </summary>
        private void ChangePassword(int icdev, string newPassword)
        {
            byte[] newpass = System.Text.Encoding.ASCII.GetBytes(newPassword);
            byte[] newkeyb = new byte[6];
            a_hex(newpass, newkeyb, 12);
            byte[] ffkeyb = new byte[6] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            if (rf_changeb3(icdev, CardArea, newkeyb, 0, 0, 0, 1, 0, ffkeyb) != 0)
            {
                throw new Exception("修改IC卡客户库密码失败。");
            }
        }
        /// <summary>
        /// Writes one 16-byte block from a hex string. The value first goes through StrToHex, whose
        /// result must have at least 32 characters, all 0-9, a-f or A-F. Only the first 32
        /// characters go to a_hex, so with a 40-character result the last 8 are ignored.
        /// </summary>
        private void WriteBlock(int icdev, int blocknr, string value)
        {
            //如果不是十六进制数据,那么转换!
            var values = StrToHex(value);

            if (values.Length < 32)
            {
                throw new Exception("请正确输入数据，数据长度不对。");
            }

            // i lives outside the loop so the check below can tell whether the loop stopped early:
            // it breaks at the first non-hex character, leaving i below values.Length.
            int i;
            for (i = 0; i < values.Length; i++)
            {
                if ((values[i] >= '0') && (values[i] <= '9')) continue;
                if ((values[i] >= 'a') && (values[i] <= 'f')) continue;
                if ((values[i] >= 'A') && (values[i] <= 'F')) continue;
                break;
            }

            if (i != values.Length)
            {
                throw new Exception("数据必须为十六进制数。");
            }

            Byte[] logdata1 = new Byte[16];
            Byte[] logdata2 = System.Text.Encoding.ASCII.GetBytes(values);
            a_hex(logdata2, logdata1, 2 * 16);

            if (rf_write(icdev, blocknr, logdata1) != 0)
            {
                throw new Exception("写数据失败");
            }
        }

        /// <summary>
        /// Reads 16 bytes from the block, has hex_a turn them into 32 ASCII characters, and returns
        /// what HexToStr makes of that string.
        /// </summary>
        private string ReadBlock(int icdev, int blocknr)
        {
            Byte[] pData = new Byte[16];
            if (rf_read(icdev, blocknr, pData) != 0)
            {
                throw new Exception("读数据失败!");
            }

            Byte[] pHex = new Byte[32];
            hex_a(pData, pHex, 16);
            string str = System.Text.Encoding.ASCII.GetString(pHex);
            return HexToStr(str);
        }
        #endregion
        /// <summary>
        /// 读数据。
        /// </summary>
        /// <returns></returns>
        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            string _cardStr1 = string.Empty;
            string _cardStr2 = string.Empty;
            string _cardStr3 = string.Empty;

            // The callback fills locals because a lambda cannot capture ref parameters; if Handle
            // throws, the caller's strings keep their old values.
            bool result = Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    // The three strings live in blocks CardArea*4 to CardArea*4+2; for CardArea 3
                    // that is blocks 12, 13 and 14, and block 15 is neither read nor written here.
                    _cardStr1 = ReadBlock(icdev, CardArea * 4);
                    _cardStr2 = ReadBlock(icdev, CardArea * 4 + 1);
                    _cardStr3 = ReadBlock(icdev, CardArea * 4 + 2);

                    return true;
                });

            cardStr1 = _cardStr1;
            cardStr2 = _cardStr2;
            cardStr3 = _cardStr3;

            return result;
        }
        /// <summary>
        /// 写数据。
        /// </summary>
        /// <returns></returns>
        public override bool Write(string cardStr1, string cardStr2, string cardStr3)
        {
            // Writes the three strings to the same blocks Read uses, after Auth with CardPassword.
            // Blocks are written in order, so a failure on the second block leaves the first
            // already written.
            return Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    WriteBlock(icdev, CardArea * 4, cardStr1);
                    WriteBlock(icdev, CardArea * 4 + 1, cardStr2);
                    WriteBlock(icdev, CardArea * 4 + 2, cardStr3);

                    return true;
                });
        }
        /// <summary>
        /// 清空数据，还原数据。
        /// </summary>
        /// <returns></returns>
        public override bool Clear()
        {
            // After the three blocks are written from empty strings, the key becomes
            // "ffffffffffff", which is the key Sendout authenticates with.
            return Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    WriteBlock(icdev, CardArea * 4, "");
                    WriteBlock(icdev, CardArea * 4 + 1, "");
                    WriteBlock(icdev, CardArea * 4 + 2, "");

                    //修改密码
                    ChangePassword(icdev, "ffffffffffff");

                    return true;
                });
        }


        /// <summary>
        /// 发卡。
        /// </summary>
        /// <returns></returns>
        public override bool Sendout(string cardStr1, string cardStr2, string cardStr3)
        {
            // Issues a card: it authenticates with "ffffffffffff", the key Clear leaves behind,
            // and replaces it with CardPassword. Only then does it write the three blocks, in the
            // same session and without a second Auth.
            return Handle((icdev) =>
            {
                Auth(icdev, "ffffffffffff");

                ChangePassword(icdev, CardPassword);

                WriteBlock(icdev, CardArea * 4, cardStr1);
                WriteBlock(icdev, CardArea * 4 + 1, cardStr2);
                WriteBlock(icdev, CardArea * 4 + 2, cardStr3);

                return true;
            });
        }

        /// <summary>
        /// Every wrapper below follows this pattern: look the export up by name, call it when the
        /// lookup yields a delegate of the expected type, and otherwise return 100.
        /// </summary>
        private int rf_init(short port, int baud)
        {
            MH_rf_init = Invoke("rf_init", typeof(MH_rf_initDelegate)) as MH_rf_initDelegate;

            if (MH_rf_init != null)
                return MH_rf_init(port, baud);
            return 100;
        }

        /// <summary>
        /// Calls UnLoadDll after the exit call even when the export lookup fails, in which case
        /// iRet keeps its starting 100.
        /// </summary>
        private short rf_exit(int icdev)
        {
            short iRet = 100;

            MH_rf_exit = Invoke("rf_exit", typeof(MH_rf_exiteDelegate)) as MH_rf_exiteDelegate;
            if (MH_rf_exit != null)
                iRet = MH_rf_exit(icdev);

            UnLoadDll();

            return iRet;
        }

        private short rf_beep(int icdev, int msec)
        {
            MH_rf_beep = Invoke("rf_beep", typeof(MH_rf_beepDelegate)) as MH_rf_beepDelegate;

            if (MH_rf_beep != null)
                return MH_rf_beep(icdev, msec);
            return 100;
        }

        private short rf_get_status(int icdev, Byte[] state)
        {
            MH_rf_get_status = Invoke("rf_get_status", typeof(MH_rf_get_statusDelegate)) as MH_rf_get_statusDelegate;

            if (MH_rf_get_status != null)
                return MH_rf_get_status(icdev, state);
            return 100;
        }

        private short rf_load_key(int icdev, int mode, int secnr, Byte[] keybuff)
        {
            HCE300_rf_load_key = Invoke("rf_load_key", typeof(MH_rf_load_keyDelegate)) as MH_rf_load_keyDelegate;
            if (HCE300_rf_load_key != null)
                return HCE300_rf_load_key(icdev, mode, secnr, keybuff);
            return 100;
        }

        private short rf_load_key_hex(int icdev, int mode, int secnr, Byte[] keybuff)
        {
            HCE300_rf_load_key_hex = Invoke("rf_load_key_hex", typeof(MH_rf_load_key_hexDelegate)) as MH_rf_load_key_hexDelegate;
            if (HCE300_rf_load_key_hex != null)
                return HCE300_rf_load_key_hex(icdev, mode, secnr, keybuff);
            return 100;
        }

        /// <summary>
        /// Auth and ChangePassword pass 12 as len for a key; WriteBlock passes 32 for a 16-byte
        /// block.
        /// </summary>
        private short a_hex(Byte[] asc, Byte[] hex, int len)
        {
            HCE300_a_hex = Invoke("a_hex", typeof(MH_a_hexDelegate)) as MH_a_hexDelegate;

            if (HCE300_a_hex != null)
                return HCE300_a_hex(asc, hex, len);
            return 100;
        }

        /// <summary>
        /// snr is set first so the out parameter has a value when the lookup fails and the native
        /// call is skipped.
        /// </summary>
        private short rf_card(int icdev, int mode, out UInt32 snr)
        {
            snr = 0;
            MH_rf_card = Invoke("rf_card", typeof(MH_rf_cardDelegate)) as MH_rf_cardDelegate;

            if (MH_rf_card != null)
                return MH_rf_card(icdev, mode, out snr);
            return 100;
        }

        private short rf_authentication(int icdev, int mode, int secnr)
        {
            MH_rf_authentication = Invoke("rf_authentication", typeof(MH_rf_authenticationDelegate)) as MH_rf_authenticationDelegate;
            if (MH_rf_authentication != null)
                return MH_rf_authentication(icdev, mode, secnr);
            return 100;
        }

        private short rf_changeb3(int icdev, int sector, Byte[] keya, int B0, int B1, int B2, int B3, int Bk, Byte[] keyb)
        {
            MH_rf_changeb3 = Invoke("rf_changeb3", typeof(MH_rf_changeb3Delegate)) as MH_rf_changeb3Delegate;
            if (MH_rf_changeb3 != null)
                return MH_rf_changeb3(icdev, sector, keya, B0, B1, B2, B3, Bk, keyb);
            return 100;
        }


        private short rf_write(int icdev, int blocknr, Byte[] databuff)
        {
            MH_rf_write = Invoke("rf_write", typeof(MH_rf_writeDelegate)) as MH_rf_writeDelegate;
            if (MH_rf_write != null)
                return MH_rf_write(icdev, blocknr, databuff);
            return 100;
        }

        private short rf_read(int icdev, int blocknr, Byte[] databuff)
        {
            MH_rf_read = Invoke("rf_read", typeof(MH_rf_readDelegate)) as MH_rf_readDelegate;
            if (MH_rf_read != null)
                return MH_rf_read(icdev, blocknr, databuff);
            return 100;
        }

        /// <summary>
        /// ReadBlock calls it with len 16 and a 32-byte output buffer.
        /// </summary>
        private short hex_a(Byte[] hex, Byte[] asc, int len)
        {
            MH_hex_a = Invoke("hex_a", typeof(MH_hex_aDelegate)) as MH_hex_aDelegate;

            if (MH_hex_a != null)
                return MH_hex_a(hex, asc, len);
            return 100;
        }
    }

}
