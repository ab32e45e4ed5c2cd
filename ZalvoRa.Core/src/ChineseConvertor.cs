using System.Text;

namespace ZalvoRa.Core
{
    /// <summary>
    /// 汉字转拼音首字母（助记码）："商品名称"得"SPMC"。Letters and digits stay as they are; a
    /// character outside the first-level GB2312 hanzi, which carry their pinyin order, is kept
    /// too.
    /// </summary>
    public partial class ChineseConvertor
    {
        // First GB2312 code (high byte * 256 + low byte) of each initial, in pinyin order; the
        // first-level hanzi run from 0xB0A1 to 0xD7F9.
        private static readonly int[] SpellCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481 };
        private const string SpellLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetChineseSpell(string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return "";
            }
            Encoding gb2312 = Encoding.GetEncoding(936);
            StringBuilder sb = new StringBuilder();
            foreach (char c in strText)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length < 2)
                {
                    sb.Append(c);
                    continue;
                }
                int code = bytes[0] * 256 + bytes[1];
                if (code < SpellCodes[0] || code > 55289)
                {
                    sb.Append(c);
                    continue;
                }
                int i = SpellCodes.Length - 1;
                while (code < SpellCodes[i])
                {
                    i--;
                }
                sb.Append(SpellLetters[i]);
            }
            return sb.ToString();
        }
    }
}
