/*
 * Wraps the Windows DPAPI to turn ASCII text into Base64 ciphertext and back. It also holds string
 * routines that check a port and seat count against IIS sites, and that derive and check
 * activation codes. Encrypt and Decrypt copy their input into unmanaged DATA_BLOBs through
 * SetBlobData and call crypt32 with the same entropy bytes. They read the result through
 * GetBlobData, which frees the DPAPI buffer, and free the input blobs in finally blocks. The
 * activation routines share one layout: a leading digit gives a position, and seven characters are
 * pulled out of the rest of the string starting there.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Timers;
using System.DirectoryServices;

namespace GalvaVio.Web
{
	/// <summary>
	/// 此类用于实现加/解密。利用了Windows Data Protection API (DPAPI) ，
	/// 注意 DPAPI 只能加密少量数据，密文里包含加密密钥等相关数据。
	/// 
	/// 缺省，该类采用CRYPTPROTECT_UI_FORBIDDEN | CRYPTPROTECT_LOCAL_MACHINE
	/// 故在windows service/web/console，但不进行UI交互
    /// 
    /// 注意DataProtection.Encrypt这样的api使用到了CRYPTPROTECT_LOCAL_MACHINE选项，故在非"SYSTEM"账户下运行该代码，可能碰到问题，
    /// 解决： windows security，将运行代码的账户赋予加密本地账户的权限。
	/// </summary>
	internal sealed class DataProtection
	{
        public DataProtection()
        {
        }

		/// <summary>
		/// Returns an empty string if CryptProtectData returns false or anything throws, because
		/// the empty catch swallows every exception; a null data therefore also yields "".
		/// </summary>
		internal static string Encrypt(string data, DataProtection.Store store)
		{
			string str1 = "";
			DataProtection.Win32.DATA_BLOB data_blob1 = new DataProtection.Win32.DATA_BLOB();
			DataProtection.Win32.DATA_BLOB data_blob2 = new DataProtection.Win32.DATA_BLOB();
			DataProtection.Win32.DATA_BLOB data_blob3 = new DataProtection.Win32.DATA_BLOB();
			
			try
			{
				// Flag 1 is CRYPTPROTECT_UI_FORBIDDEN and 4 is CRYPTPROTECT_LOCAL_MACHINE, so
				// Store.Machine gives 5 and Store.User gives 1.
				int num1 = 1 | ((store) == DataProtection.Store.Machine ? 4 : 0);
				// Text is encoded as ASCII, so characters above 127 become '?' and do not come
				// back unchanged from Decrypt.
				DataProtection.SetBlobData(ref data_blob1, Encoding.ASCII.GetBytes(data));
				// The same entropy bytes are passed to CryptUnprotectData in Decrypt; ciphertext
				// made with other entropy will not unprotect there.
				DataProtection.SetBlobData(ref data_blob2, DataProtection.Consts.EntropyData);
				// The output blob is allocated by DPAPI; GetBlobData copies it and frees it with
				// LocalFree, which is why the finally block frees only the two input blobs.
				if (DataProtection.Win32.CryptProtectData(ref data_blob1, "", ref data_blob2, IntPtr.Zero, IntPtr.Zero, num1, ref data_blob3))
				{
					byte[] bits1 = DataProtection.GetBlobData(ref data_blob3);
					if (bits1 != null)
					{
						str1 = Convert.ToBase64String(bits1);
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The input blobs come from AllocHGlobal in SetBlobData, so they are released with
				// FreeHGlobal; the zero checks cover an exception thrown before a blob was
				// allocated.
				if (data_blob1.pbData != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(data_blob1.pbData);
				}
				if (data_blob2.pbData != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(data_blob2.pbData);
				}
				
			}
			return str1;
		}

        /// <summary>
        /// Reverses Encrypt: it Base64-decodes the input, unprotects it with the same entropy and
        /// flag rule, and reads the plaintext as ASCII; invalid Base64, a failed unprotect or any
        /// other exception yields "".
        /// </summary>
        internal static string Decrypt(string data, DataProtection.Store store)
        {
            string str1 = "";
            DataProtection.Win32.DATA_BLOB data_blob1 = new DataProtection.Win32.DATA_BLOB();
            DataProtection.Win32.DATA_BLOB data_blob2 = new DataProtection.Win32.DATA_BLOB();
            DataProtection.Win32.DATA_BLOB data_blob3 = new DataProtection.Win32.DATA_BLOB();
            try
            {

                int num1 = 1 | ((store) == DataProtection.Store.Machine ? 4 : 0);
                byte[] bits1 = Convert.FromBase64String(data);
                DataProtection.SetBlobData(ref data_blob1, bits1);
                DataProtection.SetBlobData(ref data_blob2, DataProtection.Consts.EntropyData);
                // The description output is passed as null, so the stored description is not read
                // back.
                if (DataProtection.Win32.CryptUnprotectData(ref data_blob1, null, ref data_blob2, IntPtr.Zero, IntPtr.Zero, num1, ref data_blob3))
                {
                    byte[] bits2 = DataProtection.GetBlobData(ref data_blob3);
                    if (bits2 != null)
                    {
                        str1 = Encoding.ASCII.GetString(bits2);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (data_blob1.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(data_blob1.pbData);
                }
                if (data_blob2.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(data_blob2.pbData);
                }
            }
            return str1;
        }
		
		/**
		* 加密服务数据初始化
		* <param name="port">端口</param>
		* <param name="lc">机位</param>
		* <returns>是否成功初始化</returns>
		*/
		internal static bool VerifyInfo(string port, string lc)
		{
			// Returns true only if at least one IIS site matches both the port and the seat count;
			// every parse or metabase error returns false.
			bool result = false;

			//首先验证port和lc是否符合格式
			try
			{
				// Both values must parse as Int32, for example "8080" and "20"; otherwise false is
				// returned before IIS is queried.
				Convert.ToInt32(port);
				Convert.ToInt32(lc);
			}
			catch
			{
				return false;
			}

			try
			{
				// Reads the IIS metabase under w3svc through ADSI; any exception while walking it
				// returns false.
				DirectoryEntry oDE = new DirectoryEntry("IIS://LocalHost/w3svc");
				foreach(DirectoryEntry dt in oDE.Children)
				{
					if(dt.SchemaClassName == "IIsWebServer")
					{
						string strServerBinding = dt.Properties["ServerBindings"].Value.ToString();
						string strServerPort = ":" + port.Trim() + ":";
						//验证端口和机位信息
						if(strServerBinding == strServerPort && dt.Properties["MaxConnections"].Value.ToString() ==  lc.Trim())
						{
							// The loop does not stop at a match; once any site matches, the result
							// stays true.
							result = true;
						}
					}
				}
			}
			catch
			{
				return false;
			}

			return result;
		}

		/// <summary>
		/// 验证加密服务数据是否正确，不是return false
		/// </summary>
		/// <returns></returns>
		internal static bool VerifyActiveInfo(string source, string activecode)
		{
			bool result = false;
			int sourceCode, activeCode;
			string strleft1 = "", strleft2 = "";
			bool boolFlag;

			
			// Strings of different lengths fail at once, before any parsing.
			if(source.Length != activecode.Length)
				return false;
           
			//解析激活源和激活码的偏移量
			try
			{
				// The first character must be a digit d from 1 up. Because each removal shifts the
				// string left while the index still grows by one, the loop takes every other
				// character. With d = 2 and remainder "abcdefghijklmnop", it collects "bdfhjln". A
				// digit of 0 or a remainder that is too short makes Substring throw, which returns
				// false.
				sourceCode = Convert.ToInt32(source.Substring(0, 1));
				source = source.Remove(0, 1);
				for(int i = 0; i < 7; i++)
				{
					strleft1 += source.Substring(sourceCode - 1 + i, 1);
					source = source.Remove(sourceCode - 1 + i, 1);
				}

				activeCode = Convert.ToInt32(activecode.Substring(0, 1));
				activecode = activecode.Remove(0, 1);
				for(int i = 0; i < 7; i++)
				{
					strleft2 += activecode.Substring(activeCode - 1 + i, 1);
					activecode = activecode.Remove(activeCode - 1 + i, 1);
				}
			}
			catch
			{
				return false;
			}

			// The parity of the activation code's leading digit picks the shift: an even digit
			// moves each extracted source character up by one, an odd digit moves it down by one.
			boolFlag = (activeCode % 2 == 0 ? true : false);

			char[] chars = strleft1.ToCharArray();
			strleft1 = "";
			foreach(char ch in chars)
			{
				if(boolFlag == true)
				{
					strleft1 += ((char)(ch + 1)).ToString();
				}
				else
				{
					strleft1 += ((char)(ch - 1)).ToString();
				}
			}
			// With an even digit, source characters "bdfhjln" must equal activation characters
			// "cegikmo"; the characters left over in either string are not compared.
			if(strleft1 == strleft2)
				result = true;

			return result;
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		internal static string GetInfo(string source, bool isActivecode)
		{
			// Removes the leading digit and the same seven interleaved characters that
			// VerifyActiveInfo extracts, then turns what remains into digits through String2Code;
			// a malformed source returns "".
			string result = "";
			
			try
			{
				int offset = Convert.ToInt32(source.Substring(0, 1));
				source = source.Remove(0, 1);
				for(int i = 0; i < 7; i++)
				{
					source = source.Remove(offset - 1 + i, 1);
				}
			}
			catch
			{
				return result;
			}

			result = String2Code(source, isActivecode);
			
			return result;
		}

		/// <summary>
		/// 文本解析算法
		/// 性质： 对称性
		/// </summary>
		/// <param name="info">待转换的文本内容</param>
		/// <returns>转换后的文本</returns>
		internal static  string GetTextPWInfo(string info, bool isEncrypt)
		{
			// Shifts the i-th character (counting from 1) by +i when encrypting and by -i when
			// decrypting, so the two directions undo each other: "abc" encrypts to "bdf" and
			// decrypts back to "abc".
			char[] chars = info.ToCharArray();
			string strResult = "";

            for (int i = 1; i <= chars.Length; i++)
            {
                char ch = chars[i - 1];
                if (isEncrypt)
                {
                    strResult += ((char)(ch + i)).ToString();
                }
                else
                {
                    strResult += ((char)(ch - i)).ToString();
                }
            }

            return strResult;
		}
		
		/// <summary>
        /// 激活加密
		/// </summary>
		/// <param name="source_str"></param>
		/// <returns></returns>
		internal static string f_encrypt(string source_str)
		{
			//生成密匙 
            if (source_str.Length == 0)
            {
                // Empty input returns an empty key without going through the digit arithmetic.
                return "";
            }

            int i,j,k,r1,r2,b1,b2;
            string key1 = "";
            string a1 = "ACTIVATION_KEY_1";
            string a2 = "ACTIVATION_KEY_2";
            string temp = "";

            // Each call gives one decimal digit per source character, so both strings have the
            // source length and parse as Int64; a source of more than 19 characters always makes
            // Convert.ToInt64 throw.
            string tmp_str1 = f_encrypt_str(source_str, a1);
            string tmp_str2 = f_encrypt_str(source_str, a2);

            Int64 tmp1 = Convert.ToInt64(tmp_str1);
            Int64 tmp2 = Convert.ToInt64(tmp_str2);

            // b1 and b2 are the digit sums of the two strings.
            j = tmp_str1.Length;
            b1 = 0;
            for (i = 0; i < j; i++)
            {
                r1 = Convert.ToInt16(tmp_str1.Substring(i, 1));
                b1 = b1 + r1;
            }

            k = tmp_str2.Length;
            b2 = 0;
            for (i = 0; i < k; i++)
            {
                r2 = Convert.ToInt16(tmp_str2.Substring(i, 1));
                b2 = b2 + r2;
            }

            // The key is tmp1*b1 + tmp2*b2 in decimal; for strings "12" and "34" this is 12*3 +
            // 34*7 = 274.
            temp = Convert.ToString(tmp1 * b1 + tmp2 * b2).Trim();

            // Only the last eight digits are kept, and shorter results are left-padded with zeros,
            // so the key always has eight characters: 274 becomes "00000274".
            if (temp.Length > 8)
            {
                key1 = temp.Substring(temp.Length - 8, 8);
            }
            else
            {
                key1 = temp.PadLeft(8, '0');
            }

            return key1;
		}

		/// <summary>
		/// Yields one digit per source character: the last decimal digit of 256 + key char - source
		/// char, with the key repeated cyclically. For key 'A' (65) and source 'B' (66), 256 + 65 -
		/// 66 = 255 gives "5". An empty key throws DivideByZeroException for any non-empty source.
		/// </summary>
		internal static string f_encrypt_str(string source_str, string as_key)
		{
			int i;
            int l = as_key.Length;
            int source_1, key_1, temp_1;
            string key_2, result;
            int[] keyArray = new int[l];

            for (i = l; i >= 1; i--)
            {
                keyArray[i - 1] = Convert.ToChar(as_key.Substring(i - 1, 1));
            }

            source_1 = source_str.Length;
            result = "";
            for (i = 1; i <= source_1; i++)
            {
                temp_1 = Convert.ToChar(source_str.Substring(i - 1, 1));
                key_1 = keyArray[(i - 1) % l];
                key_2 = Convert.ToString(256 + key_1 - temp_1).Trim();
                result = result + key_2.Substring(key_2.Length - 1, 1);
            }

            return result;
		}

		/// <summary>
		/// Parses both strings as Int16 and returns (1111 + count) XOR source as at least five
		/// digits; + binds tighter than ^. For source "1" and count "0", 1111 ^ 1 = 1110, which
		/// gives "01110". Values outside the Int16 range throw.
		/// </summary>
		internal static string f_xor(string source_str, string count_str)
		{
            if (source_str.Length == 0)
            {
                return "";
            }
 
            int ii_source_str = Convert.ToInt16(source_str);
            int ii_count_str = Convert.ToInt16(count_str);
 
            return (1111 + ii_count_str ^ ii_source_str).ToString().PadLeft(5, '0');
		}

		#region Win32 API wrappings
		/// <summary>
		/// Copies bits into a new AllocHGlobal buffer; the caller owns it and must free it with
		/// FreeHGlobal.
		/// </summary>
		private static void SetBlobData(ref DataProtection.Win32.DATA_BLOB blob, byte[] bits)
		{
			blob.cbData = bits.Length;
			blob.pbData = Marshal.AllocHGlobal(bits.Length);
			Marshal.Copy(bits, 0, blob.pbData, bits.Length);
		}

		/// <summary>
		/// Copies the DPAPI-allocated output into a managed array and frees the native buffer with
		/// LocalFree, so a blob may be read through here only once; returns null when no buffer was
		/// set.
		/// </summary>
		private static byte[] GetBlobData(ref DataProtection.Win32.DATA_BLOB blob)
		{
			if (blob.pbData == IntPtr.Zero)
			{
				return null;
			}
			else
			{
				byte[] returnBytes = new byte[(int)blob.cbData];
				Marshal.Copy(blob.pbData, returnBytes, 0, (int)blob.cbData);
				DataProtection.Win32.LocalFree(blob.pbData);
				return returnBytes;
			}
		}

		//得相反字符串
		private static string ReverseString(string source)
		{
			char[] chars = source.ToCharArray(); 

			string temp = "";
			for(int i = chars.Length - 1; i >= 0; i--)
			{
				temp += chars[i].ToString(); 
			}
			return temp;
		}

		//将字符串转换为数值码

        private static string String2Code(string source, bool isActive)
		{
			// Each character becomes its code minus 33, padded to two digits: '!' gives "00" and
			// 'A' (65) gives "32". Codes of 133 and up give three digits, and characters below '!'
			// give a negative number.
			string result = "";
			foreach(char ch in source.ToCharArray())
			{
				result += (ch - 33).ToString().PadLeft(2, '0');
			}

			// Codes that are not activation codes are returned reversed digit by digit: "AB" gives
			// "3233", which becomes "3323".
			if(!isActive)
				return ReverseString(result);			

			return result;
		}

		#endregion Win32 API wrappings
	
		#region Encapsulatory classes (consts, etc)

		// A class to hold all of our constant values
		private class Consts
		{
			public Consts() {}

			/// <summary>
			/// The same entropy is used by Encrypt and Decrypt; changing it makes existing
			/// ciphertext fail to decrypt.
			/// </summary>
			public static readonly byte[] EntropyData = Encoding.ASCII.GetBytes("DPAPI_ENTROPY_PLACEHOLDER");
		}

		//定义Win32 API外壳类
		private class Win32
		{
			//DPAPI helper constants
			public const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;
			public const int CRYPTPROTECT_LOCAL_MACHINE = 0x4; 

			//Encryption:
			[DllImport("crypt32", CharSet=CharSet.Auto)]
			public static extern bool CryptProtectData(
				ref DataProtection.Win32.DATA_BLOB pDataIn,
				string szDataDescr,
				ref DataProtection.Win32.DATA_BLOB pOptionalEntropy,
				IntPtr pvReserved,
				IntPtr pPromptStruct,
				int dwFlags,
				ref DataProtection.Win32.DATA_BLOB pDataOut);
	
			//Decryption:
			[DllImport("crypt32", CharSet=CharSet.Auto)]
			public static extern bool CryptUnprotectData(
				ref DataProtection.Win32.DATA_BLOB pDataIn,
				System.Text.StringBuilder szDataDescr,
				ref DataProtection.Win32.DATA_BLOB pOptionalEntropy,
				IntPtr pvReserved,
				IntPtr pPromptStruct,
				int dwFlags,
				ref DataProtection.Win32.DATA_BLOB pDataOut);
	
			// Memory release:
			[DllImport("kernel32")]
			public static extern IntPtr LocalFree(IntPtr hMem);

			/// <summary>
			/// The layout matches the native DATA_BLOB: a byte count followed by a pointer to the
			/// bytes.
			/// </summary>
			public struct DATA_BLOB
			{
				public int cbData;
				public IntPtr pbData;
			}
		}

		// Used to determine the storage scope of the protected data
		internal enum Store
		{
			/// <summary>
			/// Machine adds flag 4 (local machine) to the DPAPI flags; User leaves only flag 1.
			/// </summary>
			Machine,
			User
		}
		#endregion Encapsulatory classes
	}
}
