/*
 * Drives a contactless card reader through functions resolved by name from mwrf32.dll at run time,
 * and implements read, write, clear and issue on three blocks of one sector. Each public operation
 * hands a lambda to Handle. Handle checks the library, opens the port, checks the reader,
 * optionally beeps, then resets, finds and selects a card, runs the lambda with the device handle,
 * and closes the device in a finally block. Inside the lambda, Auth must succeed before any block
 * is touched. The block helpers convert between text and 16-byte blocks using the library's hex
 * routines. Each private wrapper looks up its export again on every call and returns 100 when the
 * lookup yields null.
 */
using System;
using System.Text;

namespace LocalService.Service.ICCard.MTICFunc
{
    /// <summary>
    /// Port, IsBeep, CardArea, CardPassword, Invoke, UnLoadDll, StrToHex and HexToStr are not
    /// declared in this class. CardArea picks the sector, and the blocks used are CardArea*4
    /// through CardArea*4+2.
    /// </summary>
    public class MT_Operator : BaseCardOperator
    {
        #region 实现需要的接口
        /// <summary>
        /// Passes the library file name to the base class; the exports below are looked up by name
        /// through the base's Invoke.
        /// </summary>
        public MT_Operator()
            : base("mwrf32.dll")
            { }
        // 逻辑操作太过复杂，先封装起来（核心算法：硬件封装的动态库）
        private bool Handle(Func<int, bool> func)
        {
            // Starts at 0 so the finally block can tell whether rf_init produced a handle; only a
            // positive value is passed to rf_exit.
            int icdev = 0;
            try
            {
                // lib_ver must return 0 before the port is opened; the 30-byte buffer is only a
                // place for the library to write into.
                byte[] ver = new byte[30];
                if (lib_ver(ver) != 0)
                {
                    throw new Exception("读取软件版本号!");
                }
                // ntype 端口，Readbaud 串口波特率，基本为9600
                icdev = rf_init(Convert.ToInt16(Port), 9600);
                // rf_init's result serves as both status and handle: zero or negative means
                // failure, and a positive value is kept as icdev for every later call.
                if (icdev <= 0)
                {
                    throw new Exception("初始化串口失败!");
                }
                byte[] state = new byte[30];
                // From here on icdev is positive, so any step that throws still reaches rf_exit in
                // the finally block.
                if (rf_get_status(icdev, state) != 0)
                {
                    throw new Exception("获取读写器硬件版本号失败!");
                }
                // The beep's return value is ignored, so a failed beep never stops the operation.
                if (IsBeep)
                {
                    rf_beep(icdev, 5);
                }

                //对ISO14443-A卡复位（3毫秒）
                rf_reset(icdev, 3);
                // rf_reset's result is not checked, so the card request is the first card step
                // whose failure throws. Request, anticollision and select must run in this order,
                // because the serial number from rf_anticoll is what rf_select takes.
                UInt16 TagType_Str = 0;
                //寻卡函数
                if (rf_request(icdev, 1, out TagType_Str) != 0)
                {
                    throw new Exception("寻卡请求失败,请确认卡片放在读卡器的感应范围内!");
                }

                UInt32 psncode = 0;
                //防冲撞
                if (rf_anticoll(icdev, 0, out psncode) != 0)
                {
                    throw new Exception("响应失败!");
                }

                byte size = 0;
                //选卡
                if (rf_select(icdev, psncode, out size) != 0)
                {
                    throw new Exception("选卡失败!");
                }
                // The lambda's result becomes Handle's result. All four public operations return
                // true from their lambdas, so callers learn of failures only as exceptions.
                return func(icdev);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after both success and exception. rf_exit also calls the base's UnLoadDll,
                // so that call happens only when a handle was obtained.
                if (icdev > 0)
                {
                    rf_exit(icdev);
                }
            }
        }
        // 密码认证
        private void Auth(int icdev, string password)
        {
            // The first attempt uses the fixed key text: a_hex converts its 12 ASCII hex
            // characters into cardKey, 6 bytes for 12 characters, and rf_load_key stores it for
            // sector CardArea with mode 0.
            byte[] tempstr = new byte[17];
            byte[] cardKey = new byte[7];
            tempstr = System.Text.Encoding.ASCII.GetBytes("ffffffffffff");
            a_hex(tempstr, cardKey, 12);
            // The result of this first load is not checked; only the authentication result decides
            // whether the password path runs.
            rf_load_key(icdev, 0, CardArea, cardKey);
            //密码校验
            Int16 flag = rf_authentication(icdev, 0, CardArea);
            // A nonzero result means the fixed key did not authenticate, so the card is found
            // again and the caller's password is tried. If the fixed key succeeds, the password is
            // never used.
            if (flag != 0)
            {
                UInt16 TagType_Str = 0;
                byte psize = 0;
                UInt32 psncode = 0;
                // 首先重新拿到卡片
                rf_request(icdev, 1, out TagType_Str);
                // The return codes of these three calls are ignored, so a failed re-selection
                // shows up only as a failure of the load or authentication below.
                rf_anticoll(icdev, 0, out psncode);
                rf_select(icdev, psncode, out psize);

                byte[] tempstr1 = new byte[17];
                byte[] cardKey1 = new byte[7];
                // a_hex is told to read 12 characters, so the password is expected to supply at
                // least 12 ASCII hex characters; any characters past the twelfth are not used.
                tempstr1 = System.Text.Encoding.ASCII.GetBytes(password);
                a_hex(tempstr1, cardKey1, 12);
                // Unlike the first attempt, both the load and the authentication are checked here,
                // and either failure throws.
                if (rf_load_key(icdev, 0, CardArea, cardKey1) != 0)
                {
                    throw new Exception("密码装入读写模块RAM时失败!");
                }
                if (rf_authentication(icdev, 0, CardArea) != 0)
                {
                    throw new Exception("IC卡密码错误!");
                }
            }
        }
        // 修改密码
        private void ChangePassword(int icdev, string newPassword)
        { 
            // Key A comes from the first 12 characters of newPassword and key B from the fixed
            // text, each converted by a_hex into a 7-byte buffer.
            byte[] txtKeyA = new byte[7];
            byte[] temp = System.Text.Encoding.ASCII.GetBytes(newPassword);
            a_hex(temp, txtKeyA, 12);

            byte[] txtKeyB = new byte[7];
            byte[] temp1 = System.Text.Encoding.ASCII.GetBytes("fffffffffffff");
            a_hex(temp1, txtKeyB, 12);

            // Rewrites sector CardArea's keys with fixed B0..B3 and Bk values, and a nonzero
            // result throws. Read, Write and Clear pass CardPassword to Auth, which matches the
            // key A that Sendout sets here.
            if (rf_changeb3(icdev, CardArea, txtKeyA, 0, 0, 0, 1, 0x69, txtKeyB) != 0)
            {
                throw new Exception("修改IC卡客户库密码失败。");
            }
            
        }
        // 写块数据
        private void WriteBlock(int icdev, int blocknr, string value)
        { 
            // A block is 16 bytes, and a_hex converts exactly 32 hex characters, so at least 32
            // are required. For example, a hex form of 20 characters throws, while one of 40
            // characters keeps only its first 32.
            string data = StrToHex(value);

            if (data.Length < 32)
            {
                throw new Exception("请正确输入数据，数据长度不对。");
            }

            int i = 0;
            while (i < data.Length)
            {
                i++;
            }
            if (i != data.Length)
            {
                throw new Exception("数据必须为十六进制数。");
            }
            // writedata is the 16-byte image sent to rf_write for block blocknr; a nonzero result
            // throws.
            byte[] writedata = new byte[16];
            byte[] tempstr = System.Text.Encoding.ASCII.GetBytes(data);
            a_hex(tempstr, writedata, 32);
            if (rf_write(icdev, blocknr, writedata) != 0)
            {
                throw new Exception("写数据失败");
            }
        }
        // 读块数据
        private string ReadBlock(int icdev, int blocknr)
        { 
            // rf_read fills 16 bytes, and hex_a expands them into 32 ASCII hex characters. Those
            // are decoded as ASCII, turned back into text by HexToStr, and trimmed, so leading and
            // trailing whitespace is not returned.
            byte[] readdata = new byte[16];
            if (rf_read(icdev, blocknr, readdata) != 0)
            {
                throw new Exception("读数据失败!");
            }
            byte[] showdata = new byte[32];
            hex_a(readdata, showdata, 16);
            string result = System.Text.Encoding.ASCII.GetString(showdata);
            return HexToStr(result).Trim();
        }
        /// <summary>
        /// 读取卡信息
        /// </summary>
        /// <param name="cardStr1"></param>
        /// <param name="cardStr2"></param>
        /// <param name="cardStr3"></param>
        /// <returns></returns>
        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            // Locals are used because a lambda cannot capture ref parameters. They are copied to
            // the ref arguments only after Handle returns, so if any step throws, the caller's
            // strings stay unchanged.
            string _cardStr1 = string.Empty;
            string _cardStr2 = string.Empty;
            string _cardStr3 = string.Empty;
            bool ret = Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    // Reads the first three blocks of sector CardArea in order; for CardArea 2
                    // these are blocks 8, 9 and 10. Block CardArea*4+3 is never read or written
                    // through ReadBlock or WriteBlock.
                    _cardStr1 = ReadBlock(icdev, CardArea * 4);
                    _cardStr2 = ReadBlock(icdev, CardArea * 4 + 1);
                    _cardStr3 = ReadBlock(icdev, CardArea * 4 + 2);
                    return true;
                }
                );
            cardStr1 = _cardStr1;
            cardStr2 = _cardStr2;
            cardStr3 = _cardStr3;
            return ret;
        }
        /// <summary>
        /// 写卡
        /// </summary>
        /// <param name="cardStr1"></param>
        /// <param name="cardStr2"></param>
        /// <param name="cardStr3"></param>
        /// <returns></returns>
        public override bool Write(string cardStr1, string cardStr2, string cardStr3)
        {
            // Authenticates with CardPassword, then writes the three blocks in order, so a failure
            // on a later block leaves the earlier ones already written.
            return Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    WriteBlock(icdev, CardArea * 4, cardStr1);
                    WriteBlock(icdev, CardArea * 4 + 1, cardStr2);
                    WriteBlock(icdev, CardArea * 4 + 2, cardStr3);
                   
                    return true;
                }
                );
        }
        /// <summary>
        /// 清空卡
        /// </summary>
        /// <returns></returns>
        public override bool Clear()
        {
            return Handle((icdev) =>
                {
                    Auth(icdev, CardPassword);

                    // The blocks are written before the key is changed, so the writes run in the
                    // session that Auth opened; ChangePassword then sets key A from the fixed
                    // text.
                    WriteBlock(icdev, CardArea * 4, "");
                    WriteBlock(icdev, CardArea * 4 + 1, "");
                    WriteBlock(icdev, CardArea * 4 + 2, "");

                    ChangePassword(icdev, "fffffffffffff");

                    return true;
                }
                );
        }
        /// <summary>
        /// 发卡
        /// </summary>
        /// <returns></returns>
        public override bool Sendout(string cardStr1,string cardStr2,string cardStr3)
        {
            // Auth starts from the fixed key text here. Only its first 12 characters are
            // converted, so both attempts inside Auth use the same key.
            return Handle((icdev) =>
                {
                    Auth(icdev, "fffffffffffff");
                    // 此处修改卡密码
                    ChangePassword(icdev, CardPassword);
                    
                    // The key has already been changed above, so if one of these writes throws,
                    // the card keeps the new key with only some blocks written.
                    WriteBlock(icdev, CardArea * 4, cardStr1);
                    WriteBlock(icdev, CardArea * 4 + 1, cardStr2);
                    WriteBlock(icdev, CardArea * 4 + 2, cardStr3);

                    return true;
                }
                );
        }
        #endregion

        #region 定义DLL函数指向（接口构建模式）：要求DLL必须在指定路径下，否则不能指向成功
        /// <summary>
        /// Each delegate type mirrors one export's signature, and its field holds the latest
        /// binding. Every wrapper overwrites its field on each call, so no field carries state
        /// between calls.
        /// </summary>
        private delegate int MT_rf_initDelegate(Int16 port, int baud);
        MT_rf_initDelegate MT_rf_init;
        private delegate Int16 MT_rf_exiteDelegate(int icdev);
        MT_rf_exiteDelegate MT_rf_exit;
        private delegate Int16 MT_rf_beepDelegate(int icdev, int msec);
        MT_rf_beepDelegate MT_rf_beep;
        private delegate Int16 MT_rf_get_statusDelegate(int icdev, byte[] state);
        MT_rf_get_statusDelegate MT_rf_get_status;
        private delegate Int16 MT_rf_load_keyDelegate(int icdev, int mode, int secnr, byte[] keybuff);
        /// <summary>
        /// The key-loader fields are named HCE300_ but follow the same pattern as the MT_ fields.
        /// </summary>
        MT_rf_load_keyDelegate HCE300_rf_load_key;
        private delegate Int16 MT_rf_load_key_hexDelegate(int icdev, int mode, int secnr, byte[] keybuff);
        MT_rf_load_key_hexDelegate HCE300_rf_load_key_hex;
        private delegate Int16 MT_a_hexDelegate(byte[] asc, byte[] hex, int len);
        MT_a_hexDelegate MT_a_hex;
        private delegate Int16 MT_rf_cardDelegate(int icdev, int mode, out UInt32 snr);
        MT_rf_cardDelegate MT_rf_card;
        private delegate Int16 MT_rf_authenticationDelegate(int icdev, int mode, int secnr);
        MT_rf_authenticationDelegate MT_rf_authentication;
        private delegate Int16 MT_rf_changeb3Delegate(int icdev, int sector, byte[] keya, int B0, int B1, int B2, int B3, int Bk, byte[] keyb);
        MT_rf_changeb3Delegate MT_rf_changeb3;
        private delegate Int16 MT_rf_writeDelegate(int icdev, int blocknr, byte[] databuff);
        MT_rf_writeDelegate MT_rf_write;
        private delegate Int16 MT_rf_readDelegate(int icdev, int blocknr, byte[] databuff);
        MT_rf_readDelegate MT_rf_read;
        private delegate Int16 MT_hex_aDelegate(byte[] hex, byte[] asc, int len);
        MT_hex_aDelegate MT_hex_a;
        private delegate Int16 MT_rf_resetDelegate(int icdev, int msec);
        MT_rf_resetDelegate MT_rf_reset;
        private delegate Int16 MT_lib_verDelegate(byte[] ver);
        MT_lib_verDelegate MT_lib_ver;
        private delegate Int16 MT_rf_requestDelegate(int icdev, int mode, out UInt16 tagtype);
        MT_rf_requestDelegate MT_rf_request;
        private delegate Int16 MT_rf_anticollDelegate(int icdev, int bcnt, out UInt32 snr);
        MT_rf_anticollDelegate MT_rf_anticoll;
        private delegate Int16 MT_rf_selectDelegate(int icdev, UInt32 snr, out byte size);
        MT_rf_selectDelegate MT_rf_select;

        #endregion

        #region 具体硬件实现（调用DLL方法）

        /// <summary>
        /// Every wrapper has this shape: look up the export by name with the base's Invoke, call it
        /// if the cast succeeds, and otherwise return 100.
        /// </summary>
        private int rf_init(Int16 port, int baud){
            MT_rf_init = Invoke("rf_init", typeof(MT_rf_initDelegate)) as MT_rf_initDelegate;
            if(MT_rf_init!=null )
                return MT_rf_init(port, baud);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
         }
        /// <summary>
        /// Unlike the other wrappers, UnLoadDll runs after the call whether or not the export was
        /// found; a missing rf_exit still returns 100, and the unload still happens.
        /// </summary>
        private Int16 rf_exit(int icdev){
            Int16 result = 100;
            MT_rf_exit = Invoke("rf_exit", typeof(MT_rf_exiteDelegate)) as MT_rf_exiteDelegate;
            if (MT_rf_exit != null)
                result = MT_rf_exit(icdev);
            UnLoadDll();
            return result;
        }
        private Int16 rf_beep(int icdev, int msec)
        {
            MT_rf_beep = Invoke("rf_beep", typeof(MT_rf_beepDelegate)) as MT_rf_beepDelegate;
            if (MT_rf_beep != null)
                return MT_rf_beep(icdev, msec);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_get_status(int icdev, byte[] state)
        {
            MT_rf_get_status = Invoke("rf_get_status", typeof(MT_rf_get_statusDelegate)) as MT_rf_get_statusDelegate;
            if (MT_rf_get_status != null)
                return MT_rf_get_status(icdev, state);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_load_key(int icdev, int mode, int secnr, byte[] keybuff)
        {
            HCE300_rf_load_key = Invoke("rf_load_key", typeof(MT_rf_load_keyDelegate)) as MT_rf_load_keyDelegate;
            if (HCE300_rf_load_key != null)
                return HCE300_rf_load_key(icdev, mode, secnr, keybuff);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_load_key_hex(int icdev, int mode, int secnr, byte[] keybuff)
        {
            HCE300_rf_load_key_hex = Invoke("rf_load_key_hex", typeof(MT_rf_load_key_hexDelegate)) as MT_rf_load_key_hexDelegate;
            if (HCE300_rf_load_key_hex != null)
                return HCE300_rf_load_key_hex(icdev, mode, secnr, keybuff);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        /// <summary>
        /// At the call sites in this class, len counts input characters: 12 for a key and 32 for a
        /// block.
        /// </summary>
        private Int16 a_hex(byte[] asc, byte[] hex, int len)
        {
            MT_a_hex = Invoke("a_hex", typeof(MT_a_hexDelegate)) as MT_a_hexDelegate;
            if (MT_a_hex != null)
                return MT_a_hex(asc, hex, len);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_card(int icdev, int mode, out UInt32 snr)
        {
            // snr is set to 0 first because C# requires out parameters to be assigned before the
            // return of 100. The same holds in rf_request, rf_anticoll and rf_select.
            snr = 0;
            MT_rf_card = Invoke("rf_card", typeof(MT_rf_cardDelegate)) as MT_rf_cardDelegate;
            if (MT_rf_card != null)
                return MT_rf_card(icdev, mode, out snr);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_authentication(int icdev, int mode, int secnr)
        {
            MT_rf_authentication = Invoke("rf_authentication", typeof(MT_rf_authenticationDelegate)) as MT_rf_authenticationDelegate;
            if (MT_rf_authentication != null)
                return MT_rf_authentication(icdev, mode, secnr);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_changeb3(int icdev, int sector, byte[] keya, int B0, int B1, int B2, int B3, int Bk, byte[] keyb)
        {
            MT_rf_changeb3 = Invoke("rf_changeb3", typeof(MT_rf_changeb3Delegate)) as MT_rf_changeb3Delegate;
            if (MT_rf_changeb3 != null)
                return MT_rf_changeb3(icdev, sector, keya, B0, B1, B2, B3, Bk, keyb);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_write(int icdev, int blocknr, byte[] databuff)
        {
            MT_rf_write = Invoke("rf_write", typeof(MT_rf_writeDelegate)) as MT_rf_writeDelegate;
            if (MT_rf_write != null)
                return MT_rf_write(icdev, blocknr, databuff);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_read(int icdev, int blocknr, byte[] databuff)
        {
            MT_rf_read = Invoke("rf_read", typeof(MT_rf_readDelegate)) as MT_rf_readDelegate;
            if (MT_rf_read != null)
                return MT_rf_read(icdev, blocknr, databuff);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        /// <summary>
        /// Here len counts input bytes: ReadBlock passes 16 and receives 32 characters.
        /// </summary>
        private Int16 hex_a(byte[] hex, byte[] asc, int len)
        {
            MT_hex_a = Invoke("hex_a", typeof(MT_hex_aDelegate)) as MT_hex_aDelegate;
            if (MT_hex_a != null)
                return MT_hex_a(hex, asc, len);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_reset(int icdev, int msec)
        {
            MT_rf_reset = Invoke("rf_reset", typeof(MT_rf_resetDelegate)) as MT_rf_resetDelegate;
            if (MT_rf_reset != null)
                return MT_rf_reset(icdev, msec);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        /// <summary>
        /// Handle calls this first, and its result gates opening the port.
        /// </summary>
        private Int16 lib_ver(byte[] ver)
        {
            MT_lib_ver = Invoke("lib_ver", typeof(MT_lib_verDelegate)) as MT_lib_verDelegate;
            if (MT_lib_ver != null)
                return MT_lib_ver(ver);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_request(int icdev, int mode, out UInt16 tagtype)
        {
            tagtype = 0;
            MT_rf_request = Invoke("rf_request", typeof(MT_rf_requestDelegate)) as MT_rf_requestDelegate;
            if (MT_rf_request != null)
                return MT_rf_request(icdev, mode, out tagtype);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_anticoll(int icdev, int bcnt, out UInt32 snr)
        {
            snr = 0;
            MT_rf_anticoll = Invoke("rf_anticoll", typeof(MT_rf_anticollDelegate)) as MT_rf_anticollDelegate;
            if (MT_rf_anticoll != null)
                return MT_rf_anticoll(icdev, bcnt, out snr);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        private Int16 rf_select(int icdev, UInt32 snr, out byte size)
        {
            size = 0;
            MT_rf_select = Invoke("rf_select", typeof(MT_rf_selectDelegate)) as MT_rf_selectDelegate;
            if (MT_rf_select != null)
                return MT_rf_select(icdev, snr, out size);
            return 100;//只有dll没有正确指向的时候才会为null，返回100  
        }
        #endregion
    }
}
