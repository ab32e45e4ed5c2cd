/*
 * Runs sale, sale-query, refund and refund-query requests for one payment gateway through the
 * Km_UnionPayClass hooks. Each request is posted as JSON over HTTP, and each reply maps to 1
 * (done), 0 (outcome still open) or -1 (failed, with UnionPayParm.msg set). Pay_Detail and
 * Return_Detail first pass checksetting, which loads the IDs, login and client IP from the
 * UNIONPAY section of kmjxc.ini, prompts for any that are missing, and downloads the gateway's RSA
 * public key when none is stored. Encrypt signs every business request by hashing the sorted
 * key=value text with SHA-256 and RSA-encrypting the lowercase hex with that key. A network
 * failure after more than three seconds comes back from SendDataByPost as the marker "AuthByOper":
 * the sale and refund paths pass it to CheckOrderOverTime, and the query paths report it as 0.
 */
using km_unionpay_com;
using Vallanor.Common;
using Vallanor.kmbase.lib;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
namespace km_unionpay_com.Km_UnionPayAll
{
	public class Km_unionPayyyf : Km_UnionPayClass
	{
		/// <summary>
		/// Json.NET fills this from the data object of each reply, matching property names to JSON
		/// keys. The code here reads pubKey, orderNo and orderStatus.
		/// </summary>
		public class YYF_Data
		{
			public string pubKey
			{
				get;
				set;
			}

			public string netrAmt
			{
				get;
				set;
			}

			public string custAmt
			{
				get;
				set;
			}

			public string custFee
			{
				get;
				set;
			}

			public string discountFlag
			{
				get;
				set;
			}

			public string orderNo
			{
				get;
				set;
			}

			public string agetId
			{
				get;
				set;
			}

			public string threeOrderNo
			{
				get;
				set;
			}

			public string openId
			{
				get;
				set;
			}

			public string tradingIp
			{
				get;
				set;
			}

			public string torderNo
			{
				get;
				set;
			}

			public string custId
			{
				get;
				set;
			}

			public string orderFlowNo
			{
				get;
				set;
			}

			public string refundAmt
			{
				get;
				set;
			}

			public string orderStatus
			{
				get;
				set;
			}

			public string orderTime
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Envelope of every reply. Code "000000" means accepted, and the sale paths treat "222222"
		/// as still in progress. Any other code counts as failure, with msg appended to the user
		/// message. data may be null, and the refund paths check for that before reading
		/// orderStatus.
		/// </summary>
		public class YYF_Root
		{
			public string code
			{
				get;
				set;
			}

			public string msg
			{
				get;
				set;
			}

			public YYF_Data data
			{
				get;
				set;
			}
		}

		public class AsymmetricAlgorithmHelper<T> where T : AsymmetricAlgorithm, new()
		{
			/// <summary>
			/// Builds a fresh T for each call, loads the key from its XML form with FromXmlString,
			/// runs func and disposes the instance, so no key state survives between calls. A key
			/// string that is not valid XML key markup makes FromXmlString throw.
			/// </summary>
			protected static TResult Execute<TResult>(string key, Func<T, TResult> func)
			{
				using (T val = new T())
				{
					val.FromXmlString(key);
					return func(val);
				}
			}
		}

		public class RSAHelper : AsymmetricAlgorithmHelper<RSACryptoServiceProvider>
		{
			/// <summary>
			/// Returns the UTF-8 bytes of content, encrypted and Base64-encoded. With fOAEP false,
			/// PKCS#1 v1.5 padding is used, which is randomized, so the same content gives a
			/// different result on each call. A 1024-bit key takes at most 117 bytes, which is
			/// enough for the 64-character hash that Encrypt passes in.
			/// </summary>
			public static string Encrypt(string publickey, string content, bool fOAEP = false)
			{
				return Execute(publickey, (RSACryptoServiceProvider algorithm) => Convert.ToBase64String(algorithm.Encrypt(Encoding.UTF8.GetBytes(content), fOAEP)));
			}

			public static string Decrypt(string privatekey, string content, bool fOAEP = false)
			{
				return Execute(privatekey, (RSACryptoServiceProvider algorithm) => Encoding.UTF8.GetString(algorithm.Decrypt(Convert.FromBase64String(content), fOAEP)));
			}

