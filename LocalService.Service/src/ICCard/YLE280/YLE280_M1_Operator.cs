/*
 * Drives an M1 card on the YLE280 reader through YLE280_API.dll. It resolves each vendor export by
 * name at call time and treats any nonzero status as failure, where 100 means the export was not
 * found. Read and Write each run Init first: it opens the reader, reads the serial number, selects
 * the card, optionally beeps, and authenticates the sector given by CardArea, first with the
 * default key and then with CardPassword. A sector spans four blocks: the first three carry the
 * three strings and the fourth is authenticated as the control block. Each finally block halts the
 * card and closes the reader, and closing also unloads the library.
 */
using log4net;
using System;
using System.Text;

namespace LocalService.Service.ICCard.YLE280
{
    public class YLE280_M1_Operator : BaseCardOperator
    {
        /// <summary>
        /// Status returned by YLE280_Open. Init goes on only when it is 0.
        /// </summary>
        int icdev = 0;
        /// <summary>
        /// Last vendor status, shared by Init and WriteBlock for their error messages.
        /// </summary>
        int st;

        /// <summary>
        /// 打开读卡器指针
        /// </summary>
        /// <param name="inComPort"></param>
        /// <returns></returns>
        private delegate int YLE280_M1_YLE280_OpenDelegate(int inComPort);
        /// <summary>
        /// Each delegate field holds the export most recently resolved by its wrapper below. The
        /// wrapper overwrites it on every call.
        /// </summary>
        private YLE280_M1_YLE280_OpenDelegate YLE280_M1_YLE280_Open;


        /// <summary>
        /// 关闭读卡器
        /// </summary>
        /// <returns></returns>
        private delegate int YLE280_M1_YLE280_CloseDelegate();
        private YLE280_M1_YLE280_CloseDelegate YLE280_M1_YLE280_Close;

        /// <summary>
        /// 获得卡序列号
        /// </summary>
        /// <param name="serialNoBuff"></param>
        /// <returns></returns>
        private delegate int YLE280_M1_YLE280_GetSerialNoDelegate(byte[] serialNoBuff);
        private YLE280_M1_YLE280_GetSerialNoDelegate YLE280_M1_YLE280_GetSerialNo;

        /// <summary>
        /// 选卡
        /// </summary>
        /// <param name="serialNoBuff"></param>
        /// <returns></returns>
        private delegate int YLE280_M1_YLE280_SelectCardDelegate(byte[] serialNoBuff);
        private YLE280_M1_YLE280_SelectCardDelegate YLE280_M1_YLE280_SelectCard;

        /// <summary>
        /// 蜂鸣
        /// </summary>
        /// <param name="inTime"></param>
        /// <returns></returns>
        private delegate int YLE280_M1_YLE280_PlayBuzzerDelegate(int inTime);
        private YLE280_M1_YLE280_PlayBuzzerDelegate YLE280_M1_YLE280_PlayBuzzer;

        /// <summary>
        /// 密码字符串转成HEX 数据
        /// </summary>
        /// <param name="inStr"></param>
        /// <param name="outHex"></param>
        /// <returns></returns>
        private delegate int YLE280_M1_UB_Str2HexDelegate(byte[] inStr, byte[] outHex);
        private YLE280_M1_UB_Str2HexDelegate YLE280_M1_UB_Str2Hex;

        /// <summary>
        /// Loads a 6-byte key for a sector. Authentication then checks that key against the card.
        /// </summary>
        private delegate int YLE280_M1_YLE280_TransKeyDelegate(int inSectorNo, byte[] inKeybuff);
        private YLE280_M1_YLE280_TransKeyDelegate YLE280_M1_YLE280_TransKey;

        private delegate int YLE280_M1_YLE280_AuthenticationDelegate(int inSectorNo, int inBlockNo, int inMode);
        private YLE280_M1_YLE280_AuthenticationDelegate YLE280_M1_YLE280_Authentication;

        private delegate int YLE280_M1_YLE280_HaltCardDelegate();
        private YLE280_M1_YLE280_HaltCardDelegate YLE280_M1_YLE280_HaltCard;

        private delegate int YLE280_M1_YLE280_ReadBlockDelegate(int inBlockNo, byte[] readBuff, int inMode);
        private YLE280_M1_YLE280_ReadBlockDelegate YLE280_M1_YLE280_ReadBlock;


        /// <summary>
        /// Converts inLen raw bytes into hex text written to outStr.
        /// </summary>
        private delegate int YLE280_M1_UB_Hex2StrDelegate(byte[] inHex, int inLen, byte[] outStr);
        private YLE280_M1_UB_Hex2StrDelegate YLE280_M1_UB_Hex2Str;


