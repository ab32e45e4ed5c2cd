/*
 * Static helpers convert between characters, their integer codes, byte arrays and text. Depending
 * on the method, a conversion uses a direct cast, Encoding.ASCII or Encoding.Default. No method
 * keeps state, so they can be called in any order.
 */
using System;
using System.Linq;
using System.Text;

namespace CalculateWeightScale
{
    public class CharTranslateUtil
    {

        //单个字符到int的转换 
        public static int CharToInt(char c)
        {
            return c;
        }

        //单个int到char的转换 
        //0-255只有这部分字符串可以转换为char型  
        public static char IntToChar(int num)
        {
            // Only 0 to 255 are accepted, although a char can hold up to 65535; -1 or 256 throws a
            // plain Exception.
            if (num < 0 || num > 255)
            {
                throw new Exception("ascii value invalid");
            }
            return (char)num;
        }

        //字符串到ascii byte 数组的转换
        public static byte[] StrToAsciiByte(string str)
        {
            // Encoding.ASCII replaces each character above 127 with '?' (63), so "é" becomes the
            // single byte 63.
            return System.Text.Encoding.ASCII.GetBytes(str);
        }

        //ascii byte 数组到字符串的转换
        public static string AsciiByteToStr(byte[] AsciiBytes)
        {
            return System.Text.Encoding.ASCII.GetString(AsciiBytes);
        }

        //字符串到ascii 字符串的转换
        public static string StrToAsciiStr(string str)
        {
            // Round trip through ASCII, so each non-ASCII character comes back as '?': "aé"
            // returns "a?", and pure ASCII input returns an equal string.
            byte[] asciiBytes = System.Text.Encoding.ASCII.GetBytes(str);
            string asciiStr = string.Empty;
            for (int i = 0; i < asciiBytes.Length; i++)
            {
                int asciiCode = asciiBytes[i];
                asciiStr += Convert.ToString((char)asciiCode);
            }
            return asciiStr;
        }

        /// <summary>
        /// 获取ASCII码
        /// </summary>
        /// <param name="asciiArray"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetAsciiCodeByIndex(byte[] asciiArray, int index)
        {
            // There is no bounds check, so an index outside the array throws
            // IndexOutOfRangeException to the caller.
            return asciiArray[index];
        }

        /// <summary>
        /// 特殊字符以及数字的ASCII码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int NumberAsciiValue(string str)
        {

            // "0" to "9" map to 48 to 57. Any other input, such as "", "a" or "12", falls back to
            // 48, the code for "0". A null string throws NullReferenceException on Length.
            if (str.Length == 1)
            {
                if (str == "0")
                {
                    return 48;
                }
                else if (str == "1")
                {
                    return 49;
                }
                else if (str == "2")
                {
                    return 50;
                }
                else if (str == "3")
                {
                    return 51;
                }
                else if (str == "4")
                {
                    return 52;
                }
                else if (str == "5")
                {
                    return 53;
                }
                else if (str == "6")
                {
                    return 54;
                }
                else if (str == "7")
                {
                    return 55;
                }
                else if (str == "8")
                {
                    return 56;
                }
                else if (str == "9")
                {
                    return 57;
                }
                else
                {
                    return 48;
                }

            }
            else
            {
                return 48;
            }
        }

        /// <summary>
        ///  字符转为16进制
        /// </summary>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public static string StringToHex(string strMessage)
        {
            string sReturn = string.Empty;
            // Encoding.Default picks the bytes, so the result for non-ASCII text depends on the
            // runtime's default encoding. Each byte is appended in uppercase hex, so "AB" gives
            // "4142".
            byte[] bytes = System.Text.Encoding.Default.GetBytes(strMessage);
            foreach (byte bt in bytes)
            {
                sReturn += bt.ToString("X");
            }
            return sReturn;
        }
        /// <summary>
        /// byte转string
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string BytesToString(byte[] result)
        {
            var sb = new StringBuilder();
            foreach (byte i in result)
            {
                // Decimal values are joined with no separator, so both {1, 23} and {12, 3} give
                // "123".
                sb.Append((i).ToString());
            }
            return sb.ToString();
        }
    }
}
