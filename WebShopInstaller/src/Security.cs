/*
 * Provides string scrambling helpers for the installer. A DES pair encrypts to Base64 and decrypts
 * back, using the first eight characters of a caller key and a fixed IV. The other helpers are a
 * single-byte XOR over GB2312 bytes, an ASCII code lookup, and a keyed byte subtraction that
 * yields GB2312 text. The DES and XOR routines catch every exception and return an empty string,
 * so callers cannot tell a failure from an empty result. The methods share no state except the
 * static IV table.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace WebShopInstaller
{
    class Security
    {
        // DES加密密钥
        static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="encryptString">要加密字符串</param>
        /// <param name="encryptKey">加密密钥</param>
        /// <returns></returns>
        internal static string EncryptDES(string encryptString, string encryptKey)
        {

            try
            {
                // Only the first eight characters of the key are used. A shorter key makes
                // Substring throw, and non-ASCII characters can yield more than eight UTF-8 bytes,
                // which DES rejects. Both cases land in the catch and return an empty string.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                // The static table serves as the IV in both directions, so encryption and
                // decryption must use the same one to round-trip.
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);

                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block; without it the output would lack
                // its final bytes.
                cStream.FlushFinalBlock();

                return Convert.ToBase64String(mStream.ToArray());

            }
            catch{
                return "";
            }
        }
        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="decryptString">待解密的密串</param>
        /// <param name="decryptKey">解密密钥</param>
        /// <returns>解密后的明串</returns>
        internal static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                // The input must be Base64 produced by EncryptDES with the same key. Invalid
                // Base64, a wrong key or bad padding throws and returns an empty string.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);

                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();

                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="val">要解密的字符串</param>
        /// <param name="key">要使用的密钥</param>
        /// <returns></returns>
        internal static string DeCrypt(string val, int key)
        {
            try
            {

                byte[] bb = Encoding.GetEncoding("gb2312").GetBytes(val);
                byte[] b = new byte[bb.Length];
                int i;
                for (int p = 0; p < bb.Length; p++)
                {
                    // Each GB2312 byte is XORed with key and cast back to byte, so only the low
                    // eight bits of key matter; e.g. 0x41 with key 5 gives 0x44. Applying the same
                    // key again restores the original bytes.
                    i = System.Convert.ToInt16(bb[p]) ^ key;
                    b[p] = (byte)i;
                }
                string strTmp = Encoding.GetEncoding("gb2312").GetString(b, 0, b.Length);
                return strTmp;
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        ///  得到指定字符(必须为’ +’，’ -’，’/’，和’0’-’9’ 之间的字符)的ASCII值
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        internal static int Asc(string character)
        {
            // Anything other than exactly one character throws.
            if (character.Length == 1)
            {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                // ASCIIEncoding turns a non-ASCII character into '?', so such input returns 63
                // rather than failing.
                int intAsciiCode = asciiEncoding.GetBytes(character)[0];
                return (intAsciiCode);
            }
            else
            {
                throw new Exception("Character is not valid.");
            }

        }

        internal static string PBPBPBRRTTDPB(string as_source)
        {
            int i, ll_asc_sum, ll_len2, x, y;
            string strEncrypt = "";
            string as_key = "";
            // Builds a 16-character key from code points 255 down to 240.
            for (i = 0; i <= 15; i++)
            {
                as_key += Convert.ToChar(255 - i).ToString();
            }

            ll_len2 = as_key.Length;
            int[] ll_enc_array = new int[ll_len2];//分配一个密匙数值数组
            for (i = ll_len2; i >= 1; i--)
            {	//把密匙换成ASCII数输入数组
                ll_enc_array[i - 1] = Convert.ToChar(as_key.Substring(i - 1, 1));
            }

            ll_asc_sum = as_source.Length;	//找出原始数据串长度
            byte[] enBytes = new byte[ll_asc_sum];	//分配一个目标串数组

            for (i = 1; i <= ll_asc_sum; i++)
            {	//取数组里的一个等待加密的字符
                x = Convert.ToChar(as_source.Substring(i - 1, 1));
                y = ll_enc_array[(i - 1) % ll_len2];  //取密匙串里的排位值
                // Each output byte is the key value minus the source character code, with the key
                // cycling every 16 characters. For example, 'A' (65) at position 1 gives 255 - 65
                // = 190, and position 17 reuses 255. Codes above the key value go negative, and
                // the byte cast keeps only the low eight bits.
                enBytes[i - 1] = (byte)(y - x);			//加密字符
            }

            // The bytes are decoded as GB2312, so the returned string's length can differ from the
            // source length.
            System.Text.Encoding gb = System.Text.Encoding.GetEncoding("gb2312");
            char[] enChars = new char[gb.GetCharCount(enBytes, 0, enBytes.Length)];
            gb.GetChars(enBytes, 0, enBytes.Length, enChars, 0);
            strEncrypt = new string(enChars); //返回目标字符串

            return strEncrypt;
        }
    }
}