        private delegate int YLE280_M1_YLE280_WriteBlockDelegate(int inBlockNo, byte[] writeBuff, int inMode);
        private YLE280_M1_YLE280_WriteBlockDelegate YLE280_M1_YLE280_WriteBlock;


        /// <summary>
        /// The base constructor loads YLE280_API.dll from the assembly folder and throws if the
        /// file is missing.
        /// </summary>
        public YLE280_M1_Operator() : base("YLE280_API.dll")
        {
        }

        /// <summary>
        /// Either returns true or throws. Every failed step throws with the vendor status in the
        /// message, and the caller's finally still halts and closes.
        /// </summary>
        private bool Init()
        {
            try
            {
                //打开读卡器
                icdev = YLE280_Open(0);
                // The reader is opened with 0 as its port argument. Any nonzero result aborts.
                if (icdev != 0)
                {
                    throw new Exception("初始化失败！异常状态：" + icdev);
                }

                //读卡序列号
                byte[] cardNo = new byte[10];
                st = YLE280_GetSerialNo(cardNo);
                if (st != 0)
                {
                    throw new Exception("读取卡序列号失败!异常状态：" + st);
                }

                //选择卡类型
                byte[] tagType = new byte[10];
                int lbret = YLE280_SelectCard(tagType);
                if (lbret != 0)
                {
                    throw new Exception("选择卡类型失败!异常状态：" + lbret);
                }

                if (IsBeep)
                {
                    YLE280_PlayBuzzer(10);
                }

                //先用默认密码FFFFFFFFFFFF认证
                byte[] passwords = new byte[6];
                // The default key is 12 hex digits of text; UB_Str2Hex packs it into the 6-byte
                // key buffer.
                byte[] tmp1 = System.Text.Encoding.Default.GetBytes("FFFFFFFFFFFF");
                UB_Str2Hex(tmp1, passwords);
                // The TransKey status is not checked; only the Authentication result decides
                // whether the key worked.
                YLE280_TransKey(CardArea, passwords);
                // 认证扇区的控制块
                st = YLE280_Authentication(CardArea, CardArea*4+ 3, 0);
                if (st != 0)
                {
                    // Only a result of 1 (a character out of range) is rejected here. A password
                    // of the wrong length still goes on to the library.
                    int _stt = StringHex(CardPassword);
                    if (_stt == 1)
                    {
                        throw new Exception($"读卡密码不符合规则，密码必须在0 ~ 9, a ~ f范围内。");
                    }
                    byte[] passwords1 = new byte[6];
                    byte[] tmp11 = System.Text.Encoding.Default.GetBytes(CardPassword);
                    UB_Str2Hex(tmp11, passwords1);
                    YLE280_TransKey(CardArea, passwords1);
                    // This is the second and last attempt, made with the caller's password. If it
                    // fails too, the status is reported in the exception.
                    st = YLE280_Authentication(CardArea, CardArea * 4 + 3, 0);
                    if (st != 0)
                    {
                        throw new Exception("IC卡密码校验错误!异常状态：" + st);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }


        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="cardStr1"></param>
        /// <param name="cardStr2"></param>
        /// <param name="cardStr3"></param>
        /// <returns></returns>
        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            try
            {
                // Data blocks are the first three of the sector. For example, CardArea 3 reads
                // blocks 12, 13 and 14 into cardStr1 to cardStr3.
                if (Init())
                {
                    cardStr1 = ReadBlock(CardArea * 4);
                    cardStr2 = ReadBlock(CardArea * 4 + 1);
                    cardStr3 = ReadBlock(CardArea * 4 + 2);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The card is halted, then the reader is closed and the library unloaded.
                YLE280_HaltCard();
                int _acceptDevice = YLE280_Close();
            }
            return false;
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
            try
            {
                if (Init())
                {
                    // The && stops at the first false, but WriteBlock throws instead of returning
                    // false. So a failure on a later block leaves the earlier blocks already
                    // written.
                    return WriteBlock(CardArea * 4, cardStr1) && WriteBlock(CardArea * 4 + 1, cardStr2) && WriteBlock(CardArea * 4 + 2, cardStr3);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The same cleanup as in Read: halt, then close, which unloads the library.
                YLE280_HaltCard();
                int _acceptDevice = YLE280_Close();
            }
            return false;
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <returns></returns>
        public override bool Clear()
        {
            // Clearing writes empty strings, which become zero-filled blocks in WriteBlock.
            return Write("", "", "");
        }

        /// <summary>
        /// 发卡，该设备不支持
        /// </summary>
        /// <param name="cardStr1"></param>
        /// <param name="cardStr2"></param>
        /// <param name="cardStr3"></param>
        /// <returns></returns>
        public override bool Sendout(string cardStr1, string cardStr2, string cardStr3)
        {
            // The controller's Sendout catches this and reports code 1 with the exception message.
            throw new NotSupportedException();
        }

        #region private method
        /// <summary>
        /// 读取字符串并返回
        /// </summary>
        /// <param name="cardArea"></param>
        /// <returns></returns>
        private string ReadBlock(int cardArea)
        {
            // The read buffer is 30 bytes and the vendor call is given the same length; the hex
            // text buffer holds twice that plus a terminator, and the text ends at its first NUL.
            byte[] readBuff = new byte[30];
            // A nonzero status throws, and the caller's finally still halts and closes.
            int back = YLE280_ReadBlock(cardArea, readBuff, 0);
            if (back != 0)
            {
                throw new Exception("读数据失败!异常状态：" + back);
            }
            byte[] cardStr = new byte[30 * 2 + 1];
            UB_Hex2Str(readBuff, 30, cardStr);
            // For example, block bytes 41 42 00 … become hex text "414200…", which HexToStr turns
            // back into "AB". The trailing zeros vanish at the first NUL.
            var cardStrA = System.Text.Encoding.ASCII.GetString(cardStr).TrimEnd('\0');
            return HexToStr(cardStrA).Trim();
        }

        private bool WriteBlock(int CardArea, string value)
        {
            // A null value is written like an empty string, giving a zero-filled block.
            value =value==null?"":  value;
            byte[] valueBytes = Encoding.Default.GetBytes(value.Trim());
            // The buffer is at least 16 bytes and zero-filled after the value. For example, "AB"
            // gives bytes 41 42 followed by 14 zeros. A value longer than 16 bytes is passed
            // whole. The CardArea parameter here is a block number and hides the field of the same
            // name.
            byte[] writeBuff = new byte[Math.Max(valueBytes.Length, 16)];
            Array.Copy(valueBytes, writeBuff, valueBytes.Length);
            st = YLE280_WriteBlock(CardArea, writeBuff, 0);
            if (st != 0)
            {
                throw new Exception("写数据错误异常状态：" + st);
            }
            return true;
        }
        #endregion

        #region  YLE280 M1卡的API

        /// <summary>
        /// 打开读卡器
        /// </summary>
        /// <returns></returns>
        private int YLE280_Open(int inComPort)
        {
            // Every wrapper follows this pattern: it resolves the export on each call and returns
            // 100 when it is not found, which callers treat like any other nonzero failure.
            YLE280_M1_YLE280_Open = Invoke("YLE280_Open", typeof(YLE280_M1_YLE280_OpenDelegate)) as YLE280_M1_YLE280_OpenDelegate;
            if (YLE280_M1_YLE280_Open != null)
                return YLE280_M1_YLE280_Open(inComPort);
            else
                return 100;
        }

        private int YLE280_Close()
        {
            int devResult = 100;
            // The library is unloaded whether or not the close export was found. After this call
            // the instance has no library loaded, and the constructor is the only place that loads
            // one.
            YLE280_M1_YLE280_Close = base.Invoke("YLE280_Close", typeof(YLE280_M1_YLE280_CloseDelegate)) as YLE280_M1_YLE280_CloseDelegate;
            if (YLE280_M1_YLE280_Close != null)
                devResult = YLE280_M1_YLE280_Close();
            //中止读卡器
            base.UnLoadDll();
            return devResult;
        }

        /// <summary>
        /// 获得卡序列号
        /// </summary>
        /// <param name="serialNoBuff"></param>
        /// <returns></returns>
        private int YLE280_GetSerialNo(byte[] serialNoBuff)
        {
            YLE280_M1_YLE280_GetSerialNo = Invoke("YLE280_GetSerialNo", typeof(YLE280_M1_YLE280_GetSerialNoDelegate)) as YLE280_M1_YLE280_GetSerialNoDelegate;
            if (YLE280_M1_YLE280_GetSerialNo != null)
                return YLE280_M1_YLE280_GetSerialNo(serialNoBuff);
            else
                return 100;
        }

        /// <summary>
        /// 选卡
        /// </summary>
        /// <param name="serialNoBuff"></param>
        /// <returns></returns>
        private int YLE280_SelectCard(byte[] serialNoBuff)
        {
            YLE280_M1_YLE280_SelectCard = Invoke("YLE280_SelectCard", typeof(YLE280_M1_YLE280_SelectCardDelegate)) as YLE280_M1_YLE280_SelectCardDelegate;
            if (YLE280_M1_YLE280_SelectCard != null)
                return YLE280_M1_YLE280_SelectCard(serialNoBuff);
            else
                return 100;
        }

        private int YLE280_PlayBuzzer(int inTime)
        {
            YLE280_M1_YLE280_PlayBuzzer = Invoke("YLE280_PlayBuzzer", typeof(YLE280_M1_YLE280_PlayBuzzerDelegate)) as YLE280_M1_YLE280_PlayBuzzerDelegate;
            if (YLE280_M1_YLE280_PlayBuzzer != null)
                return YLE280_M1_YLE280_PlayBuzzer(inTime);
            else
                return 100;
        }

        /// <summary>
        /// 密码字符串转成HEX 数据
        /// </summary>
        /// <param name="inStr"></param>
        /// <param name="outHex"></param>
        /// <returns></returns>
        private int UB_Str2Hex(byte[] inStr, byte[] outHex)
        {
            // Packs hex text into raw bytes in outHex. Init uses it to turn a 12-digit key into
            // the 6-byte buffer.
            YLE280_M1_UB_Str2Hex = base.Invoke("UB_Str2Hex", typeof(YLE280_M1_UB_Str2HexDelegate)) as YLE280_M1_UB_Str2HexDelegate;
            if (YLE280_M1_UB_Str2Hex != null)
                return YLE280_M1_UB_Str2Hex(inStr, outHex);
            else
                return 100;
        }

        private int YLE280_TransKey(int inSectorNo, byte[] inKeybuff)
        {
            YLE280_M1_YLE280_TransKey = base.Invoke("YLE280_TransKey", typeof(YLE280_M1_YLE280_TransKeyDelegate)) as YLE280_M1_YLE280_TransKeyDelegate;
            if (YLE280_M1_YLE280_TransKey != null)
                return YLE280_M1_YLE280_TransKey(inSectorNo, inKeybuff);
            else
                return 100;

        }

        private int YLE280_Authentication(int inSectorNo, int inBlockNo, int inMode)
        {
            YLE280_M1_YLE280_Authentication = base.Invoke("YLE280_Authentication", typeof(YLE280_M1_YLE280_AuthenticationDelegate)) as YLE280_M1_YLE280_AuthenticationDelegate;
            if (YLE280_M1_YLE280_Authentication != null)
                return YLE280_M1_YLE280_Authentication(inSectorNo, inBlockNo, inMode);
            else
                return 100;

        }

        /// <summary>
        /// Runs in every finally before Close, including when Init failed partway.
        /// </summary>
        private int YLE280_HaltCard()
        {
            YLE280_M1_YLE280_HaltCard = Invoke("YLE280_HaltCard", typeof(YLE280_M1_YLE280_HaltCardDelegate)) as YLE280_M1_YLE280_HaltCardDelegate;
            if (YLE280_M1_YLE280_HaltCard != null)
                return YLE280_M1_YLE280_HaltCard();
            else
                return 100;
        }




        /// <summary>
        /// The mode argument is always passed as 0 by ReadBlock.
        /// </summary>
        private int YLE280_ReadBlock(int inBlockNo, byte[] readBuff, int inMode)
        {
            YLE280_M1_YLE280_ReadBlock = Invoke("YLE280_ReadBlock", typeof(YLE280_M1_YLE280_ReadBlockDelegate)) as YLE280_M1_YLE280_ReadBlockDelegate;
            if (YLE280_M1_YLE280_ReadBlock != null)
                return YLE280_M1_YLE280_ReadBlock(inBlockNo, readBuff, inMode);
            else
                return 100;

        }

        /// <summary>
        /// ReadBlock passes 30 as inLen, matching its 30-byte read buffer and the 61-byte text
        /// buffer.
        /// </summary>
        private int UB_Hex2Str(byte[] inHex, int inLen, byte[] outStr)
        {
            YLE280_M1_UB_Hex2Str = Invoke("UB_Hex2Str", typeof(YLE280_M1_UB_Hex2StrDelegate)) as YLE280_M1_UB_Hex2StrDelegate;
            if (YLE280_M1_UB_Hex2Str != null)
                return YLE280_M1_UB_Hex2Str(inHex, inLen, outStr);
            else
                return 100;
        }

        /// <summary>
        /// Sends the whole writeBuff for the given block. WriteBlock always passes mode 0.
        /// </summary>
        private int YLE280_WriteBlock(int inBlockNo, byte[] writeBuff, int inMode)
        {
            YLE280_M1_YLE280_WriteBlock = Invoke("YLE280_WriteBlock", typeof(YLE280_M1_YLE280_WriteBlockDelegate)) as YLE280_M1_YLE280_WriteBlockDelegate;
            if (YLE280_M1_YLE280_WriteBlock != null)
                return YLE280_M1_YLE280_WriteBlock(inBlockNo, writeBuff, inMode);
            else
                return 100;
        }   
        #endregion
    }
}
