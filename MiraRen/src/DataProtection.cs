/*
 * Protects strings with the Windows Data Protection API and also derives numeric codes from serial
 * strings using simple character arithmetic. Encrypt and Decrypt copy managed bytes into native
 * DATA_BLOB buffers through SetBlobData. They then call crypt32 with a fixed entropy blob and read
 * the result back through GetBlobData, which frees the native output. Each releases its own input
 * buffers in finally, and any failure yields an empty string. GetInfo drops a leading digit and
 * seven interleaved characters, then hands the rest to String2Code. f_encrypt, f_encrypt_str,
 * f_xor and GetTextPWInfo each turn text into digits or shifted characters without native calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;


namespace MiraRen
{
    /// <summary>
    /// A class that wraps the Windows Data Protection API
    /// </summary>
    internal sealed class DataProtection
    {
        /// <summary>
        /// Holds no state; every method that does work is static, so callers need no instance.
        /// </summary>
        public DataProtection() { }

        #region Enum
        /// <summary>
        /// Chooses the DPAPI scope. Encrypt and Decrypt add CRYPTPROTECT_LOCAL_MACHINE only for
        /// Machine and use the plain user scope for User.
        /// </summary>
        internal enum Store
        {
            Machine = 0,
            User = 1
        }
        #endregion

        #region Consts

        class Consts
        {
            /// <summary>
            /// Passed as optional entropy to both CryptProtectData and CryptUnprotectData.
            /// Decryption succeeds only with the same bytes used to encrypt, so changing this array
            /// makes existing protected strings decrypt to an empty result.
            /// </summary>
            public static readonly byte[] EntropyData = Encoding.ASCII.GetBytes("ENTROPY_PLACEHOLDER");
        }
        #endregion

        #region Win32

        /// <summary>
        /// P/Invoke declarations for crypt32 and kernel32; the flag constants are OR-ed into the
        /// dwFlags argument.
        /// </summary>
        class Win32
        {
            // Prevents the API from displaying a UI.
            public const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;

            // Used by the caller of the API that indicates that the key should be
            // associated with the local machine instead of the currently logged on
            // user.
            public const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

            /// <summary>
            /// Returns true on success and fills pDataOut with a system-allocated buffer that the
            /// caller must release with LocalFree; GetBlobData does that.
            /// </summary>
            [DllImport("crypt32", CharSet = CharSet.Auto)]
            public static extern bool CryptProtectData(
                ref DATA_BLOB  pDataIn,
                string         szDataDescr,
                ref DATA_BLOB  pOptionalEntropy,
                IntPtr         pvReserved,
                IntPtr         pPromptStruct,
                int            dwFlags,
                ref DATA_BLOB  pDataOut
                );

            /// <summary>
            /// Counterpart of CryptProtectData. Here the description is an output, and Decrypt
            /// passes null because it never reads it.
            /// </summary>
            [DllImport("crypt32", CharSet = CharSet.Auto)]
            public static extern bool CryptUnprotectData(
                ref DATA_BLOB   pDataIn,
                StringBuilder   szDataDescr,
                ref DATA_BLOB   pOptionalEntropy,
                IntPtr          pvReserved,
                IntPtr          pPromptStruct,
                int             dwFlags,
                ref DATA_BLOB   pDataOut
                );

            // Free memory obtained from CryptProtectData or CryptUnprotectData.
            [DllImport("kernel32")]
            public static extern IntPtr LocalFree(IntPtr hMem);

            /// <summary>
            /// Sequential layout keeps the field order of the native structure: the byte count
            /// first, then the pointer to the bytes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct DATA_BLOB
            {
                public int cbData;
                public IntPtr pbData;
            }
        }

        #endregion

        #region Public Methods

        // Encrypts the provided data.
        // Always uses CRYPTPROTECT_UI_FORBIDDEN
        internal static string Encrypt(string data, Store store)
        {
            // Stays empty on every failure path, including exceptions swallowed by the catch, so
            // callers see an empty string rather than an error.
            var retval = "";
            var dataIn = new Win32.DATA_BLOB();
            var dataOut = new Win32.DATA_BLOB();
            var entropy = new Win32.DATA_BLOB();
            try
            {
                // Example: Store.Machine gives 0x1 | 0x4 = 0x5, and Store.User gives 0x1, so no UI
                // is shown in either case.
                var dwFlag = Win32.CRYPTPROTECT_UI_FORBIDDEN | (store == Store.Machine ? Win32.CRYPTPROTECT_LOCAL_MACHINE : 0);

                // The text is converted as ASCII and Decrypt converts back as ASCII, so both sides
                // must keep the same encoding.
                SetBlobData(ref dataIn, Encoding.ASCII.GetBytes(data));
                SetBlobData(ref entropy, Consts.EntropyData);

                // No description, reserved pointer or prompt structure is supplied. dataOut is
                // read only when the call returns true.
                bool ret = Win32.CryptProtectData(
                    ref dataIn,
                    "",
                    ref entropy,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    dwFlag,
                    ref dataOut);

                if (ret)
                {
                    // GetBlobData copies the bytes and frees dataOut's native buffer, which is why
                    // finally does not release dataOut.
                    byte[] bits = GetBlobData(ref dataOut);
                    if (bits != null) retval = Convert.ToBase64String(bits);
                }
            }
            catch { }
            finally
            {
                // These buffers come from AllocHGlobal in SetBlobData, so they are freed with
                // FreeHGlobal. The zero check covers an exception thrown before a blob was filled.
                if (dataIn.pbData != IntPtr.Zero) Marshal.FreeHGlobal(dataIn.pbData);
                if (entropy.pbData != IntPtr.Zero) Marshal.FreeHGlobal(entropy.pbData);
            }
            return retval;
        }

        // Decrypts the provided data.
        // Always uses CRYPTPROTECT_UI_FORBIDDEN
        internal static string Decrypt(string data, Store store)
        {
            var retval = "";
            var dataIn = new Win32.DATA_BLOB();
            var dataOut = new Win32.DATA_BLOB();
            var entropy = new Win32.DATA_BLOB();

            try
            {
                var dwFlag = Win32.CRYPTPROTECT_UI_FORBIDDEN | (store == Store.Machine ? Win32.CRYPTPROTECT_LOCAL_MACHINE : 0);

                // Malformed Base64 throws FormatException here, and the catch turns it into an
                // empty result.
                byte[] bits = Convert.FromBase64String(data);
                SetBlobData(ref dataIn, bits);
                SetBlobData(ref entropy, Consts.EntropyData);

                // The entropy and flags are built exactly as in Encrypt, which is required for the
                // blob to open.
                bool ret = Win32.CryptUnprotectData(
                    ref dataIn,
                    null,
                    ref entropy,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    dwFlag,
                    ref dataOut);

                if (ret)
                {
                    bits = GetBlobData(ref dataOut);
                    if (bits != null) retval = Encoding.ASCII.GetString(bits);
                }
            }
            catch { }
            finally
            {
                if (dataIn.pbData != IntPtr.Zero) Marshal.FreeHGlobal(dataIn.pbData);
                if (entropy.pbData != IntPtr.Zero) Marshal.FreeHGlobal(entropy.pbData);
            }
            return retval;
        }

        /// <summary>
        /// 转换SN码
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        internal static string GetInfo(string source, bool isActivecode)
        {
            string ret_str = "";
            try
            {
                // The first character must be a digit giving the 1-based position of the first
                // character to drop. A non-digit, a zero, or a string too short for the removals
                // throws, and the catch returns an empty string.
                int start = Convert.ToInt32(source.Substring(0, 1));
                source = source.Remove(0, 1);
                for (int i = 0; i < 7; i++)
                {
                    // Each removal shifts the rest left, so the loop drops every other character.
                    // With start 3 and remainder "abcdefghijklmnopq" it removes c, e, g, i, k, m
                    // and o, leaving "abdfhjlnpq". The remainder needs at least start + 12
                    // characters.
                    source = source.Remove(start - 1 + i, 1);
                }

            }
            catch
            {
                return ret_str;
            }
            // The remaining characters become two-digit codes, reversed unless isActivecode is
            // true.
            ret_str = String2Code(source, isActivecode);
            return ret_str;
        }

        /// <summary>
        /// 加密解密字符(最底层)
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isEncrypt"></param>
        /// <returns></returns>
        internal static string GetTextPWInfo(string info, bool isEncrypt)
        {
            // Shifts the character at 1-based position i by +i when encrypting and by -i when
            // decrypting, so one call undoes the other: "AB" becomes "BD", and "BD" returns to
            // "AB".
            char[] array = info.ToCharArray();
            string str = "";
            for (int i = 1; i <= array.Length; i++)
            {
                char sourceChar = array[i - 1];
                if (isEncrypt)
                {
                    str = str + ((char)(sourceChar + i)).ToString();
                }
                else
                {
                    str = str + ((char)(sourceChar - i)).ToString();
                }
            }
            return str;
        }

        #region 加密方法
        /// <summary>
        /// 加密方法
        /// </summary>
        internal static string f_encrypt(string source_str)
        {
            if (source_str.Length == 0)
            {
                return "";
            }

            string @as = "KEY_PLACEHOLDER_1";
            string by = "KEY_PLACEHOLDER_2";
            // f_encrypt_str emits one digit per input character, so both strings have the input's
            // length.
            string @do = f_encrypt_str(source_str, @as);
            string dr = f_encrypt_str(source_str, by);

            // An input longer than 19 characters always exceeds Int64 here and throws
            // OverflowException, which nothing in this method catches.
            long id = Convert.ToInt64(@do);
            long @if = Convert.ToInt64(dr);

            int num2 = @do.Length;
            long num3 = 0L;
            // num3 and num7 end up as the digit sums of the two digit strings.
            for (int i = 0; i < num2; i++)
            {
                int num5 = Convert.ToInt16(@do.Substring(i, 1));
                num3 += num5;
            }

            int num6 = dr.Length;
            long num7 = 0L;
            for (int i = 0; i < num6; i++)
            {
                int num9 = Convert.ToInt16(dr.Substring(i, 1));
                num7 += num9;
            }

            // Example: digit strings "12" and "34" give 12*3 + 34*7 = 274.
            decimal @in = (decimal)((id * num3) + (@if * num7));
            string id2 = Convert.ToString(@in).Trim();
            string @long;

            // The result is always eight characters. Longer numbers keep their last eight digits,
            // and shorter ones are left-padded with zeros, so 274 becomes "00000274".
            if (id2.Length > 8)
            {
                @long = id2.Substring(id2.Length - 8, 8);
            }
            else
            {
                @long = id2.PadLeft(8, '0');
            }
            return @long;
        }

        /// <summary>
        /// 文本加密方法
        /// </summary>
        /// <param name="source_str"></param>
        internal static string f_encrypt_str(string source_str, string as_key)
        {
            int i;
            int num2 = as_key.Length;
            int num3;
            int num4;
            int num5;
            int num8;
            string str;
            string id;

            // Stores the UTF-16 code of each key character. An empty key leaves the array empty,
            // and the modulo below then throws DivideByZeroException for any non-empty source.
            int[] @long = new int[num2];
            for (i = num2; i >= 1; i--)
            {
                @long[i - 1] = Convert.ToChar(as_key.Substring(i - 1, 1));
            }

            num3 = source_str.Length;
            str = "";
            for (i = 1; i <= num3; i++)
            {
                // The key repeats cyclically over the source. Each character contributes the last
                // decimal digit of 256 + key code - source code, so key 'A' (65) over source 'B'
                // (66) gives 255 and appends "5".
                num4 = Convert.ToChar(source_str.Substring(i - 1, 1));
                num5 = @long[(i - 1) % num2];
                num8 = 0x100 + num5 - num4;
                id = Convert.ToString((decimal)num8).Trim();
                str = str + id.Substring(id.Length - 1, 1);
            }
            return str;
        }

        /// <summary>
        /// 加密异或
        /// </summary>
        /// <param name="source_str"></param>
        /// <param name="count_str"></param>
        /// <returns></returns>
        internal static string f_xor(string source_str, string count_str)
        {
            if (source_str.Length == 0)
            { return ""; }

            // Both arguments must parse as Int16 (-32768 to 32767), otherwise Convert throws; only
            // an empty source_str returns early.
            int num = Convert.ToInt16(source_str);
            int num2 = Convert.ToInt16(count_str);
            // The count is added to 0x457 before the XOR, and the result is zero-padded to five
            // digits: source "0" with count "0" gives 1111, returned as "01111".
            int num3 = (0x457 + num2) ^ num;
            string str = num3.ToString().PadLeft(5, '0');
            return str;
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Allocates exactly bits.Length bytes of unmanaged memory and copies the array into it.
        /// The caller owns the buffer and must release it with Marshal.FreeHGlobal.
        /// </summary>
        private static void SetBlobData(ref Win32.DATA_BLOB blob, byte[] bits)
        {
            blob.cbData = bits.Length;
            blob.pbData = Marshal.AllocHGlobal(bits.Length);
            Marshal.Copy(bits, 0, blob.pbData, bits.Length);
        }

        /// <summary>
        /// Returns null when the API produced no buffer. Otherwise it copies cbData bytes into a
        /// managed array and frees the native buffer with LocalFree, so it must be called only once
        /// per output blob.
        /// </summary>
        private static byte[] GetBlobData(ref Win32.DATA_BLOB blob)
        {
            if (blob.pbData == IntPtr.Zero) return null;
            byte[] bits = new byte[blob.cbData];
            Marshal.Copy(blob.pbData, bits, 0, blob.cbData);
            Win32.LocalFree(blob.pbData);
            return bits;
        }

        #endregion

        #region 逆序颠倒字符
        /// <summary>
        /// 逆序颠倒字符
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static string ReverseString(string source)
        {
            // Builds the reversed string one character at a time; for example, "3233" becomes
            // "3323".
            char[] array = source.ToCharArray();
            string str = "";
            for (int i = array.Length - 1; i >= 0; i--)
            {
                str += array[i].ToString();
            }
            return str;
        }
        #endregion

        #region 字符转换
        /// <summary>
        /// 字符转换
        /// </summary>
        /// <param name="source"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        private static string String2Code(string source, bool isActive)
        {
            String ret_str = "";
            char[] ch = source.ToCharArray();
            foreach (char item in ch)
            {
                // Each character becomes its code minus 33, padded to at least two digits: '!'
                // gives "00" and 'A' gives "32". Codes below 33 give a negative number and codes
                // above 132 give three digits, so the width per character is not fixed.
                ret_str += (Convert.ToInt32(item) - 33).ToString().PadLeft(2, '0');
            }
            
            // true keeps the digits in order; false returns them reversed by ReverseString.
            switch (isActive)
            {
                case true:
                    return ret_str;
                default:
                    return ReverseString(ret_str);
            }
        }
        #endregion
    }
}