			/// <summary>
			/// Signs the UTF-8 bytes of content with the hash named by halg and returns Base64.
			/// GetHalg defaults halg to MD5, and VerifyData uses the same default.
			/// </summary>
			public static string SignData(string privatekey, string content, object halg = null)
			{
				return Execute(privatekey, (RSACryptoServiceProvider algorithm) => Convert.ToBase64String(algorithm.SignData(Encoding.UTF8.GetBytes(content), GetHalg(halg))));
			}

			public static bool VerifyData(string publicKey, string content, string signature, object halg = null)
			{
				return Execute(publicKey, (RSACryptoServiceProvider algorithm) => algorithm.VerifyData(Encoding.UTF8.GetBytes(content), GetHalg(halg), Convert.FromBase64String(signature)));
			}

			private static object GetHalg(object halg)
			{
				if (halg == null)
				{
					halg = "MD5";
				}
				return halg;
			}
		}

		public static string UnionType = "YYF:邮驿付5*Km_unionPayyyf";

		/// <summary>
		/// Base address for every endpoint. When yyf_debug is 1, checksetting replaces it with the
		/// test address for the rest of this instance's life.
		/// </summary>
		private string url_pay = "https://yyfsvxm.postar.cn/yyfsevr";

		private string agetId = "";

		private string custId = "";

		private string custLogin = "";

		private string publickey = "";

		private string yyf_ip = "";

		public string IniFileStr = Environment.CurrentDirectory + "\\kmjxc.ini";

		/// <summary>
		/// Reads and writes kmjxc.ini in the working directory as it was at construction.
		/// IniFileStr names the same file for the settings dialog.
		/// </summary>
		private Km_IniFile Ini = new Km_IniFile(Environment.CurrentDirectory + "\\kmjxc.ini");

		private string path = Environment.CurrentDirectory + "\\kmprintfile.txt";

		/// <summary>
		/// Unix epoch in UTC, the zero point for the millisecond timeStamp sent with each request.
		/// </summary>
		private static DateTime timeStampStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Start time of the latest SendDataByPost call. Its catch block uses it to tell a slow
		/// failure from a fast one.
		/// </summary>
		private DateTime dt_request = DateTime.Now;

		/// <summary>
		/// str_name and str_ini are parallel arrays: label i is shown for INI key i in the settings
		/// dialog.
		/// </summary>
		public Km_unionPayyyf()
		{
			str_name = new string[4] { "机构ID", "商户ID", "商户手机号", "客户机IP" };
			str_ini = new string[4] { "yyf_agetId", "yyf_custId", "yyf_custLogin", "yyf_ip" };
		}

		public override int UnionPay_Sale(Km_UnionPayParm auo_param)
		{
			return Pay_Main(auo_param);
		}

