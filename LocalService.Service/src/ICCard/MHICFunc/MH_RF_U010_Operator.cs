/*
 * Reads and writes three blocks of one sector on a card through exports of mwhrf_bj.dll, which the
 * base class's Invoke resolves by name on every call. Read and Write both start with Init, which
 * opens the USB reader into the icdev field, optionally beeps, selects the card and authenticates
 * sector CardArea, first with the all-f default key and then with CardPassword. They then process
 * blocks CardArea*4 to CardArea*4+2 in order, and their finally blocks close the handle, which
 * also unloads the DLL. Block bytes travel as hex text, converted by the DLL's a_hex and hex_a and
 * by the base class's StrToHex and HexToStr.
 */
using System;
using System.Collections.Generic;
using System.Text;
//深圳冥海乐饱和式读卡器
namespace LocalService.Service.ICCard.MHICFunc
{
    public class MH_RF_U010_Operator : BaseCardOperator
    {
        /// <summary>
        /// Starts at -1 and is overwritten by each Init. The finally blocks close only a positive
        /// handle, so a failed open leaves nothing to close.
        /// </summary>
        int icdev = -1;   //冥海的是整数32位的
        MH_RF_U010_rf_usbopenDelegate MH_RF_U010_rf_usbopen = null;
        MH_RF_U010_rf_beepDelegate MH_RF_U010_rf_beep = null;
        MH_RF_U010_rf_cardDelegate MH_RF_U010_rf_card = null;
        MH_RF_U010_a_hexDelegate MH_RF_U010_a_hex = null;
        MH_RF_U010_rf_usbcloseDelegate HCE300_rf_usbclose = null;
        MH_RF_U010_rf_load_keyDelegate MH_RF_U010_rf_load_key = null;
        MH_RF_U010_rf_authenticationDelegate MH_RF_U010_rf_authentication = null;
        MH_RF_U010_rf_readDelegate MH_RF_U010_rf_read = null;
        MH_RF_U010_hex_aDelegate MH_hex_a = null;
        MH_RF_U010_rf_writeDelegate MH_RF_U010_rf_write = null;

        public MH_RF_U010_Operator()
            : base("mwhrf_bj.dll")
        {
        }

