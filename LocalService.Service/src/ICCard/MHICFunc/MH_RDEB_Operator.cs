/*
 * Stores three strings, joined by '%', in a 48-byte area at offset 32 of a card and protects the
 * area with a password checked by csc_4442. Each public operation runs inside Handle. Handle opens
 * the reader on Port, reads the hardware version, checks the card with chk_4442, optionally beeps
 * and trims a 12-character CardPassword to its last 6 characters. It then passes the device handle
 * to a callback. Write and Sendout validate CardPassword with StringHex before opening the reader.
 * Each native call goes through a wrapper that looks the export up with Invoke and returns 100
 * when none comes back, and every session ends with ic_exit, which calls UnLoadDll.
 */
using System;
using System.Linq;
using System.Text;

namespace LocalService.Service.ICCard.MHICFunc
{
    public class MH_RDEB_Operator : BaseCardOperator
    {
        /// <summary>
        /// The base class receives the native library name, and every wrapper below resolves its
        /// export through the base Invoke method.
        /// </summary>
        public MH_RDEB_Operator()
            : base("Mwic_32.dll")
        {

        }
        #region MW
        /// <summary>
        /// ic_init's delegate returns an int device handle; the others return a short status, and
        /// callers that check it treat anything but 0 as failure.
        /// </summary>
        private delegate int MH_RDEB_rf_initDelegate(short poud, int baud);
        private delegate short MH_RDEB_ic_exitDelegate(int icdev);
        private delegate short MH_RDEB_srd_verDelegate(int icdev, int len, Byte[] ver);
        private delegate short MH_RDEB_chk_4442Delegate(int icdev);
        private delegate short MH_RDEB_dv_beepDelegate(int icdev, short time);
        private delegate short MH_RDEB_asc_hexDelegate(Byte[] asc, Byte[] hex, int length);
        private delegate short MH_RDEB_csc_4442Delegate(int icdev, short len, Byte[] p_string);
        private delegate short MH_RDEB_wsc_4442Delegate(int icdev, short len, Byte[] p_string);
        private delegate short MH_RDEB_srd_4442Delegate(int icdev, short offset, short len, Byte[] r_string);
        private delegate short MH_RDEB_swr_4442Delegate(int icdev, short offset, short len, Byte[] w_string);

        /// <summary>
        /// Each wrapper overwrites its field with a fresh lookup on every call, so a stored
        /// delegate is never reused across calls.
        /// </summary>
        private MH_RDEB_rf_initDelegate MH_RDEB_ic_init;
        private MH_RDEB_srd_verDelegate MH_RDEB_srd_ver;
        private MH_RDEB_chk_4442Delegate MH_RDEB_chk_4442;
        private MH_RDEB_dv_beepDelegate MH_RDEB_dv_beep;
        private MH_RDEB_ic_exitDelegate HCE300_ic_exit;
        private MH_RDEB_asc_hexDelegate MH_RDEB_asc_hex;
        private MH_RDEB_csc_4442Delegate MH_RDEB_csc_4442;
        private MH_RDEB_wsc_4442Delegate MH_RDEB_wsc_4442;
        private MH_RDEB_srd_4442Delegate MH_srd_4442;
        private MH_RDEB_swr_4442Delegate MH_RDEB_swr_4442;
        #endregion
        /// <summary>
        /// Opens one session. ic_init at 9600 baud must give a handle above 0, and srd_ver must
        /// read 18 bytes into a 20-byte buffer that is not used further. chk_4442 must return 0
        /// before the callback runs. Exceptions reach the caller unchanged.
        /// </summary>
        private bool Handle(Func<int, bool> func)
        {
            var icdev = 0;
            try
            {
                icdev = ic_init(Int16.Parse(this.Port), 9600);

                if (icdev <= 0)
                {
                    throw new Exception("初始化失败,请检查端口是否占用!");
                }

                byte[] ver = new byte[20];
                if (srd_ver(icdev, 18, ver) != 0)
                {
                    throw new Exception("读硬件版本号失败");
                }

                if (chk_4442(icdev) != 0)
                {
                    throw new Exception("读卡失败或卡类型不符，请核对卡槽内的卡片!");
                }

                if (IsBeep)
                {
                    dv_beep(icdev, 30);
                }

                // A 12-character password is cut to its last 6 and written back to CardPassword,
                // so later calls see 6 characters; "123456abcdef" becomes "abcdef".
                if (this.CardPassword.Length == 12)
                {
                    this.CardPassword = this.CardPassword.Substring(6, 6);
                }

                return func(icdev);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // ic_exit, and with it UnLoadDll, runs for every session, including when ic_init
                // returned a handle of 0 or below.
                ic_exit(icdev);
            }
        }
        /// <summary>
        /// asc_hex gets the full password length, so a 6-character password yields the 3 bytes that
        /// csc_4442 is told to compare; session has room for 4.
        /// </summary>
        private void Auth(int icdev, string password)
        {
            Byte[] session = new Byte[4];
            Byte[] pwd = System.Text.Encoding.Default.GetBytes(password);
            asc_hex(pwd, session, pwd.Length);//将ASCII码密码转成16进制码密码。
            if (csc_4442(icdev, 3, session) != 0)//csc_4442验证密码 成功为0失败非0
            {
                throw new Exception("IC卡密码校验错误!");
            }
        }