		/// <summary>
		/// Merchant-scanned sale: asks for the customer's payment code and posts it with the amount
		/// to /order/scanByMerchant. Code "000000" returns 1 and puts the gateway order number in
		/// CardNo. Code "222222" returns 0 after storing the local orderNo and NumPayType.Pay in
		/// payparm, which Pay_Search reads. Any other code returns -1.
		/// </summary>
		public override int Pay_Detail(PayParameter payparm)
		{
			string errmsg = "";
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			if (!checksetting(out errmsg))
			{
				UnionPayParm.msg = errmsg;
				return -1;
			}
			Km_UnionPaywayInfo km_UnionPaywayInfo = new Km_UnionPaywayInfo("N");
			km_UnionPaywayInfo.ShowDialog();
			// An empty reply from the dialog means the cashier cancelled, and no request is sent.
			string payCode = km_UnionPaywayInfo.Returns.Trim();
			if (payCode == "")
			{
				UnionPayParm.msg = "取消扫码消费操作！";
				return -1;
			}
			string url = url_pay + "/order/scanByMerchant";
			string cashNo = UnionPayParm.CashNo;
			// The register number defaults to "999" because driveNo is always sent.
			if (string.IsNullOrEmpty(cashNo))
			{
				cashNo = "999";
			}
			// orderNo is generated locally and kept, because the timeout path and any later query
			// identify the sale by it.
			string orderNo = NewPayOrderNo(2);
			string timeStamp = DateTimeToLongTimeStamp(DateTime.Now).ToString();
			requestParams.Add("access", "3");
			requestParams.Add("agetId", agetId);
			requestParams.Add("custId", custId);
			requestParams.Add("driveNo", cashNo);
			requestParams.Add("tradingIp", yyf_ip);
			requestParams.Add("custLogin", custLogin);
			requestParams.Add("type", "P");
			// Amounts are sent in cents. For example, 12.34 becomes 1234. Convert.ToInt32 rounds
			// to the nearest sign (banker's rounding at .5), and it throws OverflowException
			// above int.MaxValue cents.
			requestParams.Add("txamt", Convert.ToInt32(UnionPayParm.SaleMoney * 100.0).ToString());
			requestParams.Add("txamtOrder", Convert.ToInt32(UnionPayParm.SaleMoney * 100.0).ToString());
			requestParams.Add("code", payCode);
			requestParams.Add("paymentChannel", "1");
			requestParams.Add("orderNo", orderNo);
			requestParams.Add("timeStamp", timeStamp);
			requestParams.Add("version", "1.0.0");
			// This serialized result is discarded, and the signature is computed from the
			// requestParams directly.
			Json.ToJson(requestParams);
			// The signature is computed before "sign" is added. Encrypt also skips that key, so
			// the order would not change the result.
			string sign = Encrypt(requestParams);
			requestParams.Add("sign", sign);
			string requestJson = Json.ToJson(requestParams);
			Km_Log.WriteLog("发送报文:" + requestJson);
			string data = SendDataByPost(url, requestJson, "application/json", "application/json");
			Km_Log.WriteLog("返回报文:" + data);
			// The marker means the request failed after more than three seconds, so the sale may
			// still have gone through. CheckOrderOverTime decides the result instead of reporting
			// a failure.
			if (data == "AuthByOper")
			{
				return CheckOrderOverTime(orderNo, "消费/SALE", "交易发生错误，请手工确认交易结果！");
			}
			YYF_Root yYF_Root = JsonConvert.DeserializeObject<YYF_Root>(data);
			// data is read without a null check, so a "000000" reply must carry a data object.
			if (yYF_Root.code == "000000")
			{
				UnionPayParm.msg = "消费成功";
				UnionPayParm.CardNo = yYF_Root.data.orderNo;
				Km_Log.WriteLog("UnionPay_sale 消费成功！");
				return 1;
			}
			if (yYF_Root.code == "222222")
			{
				payparm.OrderNo = orderNo;
				payparm.PayType = NumPayType.Pay;
				return 0;
			}
			UnionPayParm.msg = "消费失败" + yYF_Root.msg;
			Km_Log.WriteLog("UnionPay_sale 消费失败！" + yYF_Root.msg);
			return -1;
		}

		/// <summary>
		/// Queries a pending sale by payparm.OrderNo at /order/tradeQuery, reading the codes as
		/// Pay_Detail does. It returns 1 when paid, 0 while pending or after a slow failure, and -1
		/// for any other code. It relies on agetId, custId, custLogin and publickey already being
		/// loaded by an earlier checksetting in this instance.
		/// </summary>
		public override int Pay_Search(PayParameter payparm)
		{
			string url = url_pay + "/order/tradeQuery";
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			string timeStamp = DateTimeToLongTimeStamp(DateTime.Now).ToString();
			requestParams.Add("orderNo", payparm.OrderNo);
			requestParams.Add("agetId", agetId);
			requestParams.Add("custId", custId);
			requestParams.Add("custLogin", custLogin);
			requestParams.Add("timeStamp", timeStamp);
			requestParams.Add("version", "1.0.0");
			string sign = Encrypt(requestParams);
			requestParams.Add("sign", sign);
			string requestJson = Json.ToJson(requestParams);
			Km_Log.WriteLog("发送报文:" + requestJson);
			string data = SendDataByPost(url, requestJson, "application/json", "application/json");
			Km_Log.WriteLog("返回报文:" + data);
			if (data == "AuthByOper")
			{
				return 0;
			}
			YYF_Root yYF_Root = JsonConvert.DeserializeObject<YYF_Root>(data);
			if (yYF_Root.code == "000000")
			{
				UnionPayParm.msg = "消费成功";
				UnionPayParm.CardNo = yYF_Root.data.orderNo;
				return 1;
			}
			if (yYF_Root.code == "222222")
			{
				return 0;
			}
			// Only the failure path closes the loading indicator here; results 1 and 0 leave it
			// open.
			Km_PayLoading.EndLoading();
			UnionPayParm.msg = "消费失败" + yYF_Root.msg;
			Km_Log.WriteLog("sale_search 消费失败！" + yYF_Root.msg);
			return -1;
		}

