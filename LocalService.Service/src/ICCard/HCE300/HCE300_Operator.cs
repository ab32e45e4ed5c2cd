/*
 * Drives a reader through the HCE300_Open, HCE300_Close, HCE300_Read and HCE300_Write exports of
 * HCE300_API.dll, which the base class's Invoke resolves by name on every call. Each public
 * operation runs inside Handle, which turns Port into a device port, opens the device, runs a
 * callback and then closes it; Close also unloads the DLL. IsSuccess writes a text for each native
 * result into the shared Message field, and the throw that follows reads it, so the check must
 * come just before the throw. Only the first string is used: Read fills cardStr1 from track
 * CardArea, and Write sends cardStr1 to it.
 */
using System;
using System.Text;

namespace LocalService.Service.ICCard.HCE300
{
    public class HCE300_Operator : BaseCardOperator
    {
        /// <summary>
        /// Each wrapper below reassigns its field from Invoke before every call, so these fields
        /// only hold the most recently resolved export.
        /// </summary>
        HCE300_OpenDelegate HCE300_Open = null;
        HCE300_CloseDelegate HCE300_Close = null;
        HCE300_ReadDelegate HCE300_Read = null;
        HCE300_WriteDelegate HCE300_Write = null;
        string Message = "";
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(HCE300_Operator));

        DLD dl = new DLD();

        public HCE300_Operator(): base("HCE300_API.dll")
        {
        }

        /// <summary>
        /// 返回成功判断
        /// </summary>
        private bool IsSuccess(int res)
        {
            // Any code not listed here becomes the unknown-error message and counts as failure,
            // including the 100 that the wrappers return when an export is not found.
            switch (res)
            {
                case 0:
                    Message = "操作成功";
                    break;
                case -1:
                    Message = "操作错误";
                    break;
                case -10:
                    Message = "设备未打开";
                    break;
                case -11:
                    Message = "设备已经打开";
                    break;
                case -12:
                    Message = "磁卡读写机未联机";
                    break;
                case -13:
                    Message = "错误的调用参数";
                    break;
                case -14:
                    Message = "操作已超时";
                    break;
                case -15:
                    Message = "用户中断";
                    break;
                case -16:
                    Message = "用户按下ESC键中断操作";
                    break;
                case -17:
                    Message = "空的输入缓冲区";
                    break;
                case -100:
                    Message = "当前设备忙";
                    break;
                default:
                    Message = "未知错误";
                    break;
            }
            return res == 0;
        }

        /// <summary>
        /// 方法操作处理
        /// </summary>
        private bool Handle(Func<int, bool> func)
        {
            int port = 0;
            // Port is a zero-based string and the device port is one-based, so "2" maps to 3. Any
            // other value, null included, leaves 0 and throws before anything is opened.
            switch (Port)
            {
                case "0": port = 1; break;
                case "1": port = 2; break;
                case "2": port = 3; break;
                case "3": port = 4; break;
            }
            if (port == 0)
            {
                throw new Exception("串口错误");
            }

            int icdev = 0;

            try
            {
                log.Info("打开设备：" + port);
                icdev = Open(port);

                // A result of -11 means the device is already open. It is closed, which also
                // unloads the DLL, and opened once more; a second failure falls through to the
                // check below.
                if (icdev == -11)
                {
                    log.Info("设备已经打开了，现在关闭设备再打开;");
                    Close();
                    icdev = Open(port);
                    log.Info("设备打开状态：" + icdev);

                }
                if (!IsSuccess(icdev))
                {
                    throw new Exception("打开串口失败," + Message);
                }

                return func(icdev);
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Close runs only if the last open returned 0. The callbacks assign their own
                // icdev parameter, not this local, so after a failed or throwing read or write
                // this is still 0 and the device is closed.
                if (icdev == 0) Close();
            }
        }

        public override bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3)
        {
            string Nr1 = string.Empty;
            string Nr2 = string.Empty;
            string Nr3 = string.Empty;

            bool result = Handle((icdev) =>
                {
                    // The 250-byte buffer starts zeroed, so text shorter than the buffer is
                    // followed by NULs. For example, 1234 followed by NULs is cut at index 4 to
                    // "1234" before trimming; if no NUL is present, all 250 characters are kept.
                    byte[] bss = new byte[250];
                    icdev = Read(CardArea, bss);
                    if (!IsSuccess(icdev))
                    {
                        throw new Exception("读卡失败," + Message);
                    }

                    string _bss = System.Text.Encoding.ASCII.GetString(bss);

                    int index = _bss.IndexOf('\0');

                    if (index >= 0)
                    {
                        _bss = _bss.Substring(0, index);
                    }

                    Nr1 = _bss.Trim();

                    return true;
                }
                );

            cardStr1 = Nr1;
            // Nr2 and Nr3 are never assigned, so the second and third strings always come back
            // empty.
            cardStr2 = Nr2;
            cardStr3 = Nr3;

            return result;
        }

        public override bool Write(string cardStr1, string cardStr2, string cardStr3)
        {
            return Handle((icdev) =>
                               {
                                   // Write encodes with Encoding.Default while Read decodes with
                                   // ASCII, so only ASCII text reads back unchanged. cardStr2 and
                                   // cardStr3 are not sent.
                                   byte[] inString = System.Text.Encoding.Default.GetBytes(cardStr1);

                                   icdev = Write(CardArea, inString);
                                   if (!IsSuccess(icdev))
                                   {
                                       throw new Exception("写卡失败," + Message);
                                   }

                                   return true;
                               }
                );
        }

        public override bool Clear()
        {
            // Clear and Sendout only open and close the device through Handle and then return
            // true. They fail only when the port mapping or the open fails.
            return Handle((icdev) =>
            {
                return true;
            }
            );
        }

        public override bool Sendout(string cardStr1, string cardStr2, string cardStr3)
        {
            return Handle((icdev) =>
            {
                return true;
            }
            );
        }

        private int Open(int port)
        {
            // The export is resolved again on every call, because Close unloads the DLL after each
            // operation.
            HCE300_Open = Invoke("HCE300_Open", typeof(HCE300_OpenDelegate)) as HCE300_OpenDelegate;
            if (HCE300_Open != null)
                return HCE300_Open(port);
            else
                return 100;
        }

        private int Close()
        {
            int res = 100;
            HCE300_Close = Invoke("HCE300_Close", typeof(HCE300_CloseDelegate)) as HCE300_CloseDelegate;
            if (HCE300_Close != null)
                res = HCE300_Close();

            // The DLL is unloaded even when HCE300_Close was not found, so later calls have to
            // resolve their exports again through Invoke.
            UnLoadDll();
            log.Info("关闭释放dll");
            return res;
        }

        private int Read(int TrackNo, byte[] ReadData)
        {
            HCE300_Read = Invoke("HCE300_Read", typeof(HCE300_ReadDelegate)) as HCE300_ReadDelegate;
            if (HCE300_Read != null)
                return HCE300_Read(TrackNo, ReadData);
            else
                return 100;
        }

        private int Write(int TrackNo, byte[] ReadData)
        {
            HCE300_Write = Invoke("HCE300_Write", typeof(HCE300_WriteDelegate)) as HCE300_WriteDelegate;
            if (HCE300_Write != null)
                return HCE300_Write(TrackNo, ReadData);
            else
                return 100;
        }

        private delegate int HCE300_CloseDelegate();

        private delegate int HCE300_OpenDelegate(int port);

        private delegate int HCE300_ReadDelegate(int TrackNo, byte[] ReadData);

        private delegate int HCE300_WriteDelegate(int TrackNo, byte[] ReadData);
    }
}