        /// <summary>
        /// Sets the new password with wsc_4442, using the same 3-byte conversion as Auth, and runs
        /// after Auth in the same session. Clear sets it to "ffffff", and Sendout replaces that
        /// value with CardPassword.
        /// </summary>
        private void ChangePassword(int icdev, string newPassword)
        {
            Byte[] newsession = new Byte[4];
            Byte[] newpwd = System.Text.Encoding.Default.GetBytes(newPassword);
            asc_hex(newpwd, newsession, newpwd.Length);//将ASCII码密码转成16进制码密码。
            if (wsc_4442(icdev, 3, newsession) != 0)
            {
                throw new Exception("更改密码错误!");
            }
        }

        /// <summary>
        /// 读数据。
        /// </summary>
        /// <returns></returns>
        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            string _cardStr1 = string.Empty;
            string _cardStr2 = string.Empty;
            string _cardStr3 = string.Empty;

            bool result = Handle((icdev) =>
            {
                var data = new byte[48];

                if (srd_4442(icdev, 32, 48, data) != 0)//从偏移地址32开始,长度48,读4442卡数据
                {
                    throw new Exception("读数据错误");
                }
                var bz = System.Text.Encoding.Default.GetString(data);

                if (string.IsNullOrEmpty(bz))
                {
                    throw new Exception("数据为空");
                }

                // Each character is re-encoded with ASCIIEncoding and dropped when its byte is 0,
                // a space or 0x3F. ASCIIEncoding turns any non-ASCII character into '?', which is
                // 0x3F, so those characters are dropped too. Spaces inside stored strings are lost
                // on read, and the zero padding left by Write and Clear disappears.
                var newBz = String.Empty;
                for (int i = 0; i < bz.Length; i++)
                {
                    var isVisible = bz.Substring(i, 1);

                    System.Text.ASCIIEncoding ascll = new System.Text.ASCIIEncoding();
                    int tempInt = ascll.GetBytes(isVisible)[0];

                    bool isShow;
                    switch (tempInt)
                    {
                        case ' ':
                        case 0x003F:
                            isShow = false;
                            break;
                        default:
                            isShow = tempInt != 0;
                            break;
                    }

                    if (isShow)
                    {
                        newBz += isVisible;
                    }
                }

                // An area wiped by Clear holds 48 zero bytes, which the filter removes entirely,
                // so reading a cleared card throws here.
                if (string.IsNullOrEmpty(newBz))
                {
                    throw new Exception("数据为空");
                }

                // Exactly three parts are required, so no stored string may contain '%'; "A%B%C"
                // followed by zeros splits into A, B and C.
                var splitArr = newBz.Split('%');
                if (splitArr.Length != 3)
                {
                    throw new Exception("数据格式错误");
                }

                _cardStr1 = splitArr[0];
                _cardStr2 = splitArr[1];
                _cardStr3 = splitArr[2];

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
            // StringHex results 1 and 2 raise the exceptions whose messages cover the character
            // range and the 6-character length. The check runs before Handle, so it sees
            // CardPassword before any trimming done in this call.
            var correct = StringHex(this.CardPassword);

            if (correct == 1)
            {
                throw new Exception("读卡密码不符合规则，密码必须在0 ~ 9, a ~ f范围内。");
            }

            if (correct == 2)
            {
                throw new Exception("明华RD-EB密码必须设置6位。");
            }

            return Handle((icdev) =>
            {
                Auth(icdev, CardPassword);

                // The joined text goes into a zeroed 48-byte buffer: shorter text is padded with
                // zero bytes, which Read drops, and longer text is cut at 48 bytes, which can cut
                // off the third string or a separator.
                var newContent = cardStr1 + "%" + cardStr2 + "%" + cardStr3;
                Byte[] content = System.Text.Encoding.Default.GetBytes(newContent);
                Byte[] logdata = new Byte[48];
                Array.Copy(content, logdata, Math.Min(content.Length, logdata.Length));

                //从偏移地址32开始,长度48,写4442卡数据
                if (swr_4442(icdev, 32, 48, logdata) != 0)
                {
                    throw new Exception("写数据错误");
                }

                return true;
            });
        }
        /// <summary>
        /// 清空数据，还原数据。
        /// </summary>
        /// <returns></returns>
        public override bool Clear()
        {
            // Zeroes the whole area after authenticating with CardPassword, then sets the password
            // to "ffffff", the value Sendout authenticates with.
            return Handle((icdev) =>
            {
                Auth(icdev, CardPassword);

                byte[] logdata = new byte[48];

                //从偏移地址32开始,长度48,写4442卡数据
                if (swr_4442(icdev, 32, 48, logdata) != 0)
                {
                    throw new Exception("写数据错误");
                }

                //修改密码
                ChangePassword(icdev, "ffffff");

                return true;
            });
        }


        /// <summary>
        /// 发卡。
        /// </summary>
        /// <returns></returns>
        public override bool Sendout(string cardStr1, string cardStr2, string cardStr3)
        {
            // Validates CardPassword as Write does. Then, in one session, it authenticates with
            // "ffffff", replaces that password with CardPassword and writes the joined strings.
            var correct = StringHex(this.CardPassword);

            if (correct == 1)
            {
                throw new Exception("读卡密码不符合规则，密码必须在0 ~ 9, a ~ f范围内。");
            }

            if (correct == 2)
            {
                throw new Exception("明华RD-EB密码必须设置6位。");
            }

            return Handle((icdev) =>
            {
                Auth(icdev, "ffffff");

                ChangePassword(icdev, CardPassword);

                var newContent = cardStr1 + "%" + cardStr2 + "%" + cardStr3;
                Byte[] logdata = System.Text.Encoding.Default.GetBytes(newContent);

                // Only the bytes of the joined text, at most 48, are written. Bytes after them in the 48-byte
                // area keep their contents, which on a card wiped by Clear are zeros.
                if (swr_4442(icdev, 32, (short)Math.Min(logdata.Length, 48), logdata) != 0)
                {
                    throw new Exception("写数据错误");
                }

                return true;
            });
        }

        /// <summary>
        /// Every wrapper below looks its export up by name through Invoke on each call, calls it
        /// when a delegate of the expected type comes back, and otherwise returns 100.
        /// </summary>
        private int ic_init(short poud, int baud)
        {
            MH_RDEB_ic_init = Invoke("ic_init", typeof(MH_RDEB_rf_initDelegate)) as MH_RDEB_rf_initDelegate;
            if (MH_RDEB_ic_init != null)
                return MH_RDEB_ic_init(poud, baud);
            return 100;
        }

        private short srd_ver(int icdev, int len, Byte[] ver)
        {
            MH_RDEB_srd_ver = Invoke("srd_ver", typeof(MH_RDEB_srd_verDelegate)) as MH_RDEB_srd_verDelegate;
            if (MH_RDEB_srd_ver != null)
                return MH_RDEB_srd_ver(icdev, len, ver);
            return 100;
        }

        private short chk_4442(int icdev)
        {
            MH_RDEB_chk_4442 = Invoke("chk_4442", typeof(MH_RDEB_chk_4442Delegate)) as MH_RDEB_chk_4442Delegate;
            if (MH_RDEB_chk_4442 != null)
                return MH_RDEB_chk_4442(icdev);
            return 100;
        }

        private short dv_beep(int icdev, short time)
        {
            MH_RDEB_dv_beep = Invoke("dv_beep", typeof(MH_RDEB_dv_beepDelegate)) as MH_RDEB_dv_beepDelegate;
            if (MH_RDEB_dv_beep != null)
                return MH_RDEB_dv_beep(icdev, time);
            return 100;
        }

        /// <summary>
        /// Calls UnLoadDll after the exit call even when the export lookup fails, in which case
        /// iRet keeps its starting 100.
        /// </summary>
        private short ic_exit(int icdev)
        {
            short iRet = 100;

            HCE300_ic_exit = Invoke("ic_exit", typeof(MH_RDEB_ic_exitDelegate)) as MH_RDEB_ic_exitDelegate;
            if (HCE300_ic_exit != null)
                iRet = HCE300_ic_exit(icdev);

            UnLoadDll();

            return iRet;
        }

        private short asc_hex(Byte[] asc, Byte[] hex, int length)
        {
            MH_RDEB_asc_hex = Invoke("asc_hex", typeof(MH_RDEB_asc_hexDelegate)) as MH_RDEB_asc_hexDelegate;
            if (MH_RDEB_asc_hex != null)
                return MH_RDEB_asc_hex(asc, hex, length);
            return 100;
        }

        /// <summary>
        /// Auth calls it with length 3 and the 4-byte session buffer filled by asc_hex.
        /// </summary>
        private short csc_4442(int icdev, short len, Byte[] p_string)
        {
            MH_RDEB_csc_4442 = Invoke("csc_4442", typeof(MH_RDEB_csc_4442Delegate)) as MH_RDEB_csc_4442Delegate;
            if (MH_RDEB_csc_4442 != null)
                return MH_RDEB_csc_4442(icdev, len, p_string);
            return 100;
        }

        private short wsc_4442(int icdev, short len, Byte[] p_string)
        {
            MH_RDEB_wsc_4442 = Invoke("wsc_4442", typeof(MH_RDEB_wsc_4442Delegate)) as MH_RDEB_wsc_4442Delegate;
            if (MH_RDEB_wsc_4442 != null)
                return MH_RDEB_wsc_4442(icdev, len, p_string);
            return 100;
        }

        /// <summary>
        /// Read passes offset 32 and len 48 with a 48-byte buffer to receive the data.
        /// </summary>
        private short srd_4442(int icdev, short offset, short len, Byte[] r_string)
        {
            MH_srd_4442 = Invoke("srd_4442", typeof(MH_RDEB_srd_4442Delegate)) as MH_RDEB_srd_4442Delegate;
            if (MH_srd_4442 != null)
                return MH_srd_4442(icdev, offset, len, r_string);
            return 100;
        }

        /// <summary>
        /// Write and Clear pass a 48-byte buffer with len 48; Sendout passes its text length capped
        /// at 48.
        /// </summary>
        private short swr_4442(int icdev, short offset, short len, Byte[] w_string)
        {
            MH_RDEB_swr_4442 = Invoke("swr_4442", typeof(MH_RDEB_swr_4442Delegate)) as MH_RDEB_swr_4442Delegate;
            if (MH_RDEB_swr_4442 != null)
                return MH_RDEB_swr_4442(icdev, offset, len, w_string);
            return 100;
        }
    }

}