		public override int UnionPay_Return(Km_UnionPayParm auo_param)
		{
			return Return_Main(auo_param);
		}

		/// <summary>
		/// Refund: collects the original transaction in a dialog and posts to /order/refund. It
		/// returns 1 for code "000000" with orderStatus "4", and -1 for orderStatus "3" or any
		/// other code. Other statuses return 0 after storing orderNo and NumPayType.Return in
		/// payparm for Return_Search.
		/// </summary>
		public override int Return_Detail(PayParameter payparm)
		{
			string errmsg = "";
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			if (!checksetting(out errmsg))
			{
				UnionPayParm.msg = errmsg;
				return -1;
			}
			UnionPayParm.RetType = "退货交易";
			Km_UnionRetMemoBankFormYYF km_UnionRetMemoBankFormYYF = new Km_UnionRetMemoBankFormYYF(UnionPayParm);
			km_UnionRetMemoBankFormYYF.ShowDialog();
			if (km_UnionRetMemoBankFormYYF.Returns == "")
			{
				UnionPayParm.msg = "提示:取消银联退货交易";
				return -1;
			}
			string url = url_pay + "/order/refund";
			string orgSerialNo = km_UnionRetMemoBankFormYYF.OrgSerialNo;
			string orgAuthId = km_UnionRetMemoBankFormYYF.OrgAuthId;
			string orgReferNo = km_UnionRetMemoBankFormYYF.OrgReferNo;
			string orderNo = NewPayOrderNo(2);
			string timeStamp = DateTimeToLongTimeStamp(DateTime.Now).ToString();
			requestParams.Add("orderNo", orderNo);
			// The original sale is referenced by OrgSerialNo as reOrderNo when that is given,
			// otherwise by OrgAuthId as tOrderNo. Exactly one of the two keys is sent.
			if (!string.IsNullOrEmpty(orgSerialNo))
			{
				requestParams.Add("reOrderNo", orgSerialNo);
			}
			else
			{
				requestParams.Add("tOrderNo", orgAuthId);
			}
			requestParams.Add("agetId", agetId);
			requestParams.Add("custId", custId);
			requestParams.Add("refundAmount", Convert.ToInt32(UnionPayParm.SaleMoney * 100.0).ToString());
			requestParams.Add("custLogin", custLogin);
			requestParams.Add("tag", orgReferNo);
			requestParams.Add("timeStamp", timeStamp);
			requestParams.Add("version", "1.0.0");
			string sign = Encrypt(requestParams);
			requestParams.Add("sign", sign);
			string requestJson = Json.ToJson(requestParams);
			Km_Log.WriteLog("发送报文:" + requestJson);
			string data = SendDataByPost(url, requestJson, "application/json", "application/json");
			Km_Log.WriteLog("返回报文:" + data);
			if (data == "AuthByOper")
			{
				return CheckOrderOverTime(orderNo, "退货/RETURN", "交易发生错误，请手工确认交易结果！");
			}
			YYF_Root yYF_Root = JsonConvert.DeserializeObject<YYF_Root>(data);
			// When data is missing, orderStatus is null, and a "000000" code falls through to the
			// pending result 0.
			string orderStatus = ((yYF_Root.data != null) ? yYF_Root.data.orderStatus : null);
			if (yYF_Root.code == "000000")
			{
				if (!string.IsNullOrEmpty(orderStatus) && orderStatus == "4")
				{
					UnionPayParm.msg = "退货成功";
					// The print record is written only for a confirmed refund, under the new local
					// orderNo.
					WritePosPrintFile(orderNo, "退货/RETURN", UnionPayParm.CardNo);
					Km_Log.WriteLog("UnionPay_Return 退货成功！");
					return 1;
				}
				if (!string.IsNullOrEmpty(orderStatus) && orderStatus == "3")
				{
					UnionPayParm.msg = "退货失败";
					Km_Log.WriteLog("UnionPay_Return 退货失败！");
					return -1;
				}
				payparm.OrderNo = orderNo;
				payparm.PayType = NumPayType.Return;
				return 0;
			}
			UnionPayParm.msg = "退货失败" + yYF_Root.msg;
			Km_Log.WriteLog("UnionPay_Return 退货失败！" + yYF_Root.msg);
			return -1;
		}

