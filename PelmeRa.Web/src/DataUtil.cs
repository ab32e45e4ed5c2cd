/*
 * Serializes data to JSON with Newtonsoft, gzip-compresses the UTF-8 bytes and returns the result
 * as Base64 text; Decompress reverses those steps back to the JSON string. DataTableCompress and
 * Compress differ only in what they serialize and share GetCompressResult for the compression
 * step. Each public method returns an empty string when there is nothing to work on, rather than
 * throwing.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace PelmeRa.Web
{
	public static class DataUtil
	{
		/// <summary>
		/// 数据集 压缩
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		public static string DataTableCompress(this DataSet dataSet)
		{
			string result = string.Empty;
			// Only Tables[0] is serialized, so any further tables in the set are dropped. A null
			// set or a set with no tables returns an empty string.
			if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0)
			{
				//序列化
				string serializeResult = JsonConvert.SerializeObject(dataSet.Tables[0]);
				GetCompressResult(out result, serializeResult);
				GC.Collect();
			}
			return result;
		}

		private static void GetCompressResult(out string result, string serializeResult)
		{
			//字符串 -> 字节数组
			byte[] bytes = Encoding.UTF8.GetBytes(serializeResult);
			//压缩
			using (MemoryStream compressedStream = new MemoryStream())
			{
				// leaveOpen is true so compressedStream stays readable after zipStream closes.
				// zipStream must be closed before ToArray, because closing writes the final gzip
				// block and footer; read earlier, the data would be truncated.
				using (GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Compress, true))
				{
					zipStream.Write(bytes, 0, bytes.Length);
					zipStream.Close();
					//字节数组 -> 压缩后的字符串
					byte[] compressBefore = compressedStream.ToArray();
					compressedStream.Close();
					result = Convert.ToBase64String(compressBefore);
				}
			}
		}

		/// <summary>
		/// 数据集 压缩
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string Compress<T>(T data)
		{
			string result = string.Empty;
			// default(T) is null for reference types, but also 0 or false for value types, so
			// Compress(0) or Compress(false) returns an empty string instead of compressed JSON.
			if (!object.Equals(data, default(T)))
			{
				//序列化
				string serializeResult = JsonConvert.SerializeObject(data);
				GetCompressResult(out result, serializeResult);
				GC.Collect();
			}
			return result;
		}

		/// <summary>
		/// 数据集 解压
		/// </summary>
		/// <param name="compress"></param>
		/// <returns></returns>
		public static string Decompress(this string compress)
		{
			string result = string.Empty;
			// Null, empty or whitespace input returns an empty string. Text that is not valid
			// Base64 makes Convert.FromBase64String throw a FormatException, which is not caught
			// here.
			if (!string.IsNullOrWhiteSpace(compress))
			{
				//从压缩数据流 获取 数据的字节数组
				using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(compress)))
				{
					//从字节数组 解压 重新获取 数据
					using (GZipStream mzip = new GZipStream(ms, CompressionMode.Decompress))
					{
						using (MemoryStream mTemp = new MemoryStream())
						{
							//复制 解压数据 到 字节数组 
							byte[] arryr = new byte[1024 * 1024];
							int nTemp = 0;
							while (true)
							{
								nTemp = mzip.Read(arryr, 0, arryr.Length);
								if (nTemp <= 0)
								{
									break;
								}
								mTemp.Write(arryr, 0, nTemp);
							}
							//字节数组 -> 字符串
							result = Encoding.UTF8.GetString(mTemp.ToArray());
							arryr = null;
							mTemp.Close();
							mzip.Close();
							ms.Close();
						}
					}
				}
				GC.Collect();
			}
			return result;
		}
	}
}