        /// <summary>
        /// Returns true or throws, never false, so when Init returns, the callers' if (Init())
        /// always enters its body.
        /// </summary>
        private bool Init()
        {
            try
            {
                icdev = rf_usbopen();
                if (icdev <= 0)
                {
                    throw new Exception("打开USB口失败,请检查端口是否占用!");
                }

                if (IsBeep)
                {
                    // The beep's status is not checked, so a failed beep does not stop the
                    // operation.
                    rf_beep(icdev, 5);
                }

                //初始化卡密码
                Byte mode = 1;
                Byte[] snr = new byte[5];
                Int16 status = rf_card(icdev, mode, snr);

                // A nonzero status from rf_card stops Init with an exception before any key is
                // loaded.
                if (status != 0)
                {
                    throw new Exception("请求失败,请确认卡片放在读卡器的感应范围内。");
                }

                byte[] keys = new byte[17];
                byte[] keyb = new byte[7];
                // The new 17-byte array is replaced by the 12 bytes that GetBytes returns. a_hex
                // packs these 12 hex characters into the first 6 bytes of keyb, which rf_load_key
                // then stores for sector CardArea with mode 0.
                keys = System.Text.Encoding.ASCII.GetBytes("ffffffffffff");
                a_hex(keys, keyb, 12);
                // rf_load_key's status is ignored; only the authentication result below decides
                // whether the key worked.
                rf_load_key(icdev, 0, CardArea, keyb);
                // The login mode here is 0, the same as the retry below.
                status = rf_authentication(icdev, 0, CardArea); //用第CardArea扇区验证A密钥；加载密钥到密码缓冲区

                if (status != 0)//如果不是默认密码，则需要用设置的卡片密码来登陆扇区
                {
                    byte[] mkeys = new byte[17];
                    byte[] mkeyb = new byte[7];
                    // CardPassword is converted the same way, so a_hex reads its first 12
                    // characters as hex. The card is selected again with rf_card before this key
                    // is loaded and authentication is retried.
                    mkeys = Encoding.ASCII.GetBytes(CardPassword);
                    a_hex(mkeys, mkeyb, 12);
                    rf_card(icdev, mode, snr);
                    rf_load_key(icdev, 0, CardArea, mkeyb);
                    Int16 stataus = rf_authentication(icdev, 0, CardArea);
                    // Only this second failure is reported, as a wrong card password.
                    if (stataus != 0)
                    {
                        throw new Exception("IC卡密码错误!");
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;

        }

        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            bool result = false;
            try
            {
                if (Init())
                {
                    //共有扇区。从0开始
                    List<int> blockNums = new List<int>();
                    // Blocks are numbered four per sector, so sector s covers 4s to 4s+3 and only
                    // the first three are used. For example, CardArea 2 gives blocks 8, 9 and 10.
                    blockNums.Add(CardArea * 4);
                    blockNums.Add(CardArea * 4 + 1);
                    blockNums.Add(CardArea * 4 + 2);

                    List<string> result1 = new List<string>();
                    foreach (int Rblock in blockNums)
                    {
                        short status;
                        int i = 0;
                        byte[] bs = new byte[16];
                        byte[] bss = new byte[32];

                        for (i = 0; i < 16; i++) bs[i] = 0x00;//初始化
                        for (i = 0; i < 32; i++) bss[i] = 0x00;//初始化

                        // Any failed block throws at once, so the ref strings are left unchanged
                        // even when earlier blocks were read.
                        status = rf_read(icdev, Rblock, bs);
                        if (status != 0)
                        {
                            throw new Exception("读数据失败!");
                        }
                        else//成功读取
                        {
                            // hex_a turns the 16 bytes into 32 hex characters; for example, bytes
                            // 0x41 0x42 become the characters 4142. That text is passed to
                            // HexToStr.
                            hex_a(bs, bss, 16);//获取16进制的内容
                            string temp = System.Text.Encoding.ASCII.GetString(bss);

                            result1.Add(HexToStr(temp));
                        }
                    }

                    // The list follows blockNums, so block 4s fills cardStr1, 4s+1 fills cardStr2
                    // and 4s+2 fills cardStr3.
                    cardStr1 = result1[0];
                    cardStr2 = result1[1];
                    cardStr3 = result1[2];

                    result = true;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                // rf_usbclose also unloads the DLL, so the next Read or Write resolves every
                // export again.
                if (icdev>0)
                {
                    rf_usbclose(icdev);
                }
            }
            return result;
        }

        public override bool Write(string cardStr1, string cardStr2, string cardStr3)
        {
            bool result = false;
            try
            {
                if (Init())
                {

                    //共有扇区。从0开始
                    Dictionary<int, string> writeStrs = new Dictionary<int, string>();
                    // Null counts as empty, and an empty value is written as a zeroed block.
                    writeStrs.Add(CardArea * 4, cardStr1 == null ? "" : cardStr1);
                    writeStrs.Add(CardArea * 4 + 1, cardStr2 == null ? "" : cardStr2);
                    writeStrs.Add(CardArea * 4 + 2, cardStr3 == null ? "" : cardStr3);

                    foreach (int wblock in writeStrs.Keys)
                    {
                        short status;
                        byte[] wx = new byte[16];
                        byte[] w = new byte[32];

                        // Each value must yield at least 32 hex characters from StrToHex, or it
                        // throws. By then, blocks earlier in the loop have already been written.
                        string WStr = StrToHex(writeStrs[wblock]);
                        if (WStr.Length < 32)
                        {
                            throw new Exception("请正确输入数据，数据长度不对。");
                        }

                        w = System.Text.Encoding.ASCII.GetBytes(WStr);


                        // a_hex converts only the first 32 characters into the 16 bytes of wx, so
                        // hex text beyond one block is not written.
                        a_hex(w, wx, 32);
                        status = rf_write(icdev, wblock, wx);//写数据
                        if (status != 0)
                        {
                            throw new Exception("写数据失败");
                        }

                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                
                throw ex;
            }
            finally
            {
                if (icdev > 0)
                {
                    rf_usbclose(icdev);
                }

            }
            return result;
        }

        /// <summary>
        /// Writes empty strings to all three blocks, which Write stores as zeroed blocks.
        /// </summary>
        public override bool Clear()
        {
            return Write("","","");
        }

        public override bool Sendout(string cardStr1, string cardStr2, string cardStr3)
        {
            // Sendout always throws NotSupportedException for this reader.
            throw new NotSupportedException();
        }

        private int rf_usbopen()
        {
            // A null result means the export was not found, and the wrapper then returns 100
            // instead of calling it. The same pattern holds for each wrapper below.
            MH_RF_U010_rf_usbopen = Invoke("rf_usbopen", typeof(MH_RF_U010_rf_usbopenDelegate)) as MH_RF_U010_rf_usbopenDelegate;
            if (MH_RF_U010_rf_usbopen != null)
                return MH_RF_U010_rf_usbopen();
            else
                return 100;
        }

        private short rf_beep(int icdev, int msec)
        {
            MH_RF_U010_rf_beep = Invoke("rf_beep", typeof(MH_RF_U010_rf_beepDelegate)) as MH_RF_U010_rf_beepDelegate;
            if (MH_RF_U010_rf_beep != null)
                return MH_RF_U010_rf_beep(icdev, msec);
            else
                return 100;
        }

        private short rf_card(int icdev, int mode, byte[] snr)
        {
            MH_RF_U010_rf_card = Invoke("rf_card", typeof(MH_RF_U010_rf_cardDelegate)) as MH_RF_U010_rf_cardDelegate;
            if (MH_RF_U010_rf_card != null)
                return MH_RF_U010_rf_card(icdev, mode, snr);
            else
                return 100;
        }

        private short a_hex(byte[] asc, byte[] hex, int len)
        {
            MH_RF_U010_a_hex = Invoke("a_hex", typeof(MH_RF_U010_a_hexDelegate)) as MH_RF_U010_a_hexDelegate;
            if (MH_RF_U010_a_hex != null)
                return MH_RF_U010_a_hex(asc, hex, len);
            else
                return 100;
        }

        private short rf_usbclose(int icdev)
        {
            short res = 100;
            // The close export is called only if it was resolved, but the DLL is unloaded either
            // way, and the status from the close is returned.
            HCE300_rf_usbclose = Invoke("rf_usbclose", typeof(MH_RF_U010_rf_usbcloseDelegate)) as MH_RF_U010_rf_usbcloseDelegate;
            if (HCE300_rf_usbclose != null)
                res = HCE300_rf_usbclose(icdev);

            UnLoadDll();

            return res;
        }

        private short rf_load_key(int icdev, int mode, int secnr, byte[] keybuff)
        {
            MH_RF_U010_rf_load_key = Invoke("rf_load_key", typeof(MH_RF_U010_rf_load_keyDelegate)) as MH_RF_U010_rf_load_keyDelegate;
            if (MH_RF_U010_rf_load_key != null)
                return MH_RF_U010_rf_load_key(icdev, mode, secnr, keybuff);
            else
                return 100;
        }

        private short rf_authentication(int icdev, int mode, int secnr)
        {
            MH_RF_U010_rf_authentication = Invoke("rf_authentication", typeof(MH_RF_U010_rf_authenticationDelegate)) as MH_RF_U010_rf_authenticationDelegate;
            if (MH_RF_U010_rf_authentication != null)
                return MH_RF_U010_rf_authentication(icdev, mode, secnr);
            else
                return 100;
        }

        private short rf_read(int icdev, int blocknr, byte[] databuff)
        {
            MH_RF_U010_rf_read = Invoke("rf_read", typeof(MH_RF_U010_rf_readDelegate)) as MH_RF_U010_rf_readDelegate;
            if (MH_RF_U010_rf_read != null)
                return MH_RF_U010_rf_read(icdev, blocknr, databuff);
            else
                return 100;
        }

        private short hex_a(byte[] hex, byte[] asc, int len)
        {
            MH_hex_a = Invoke("hex_a", typeof(MH_RF_U010_hex_aDelegate)) as MH_RF_U010_hex_aDelegate;
            if (MH_hex_a != null)
                return MH_hex_a(hex, asc, len);
            else
                return 100;
        }

        private short rf_write(int icdev, int blocknr, byte[] databuff)
        {
            MH_RF_U010_rf_write = Invoke("rf_write", typeof(MH_RF_U010_rf_writeDelegate)) as MH_RF_U010_rf_writeDelegate;
            if (MH_RF_U010_rf_write != null)
                return MH_RF_U010_rf_write(icdev, blocknr, databuff);
            else
                return 100;
        }

        /// <summary>
        /// These delegate signatures mirror the imports in MH_RF_U010_Common: each returns a short
        /// status except rf_usbopen, which returns an int handle.
        /// </summary>
        private delegate short MH_RF_U010_a_hexDelegate(byte[] asc, byte[] hex, int len);

        private delegate short MH_RF_U010_hex_aDelegate(byte[] hex, byte[] asc, int len);

        private delegate short MH_RF_U010_rf_authenticationDelegate(int icdev, int mode, int secnr);

        private delegate short MH_RF_U010_rf_beepDelegate(int icdev, int msec);

        private delegate short MH_RF_U010_rf_cardDelegate(int icdev, int mode, byte[] snr);

        private delegate short MH_RF_U010_rf_load_keyDelegate(int icdev, int mode, int secnr, byte[] keybuff);

        private delegate short MH_RF_U010_rf_readDelegate(int icdev, int blocknr, byte[] databuff);

        private delegate short MH_RF_U010_rf_usbcloseDelegate(int icdev);

        private delegate int MH_RF_U010_rf_usbopenDelegate();

        private delegate short MH_RF_U010_rf_writeDelegate(int icdev, int blocknr, byte[] databuff);
    }
}