		/// <summary>
		/// Queries a pending refund by payparm.OrderNo at /order/refundQuery, sending no custLogin.
		/// Status "4" returns 1 with the gateway order number in CardNo. Status "3" or a
		/// non-"000000" code returns -1.
		/// </summary>
		public override int Return_Search(PayParameter payparm)
		{
			string url = url_pay + "/order/refundQuery";
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			string timeStamp = DateTimeToLongTimeStamp(DateTime.Now).ToString();
			requestParams.Add("orderNo", payparm.OrderNo);
			requestParams.Add("agetId", agetId);
			requestParams.Add("custId", custId);
			requestParams.Add("timeStamp", timeStamp);
			requestParams.Add("version", "1.0.0");
			string sign = Encrypt(requestParams);
			requestParams.Add("sign", sign);
			string requestJson = Json.ToJson(requestParams);
			Km_Log.WriteLog("发送报文:" + requestJson);
			string data = SendDataByPost(url, requestJson, "application/json", "application/json");
			Km_Log.WriteLog("返回报文:" + data);
			if (data == "AuthByOper")
			{
				return 0;
			}
			YYF_Root yYF_Root = JsonConvert.DeserializeObject<YYF_Root>(data);
			string orderStatus = ((yYF_Root.data != null) ? yYF_Root.data.orderStatus : null);
			if (yYF_Root.code == "000000")
			{
				if (!string.IsNullOrEmpty(orderStatus) && orderStatus == "4")
				{
					UnionPayParm.msg = "退货成功";
					Km_Log.WriteLog("return_rearch 退货成功！");
					UnionPayParm.CardNo = yYF_Root.data.orderNo;
					return 1;
				}
				if (!string.IsNullOrEmpty(orderStatus) && orderStatus == "3")
				{
					UnionPayParm.msg = "退货失败";
					Km_Log.WriteLog("UnionPay_Return 退货失败！");
					return -1;
				}
			}
			else
			{
				UnionPayParm.msg = "退货失败" + yYF_Root.msg;
				Km_Log.WriteLog("UnionPay_Return 退货失败！" + yYF_Root.msg);
				return -1;
			}
			// Reached when the code is "000000" but orderStatus is neither "4" nor "3", including
			// when data is null, so the refund is treated as still open.
			return 0;
		}

		/// <summary>
		/// Makes sure a client IP is in the INI before the settings dialog shows it. Whatever the
		/// dialog did, it then clears the stored public key and all cached fields, so the next
		/// checksetting rereads the INI and downloads a fresh key for the possibly changed IDs.
		/// </summary>
		public override int UnionPay_ParmSet(Km_UnionPayParm auo_param)
		{
			string clientIp = Ini.ReadString("UNIONPAY", "yyf_ip", "");
			if (string.IsNullOrEmpty(clientIp))
			{
				clientIp = GetClientLocalIPv4Address();
				Ini.WriteString("UNIONPAY", "yyf_ip", clientIp);
			}
			string iniFilePath = Environment.CurrentDirectory + "\\kmjxc.ini";
			Km_UnionPayMsgInfo km_UnionPayMsgInfo = new Km_UnionPayMsgInfo(auo_param, iniFilePath, str_name, str_ini, "");
			km_UnionPayMsgInfo.ShowDialog();
			Ini.WriteString("UNIONPAY", "yyf_publickey", "");
			publickey = "";
			agetId = "";
			custId = "";
			custLogin = "";
			yyf_ip = "";
			return 1;
		}

