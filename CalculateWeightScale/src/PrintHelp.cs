/*
 * Formats text for fixed-width receipt lines. FormatStr maps a paper width to a column count and
 * pads the text to that width with spaces. StrLen measures the text in columns, counting each
 * non-ASCII character as two. Text at least as wide as the line is returned unpadded and
 * untruncated.
 */
using System;
using System.Data;
using System.Text;

namespace CalculateWeightScale
{
    public class PrintHelp
    {
        /// <summary>
        /// 根据宽度格式化
        /// </summary>
        /// <param name="str"></param>
        /// <param name="align"></param>
        /// <param name="panelWidth"></param>
        /// <returns></returns>
        //根据宽度格式化
        public static string FormatStr(string str, string align, int panelWidth, int _charWidth = 0, bool Isbr = true)
        {
            // Widths 56, 57, 58, 76 and 80 give 30, 32, 32, 40 and 48 columns; any other width
            // falls back to 32.
            int charWidth = 32;
            switch (panelWidth)
            {
                case 56:
                    charWidth = 30; break;
                case 58:
                    charWidth = 32; break;
                case 76:
                    charWidth = 40; break;
                case 80:
                    charWidth = 48; break;
                case 57:
                    charWidth = 32; break;
            }
            // A positive _charWidth overrides the column count that the table picks.
            int charLen = _charWidth > 0 ? _charWidth : charWidth;
            int strCharNum = StrLen(str);
            //居中
            if (align == "center" && charLen > strCharNum)
            {
                // An odd remainder goes on the right. For example, 32 columns and 5 used give 13
                // spaces before the text and 14 after.
                int StarNum = (charLen - strCharNum) / 2;
                str = new string(' ', StarNum) + str + new string(' ', charLen - StarNum - strCharNum);
            }
            //右
            if (align == "right" && charLen > strCharNum)
            {
                str = new string(' ', (charLen - strCharNum)) + str;
            }
            //左
            if (align == "left" && charLen > strCharNum)
            {
                str = str + new string(' ', (charLen - strCharNum));
            }
            if (Isbr)
            {
                // The line break is added whatever the alignment, including an alignment value
                // that matches none of the cases.
                str += "\r\n";
            }
            return str;
        }

        //计算字符串长度
        public static int StrLen(string str)
        {
            // A null string throws here.
            if (str.Equals(string.Empty))
                return 0;
            int strlen = 0;
            ASCIIEncoding strData = new ASCIIEncoding();
            //将字符串转换为ASCII编码的字节数字
            byte[] strBytes = strData.GetBytes(str);
            for (int i = 0; i <= strBytes.Length - 1; i++)
            {
                // ASCIIEncoding replaces each non-ASCII character with byte 63, so it counts
                // twice; a literal '?' also counts twice.
                if (strBytes[i] == 63)  //中文都将编码为ASCII编码63,即"?"号
                    strlen++;
                strlen++;
            }
            return strlen;
        }


    }
}