		/// <summary>
		/// Fetches the gateway public key for agetId from /rsakey/getKey into publickey. This
		/// request is unsigned, because signing needs the very key being fetched. A slow failure
		/// clears publickey, an error code leaves its old value, and a fast network failure throws
		/// to the caller.
		/// </summary>
		private void DownPublicKey()
		{
			string url = url_pay + "/rsakey/getKey";
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			string timeStamp = DateTimeToLongTimeStamp(DateTime.Now).ToString();
			requestParams.Add("agetId", agetId);
			requestParams.Add("timeStamp", timeStamp);
			requestParams.Add("version", "1.0.0");
			string requestJson = Json.ToJson(requestParams);
			string data = SendDataByPost(url, requestJson, "application/json", "application/json");
			if (data == "AuthByOper")
			{
				publickey = "";
				Km_Log.WriteLog("下载公钥失败，未返回信息。");
				return;
			}
			YYF_Root yYF_Root = JsonConvert.DeserializeObject<YYF_Root>(data);
			if (yYF_Root.code == "000000")
			{
				publickey = yYF_Root.data.pubKey;
			}
			else
			{
				Km_Log.WriteLog("下载公钥失败" + yYF_Root.msg);
			}
		}

		private string Encrypt(IDictionary parameter)
		{
			StringBuilder signBuilder = new StringBuilder();
			ArrayList keys = new ArrayList(parameter.Keys);
			// Ordinal sort compares code units, so uppercase sorts before lowercase. For example,
			// "tOrderNo" comes before "tag".
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				string paramValue = (string)parameter[key];
				// Null or empty values and the "sign" key are left out. For example,
				// {version:"1.0.0", agetId:"A1", custId:""} becomes "agetId=A1&version=1.0.0"
				// after the trailing '&' is trimmed.
				if (paramValue != null && "".CompareTo(paramValue) != 0 && "sign".CompareTo(key) != 0)
				{
					signBuilder.Append(key + "=" + paramValue + "&");
				}
			}
			string signText = signBuilder.ToString().TrimEnd('&');
			Km_Log.WriteLog("签名原文:" + signText);
			// sha256 emits 64 uppercase hex characters, which are lowercased here before
			// encryption.
			signText = sha256(signText).ToLower();
			// PayUtils.RSAPublicKeyJava2DotNet converts the stored key before RSAHelper loads it
			// with FromXmlString. The Base64 ciphertext is what is sent as "sign".
			string signature = RSAHelper.Encrypt(PayUtils.RSAPublicKeyJava2DotNet(publickey), signText);
			Km_Log.WriteLog("签名结果:" + signature);
			return signature;
		}

		/// <summary>
		/// Returns the SHA-256 of the UTF-8 bytes as hex, with two uppercase characters per byte.
		/// </summary>
		private string sha256(string data)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			byte[] hash = SHA256.Create().ComputeHash(bytes);
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				hex.Append(hash[i].ToString("X2"));
			}
			return hex.ToString();
		}

		/// <summary>
		/// Fills each empty field from the INI, taking yyf_ip from the local address if the INI has
		/// none. If any of the four IDs is still empty, it opens the settings dialog and rereads
		/// them. If one stays empty, it fails with the dialog's ReTurn text; otherwise it downloads
		/// and stores the key. Returns true only when a public key is present.
		/// </summary>
		private bool checksetting(out string errmsg)
		{
			errmsg = "";
			if (string.IsNullOrEmpty(agetId))
			{
				agetId = Ini.ReadString("UNIONPAY", "yyf_agetId", "");
			}
			if (string.IsNullOrEmpty(custId))
			{
				custId = Ini.ReadString("UNIONPAY", "yyf_custId", "");
			}
			if (string.IsNullOrEmpty(custLogin))
			{
				custLogin = Ini.ReadString("UNIONPAY", "yyf_custLogin", "");
			}
			if (string.IsNullOrEmpty(publickey))
			{
				publickey = Ini.ReadString("UNIONPAY", "yyf_publickey", "");
			}
			if (string.IsNullOrEmpty(yyf_ip))
			{
				yyf_ip = Ini.ReadString("UNIONPAY", "yyf_ip", "");
				if (string.IsNullOrEmpty(yyf_ip))
				{
					yyf_ip = GetClientLocalIPv4Address();
					Ini.WriteString("UNIONPAY", "yyf_ip", yyf_ip);
				}
			}
			// Debug mode switches to the test endpoint and clears the key on every call, so the
			// key is downloaded again and written over yyf_publickey.
			if (Ini.ReadString("UNIONPAY", "yyf_debug", "0") == "1")
			{
				publickey = "";
				url_pay = "http://testterpay.postar.cn/yyfsevr";
			}
			if (string.IsNullOrEmpty(agetId) || string.IsNullOrEmpty(custId) || string.IsNullOrEmpty(custLogin) || string.IsNullOrEmpty(yyf_ip))
			{
				string[] settingNames = new string[4] { "机构ID", "商户ID", "商户手机号", "客户机IP" };
				string[] iniKeys = new string[4] { "yyf_agetId", "yyf_custId", "yyf_custLogin", "yyf_ip" };
				Km_UnionPayMsgInfo km_UnionPayMsgInfo = new Km_UnionPayMsgInfo(UnionPayParm, IniFileStr, settingNames, iniKeys, "");
				km_UnionPayMsgInfo.ShowDialog();
				agetId = Ini.ReadString("UNIONPAY", "yyf_agetId", "");
				custId = Ini.ReadString("UNIONPAY", "yyf_custId", "");
				custLogin = Ini.ReadString("UNIONPAY", "yyf_custLogin", "");
				yyf_ip = Ini.ReadString("UNIONPAY", "yyf_ip", "");
				if (string.IsNullOrEmpty(agetId) || string.IsNullOrEmpty(custId) || string.IsNullOrEmpty(custLogin) || string.IsNullOrEmpty(yyf_ip))
				{
					errmsg = km_UnionPayMsgInfo.ReTurn;
					return false;
				}
				DownPublicKey();
				Ini.WriteString("UNIONPAY", "yyf_publickey", publickey);
			}
			else if (string.IsNullOrEmpty(publickey))
			{
				DownPublicKey();
				Ini.WriteString("UNIONPAY", "yyf_publickey", publickey);
			}
			// A failed or empty download ends here with an error, so no request goes out without a
			// key to sign it.
			if (string.IsNullOrEmpty(publickey))
			{
				errmsg = "公钥获取失败！";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns text for a number from 100 to 998, because the upper bound of Random.Next is
		/// exclusive.
		/// </summary>
		private string getrandom()
		{
			return new Random().Next(100, 999).ToString();
		}

		/// <summary>
		/// Milliseconds since the Unix epoch. Local and Unspecified inputs are first converted from
		/// local time. For example, 1970-01-01 00:00:01 UTC gives 1000.
		/// </summary>
		public long DateTimeToLongTimeStamp(DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - timeStampStartTime).TotalMilliseconds;
		}

		/// <summary>
		/// Posts postData as UTF-8 and returns the whole response body. HttpWebRequest throws for
		/// non-success HTTP statuses as well as network errors, so both reach the catch.
		/// </summary>
		public string SendDataByPost(string url, string postData, string contentType, string acceptType)
		{
			dt_request = DateTime.Now;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Timeout = 20000;
				httpWebRequest.ContentType = contentType;
				httpWebRequest.Accept = acceptType;
				httpWebRequest.Method = "POST";
				httpWebRequest.KeepAlive = false;
				Stream requestStream = httpWebRequest.GetRequestStream();
				byte[] bytes = Encoding.UTF8.GetBytes(postData);
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				return new StreamReader(httpWebRequest.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
			}
			catch (Exception ex)
			{
				Km_Log.WriteLog("调用异常:" + ex.Message);
				// A failure after more than three seconds returns the "AuthByOper" marker, since
				// the server may have processed the request. Quicker failures are rethrown to the
				// caller.
				if ((DateTime.Now - dt_request).TotalSeconds > 3.0)
				{
					Km_Log.WriteLog("进行人工确认流程");
					return "AuthByOper";
				}
				throw ex;
			}
		}

		public string GetClientLocalIPv4Address()
		{
			try
			{
				IPAddress[] hostAddresses = Dns.GetHostAddresses(Dns.GetHostName());
				string localIp = string.Empty;
				IPAddress[] addresses = hostAddresses;
				foreach (IPAddress iPAddress in addresses)
				{
					if (iPAddress.AddressFamily == AddressFamily.InterNetwork)
					{
						localIp = iPAddress.ToString();
					}
				}
				if (string.IsNullOrEmpty(localIp) || localIp.Contains(":") || localIp.StartsWith("172.") || localIp.StartsWith("25."))
				{
					localIp = "127.0.0.1";
				}
				return localIp;
			}
			catch (Exception ex)
			{
				Km_Log.WriteLog("IP获取错误:" + ex.Message);
				return "127.0.0.1";
			}
		}
	}
}
