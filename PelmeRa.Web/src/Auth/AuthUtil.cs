/*
 * Checks the installation's software license against local auth data and a remote auth platform,
 * and makes signed JSON POST calls to that platform. AuthValidation is the entry point: it runs
 * OnlineValidation when the platform answers and a check is due, and otherwise runs
 * LocalValidation. Both paths read an AuthListAnalysis, run the same family of checks and report
 * through an ObjResult, where Status 1 means pass and Status 0 means fail, and Msg carries the
 * text shown to the user. Each path also sets the shared static validationSucceed flag, and on
 * failure usually stores a "required on next time" flag through DbSrvSpy so the next login goes
 * online. Every platform call builds a BaseRequest whose sign is computed by GetSign before
 * reqData is attached, so the payload is never part of the signature.
 */
using GalvaVio.Web;
using ElleRio.Sheet;
using ZalvoRa.Core;
using BelneFen;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.LocalAuth;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Auth.Evtatix;
using PelmeRa.Web.Auth.Evtatix.Model;
using PelmeRa.Web.Classes;
using PelmeRa.Web.Classes.Auth;
using PelmeRa.Web.Classes.Auth.GlobalAuthAsset;
using TellaVan.HttpCleint;
using PelmeRa.Web.Models;
using LogConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml;
namespace PelmeRa.Web.Auth
{
	/// <summary>
	/// Every member is static. The shared state is two lock objects, the validationSucceed flag and
	/// the per-customer connection-string cache, and all of it lives for the whole application
	/// domain.
	/// </summary>
	public class AuthUtil
	{
		/// <summary>
		/// Held across the whole body of UpLoadCustSrvInfo. Only one caller at a time can read the
		/// local upload flag, post, and set the flag to "1".
		/// </summary>
		private static object objlock = new object();

		/// <summary>
		/// One value for the whole process. Whichever validation finishes last decides it, whatever
		/// user or request triggered it.
		/// </summary>
		public static bool validationSucceed = false;

		/// <summary>
		/// Maps a customer id to its server link string. It is created lazily under connStringLock
		/// and only ever added to in this class, so a changed ServerLinkStr row is not picked up
		/// until the process restarts.
		/// </summary>
		private static Dictionary<string, string> authCustIdAndConnString;

		private static object connStringLock = new object();

		public static bool AppIsRuningOnQuaneRel
		{
			get
			{
				return CustomWebConfigRetriever.GetRunningOnQuanerel();
			}
		}

		/// <summary>
		/// The result depends on the ConnectionString app setting, and an empty setting returns "".
		/// When CityPlatForm is exactly "true", the session's CustId, or "" with no context or
		/// value, picks a per-customer string through GetCityPlatFormConnString. Otherwise a
		/// non-empty cust_DB_Name wins over the session's CUST_DB_NAME, and that name is put into
		/// the string. isChangeTsetDB is passed to DecryConnString in both branches.
		/// </summary>
		public static string GetConnString(bool isChangeTsetDB = true, string cust_DB_Name = "")
		{
			string connString = ConfigurationManager.AppSettings["ConnectionString"];
			string cityPlatForm = BaseUtil.VarToStr(ConfigurationManager.AppSettings["CityPlatForm"]);
			HttpContext current = HttpContext.Current;
			if (StrUtil.IsEmpty(connString))
			{
				return "";
			}
			if (cityPlatForm == "true")
			{
				// Here the configured string is decrypted unchanged and used only to reach the
				// CustomerDb table. The string returned is the looked-up link string, not the
				// configured one.
				return AuthUtil.GetCityPlatFormConnString(BaseUtil.VarToStr((current == null || current.Session["CustId"] == null) ? "" : current.Session["CustId"]), FileOperUtil.DecryConnString(connString, isChangeTsetDB));
			}
			object dbNameValue;
			if (!(cust_DB_Name == ""))
			{
				object obj = cust_DB_Name;
				dbNameValue = obj;
			}
			else
			{
				dbNameValue = ((current == null || current.Session == null) ? "" : current.Session["CUST_DB_NAME"]);
			}
			// The database name is swapped into the raw configured string before it is decrypted,
			// not afterwards.
			string custDbName = BaseUtil.VarToStr(dbNameValue);
			return FileOperUtil.DecryConnString(BaseUtil.ReplaceDbNameInConnStr(connString, custDbName), isChangeTsetDB);
		}

		/// <summary>
		/// The lock covers only the cache read and the cache write, not the database query. Two
		/// threads that miss the same custId at once both query, and the later write replaces the
		/// earlier one with the row it read.
		/// </summary>
		public static string GetCityPlatFormConnString(string custId, string connString)
		{
			lock (AuthUtil.connStringLock)
			{
				if (AuthUtil.authCustIdAndConnString == null)
				{
					AuthUtil.authCustIdAndConnString = new Dictionary<string, string>();
				}
				if (AuthUtil.authCustIdAndConnString.ContainsKey(custId))
				{
					return AuthUtil.authCustIdAndConnString[custId];
				}
			}
			SqlConnection sqlConnection = new SqlConnection(connString);
			string cmdText = "select ServerLinkStr from CustomerDb where custId=@custId";
			sqlConnection.Open();
			SqlCommand sqlCommand = sqlConnection.CreateCommand();
			sqlCommand.CommandText = cmdText;
			// The parameterized query keeps custId out of the SQL text. A null custId is sent as
			// "".
			sqlCommand.Parameters.AddWithValue("@custId", custId ?? "");
			string serverLinkStr = BaseUtil.VarToStr(sqlCommand.ExecuteScalar());
			// The OLE DB Provider keyword is removed because SqlConnection rejects unknown
			// keywords such as Provider.
			serverLinkStr = serverLinkStr.Replace("Provider=SQLOLEDB.1;", "");
			sqlConnection.Close();
			lock (AuthUtil.connStringLock)
			{
				AuthUtil.authCustIdAndConnString[custId] = serverLinkStr;
			}
			return serverLinkStr;
		}

		/// <summary>
		/// Returns true when no spy exists and errMsg already holds text. Otherwise the result
		/// comes from the spy's own check, which may also fill errMsg.
		/// </summary>
		public static bool ValidateCustHasRegBasicInfo(ref string errMsg, DateTime? regExpireDate)
		{
			DbSrvSpy srvSpy = AuthUtil.GetSrvSpy("");
			return srvSpy == null && !string.IsNullOrEmpty(errMsg) || (srvSpy != null && srvSpy.ValidateCustHasRegBasicInfo(ref errMsg, regExpireDate));
		}

		public static CustStatus GetCustStatus()
		{
			return AuthUtil.GetAuthListAnalysis(null).GetCustStatus();
		}

		public static bool AuthInfoExists()
		{
			return AuthUtil.GetAuthListAnalysis(null).AuthInfoExists();
		}

		/// <summary>
		/// Always answers true, whatever the state of the auth data.
		/// </summary>
		public static bool BuildAuthWhileNotFound()
		{
			return true;
		}

		public static DateTime GetDbSrvDateTime()
		{
			return AuthUtil.GetAuthListAnalysis(null).GetDbSrvDateTime();
		}

		public static DbSrvSpy GetSrvSpy(string cust_DB_Name = "")
		{
			return new DbSrvSpy(AuthUtil.GetConnString(true, cust_DB_Name));
		}

		/// <summary>
		/// When authList is null, the list is loaded from the client database through a new
		/// DbSrvSpy. A new analysis is built on every call, so each wrapper above and each call in
		/// the validation methods re-reads current data. OnlineValidation relies on this to see the
		/// SN it has just written.
		/// </summary>
		public static AuthListAnalysis GetAuthListAnalysis(Dictionary<string, string> authList = null)
		{
			DbSrvSpy srvSpy = AuthUtil.GetSrvSpy("");
			if (srvSpy == null)
			{
				return null;
			}
			if (authList == null)
			{
				authList = srvSpy.GetAuthListOnClientDb();
			}
			return new AuthListAnalysis(AuthUtil.GetConnString(true, ""), authList);
		}

		public static bool CanAccessIdc()
		{
			return new ArchiveAgent().CanAccessIdc();
		}

		/// <summary>
		/// The token carries the customer id, name and database instance name, plus the DN, HDCD
		/// and MACCD auth entries. The last two token arguments are always empty.
		/// </summary>
		public static AccessToken GenAccessToken()
		{
			AuthListAnalysis authListAnalysis = AuthUtil.GetAuthListAnalysis(null);
			authListAnalysis.GetCustIdInSysSoftWareAuth();
			return AccessToken.GenToken(authListAnalysis.GetCustIdInSysSoftWareAuth(), authListAnalysis.GetCustName(), authListAnalysis.GetDbInstanceName(), authListAnalysis.GetAuthEntryValue("DN"), authListAnalysis.GetAuthEntryValue("HDCD"), authListAnalysis.GetAuthEntryValue("MACCD"), "", "");
		}

		public static string GetSafeCode()
		{
			// "-NotFoundEntryInSn-" is the marker for a missing MLP entry. It is mapped to "",
			// which SetSafeCode treats as "keep the current code".
			string array = AuthUtil.GetAuthListAnalysis(null).GetAuthEntryValue("MLP");
			if (array == "-NotFoundEntryInSn-")
			{
				return "";
			}
			return array;
		}

		/// <summary>
		/// Fetches the customer's SN from the platform and writes it into the local auth list when
		/// allowed. It then runs the license checks and posts a validation record. With
		/// isValidation false the record and the next-time flag are still written, but every check
		/// failure after the product-id check is ignored and Status 1 is returned.
		/// </summary>
		public static ObjResult OnlineValidation(bool isValidation = true)
		{
			ObjResult objResult = new ObjResult();
			// This static flag is set before the spy is created and is not reset in this method.
			DbSrvSpy.IsOftenGetSn = true;
			DbSrvSpy srvSpy = AuthUtil.GetSrvSpy("");
			ArchiveAgent archiveAgent = new ArchiveAgent();
			string custIdInSysSoftWareAuth = AuthUtil.GetAuthListAnalysis(null).GetCustIdInSysSoftWareAuth();
			string custName = AuthUtil.GetAuthListAnalysis(null).GetCustName();
			// This status is read before any SN sync and is used only when the fetch throws. It is
			// read again after the sync.
			CustStatus custStatus = AuthUtil.GetCustStatus();
			SN sn = null;
			try
			{
				sn = AuthUtil.GetCustSN(custIdInSysSoftWareAuth);
			}
			catch (Exception ex)
			{
				// If the platform call fails, a customer whose status is CustStatus.正式启用 still
				// passes, with Status 1 and no Msg, and validationSucceed keeps its earlier value.
				// Any other status fails with the exception text.
				if (custStatus == CustStatus.正式启用)
				{
					objResult.Status = 1;
					return objResult;
				}
				objResult.Status = 0;
				objResult.Msg = "获取授权信息出现异常：" + ex.Message;
				return objResult;
			}
			// GetCustSN returns null when the platform answers with a non-zero code, so nothing is
			// synced in that case. An SN for a different customer id is applied only when its
			// IgnoreOnValidationError is "1".
			if (sn != null && (custIdInSysSoftWareAuth == sn.CustId || sn.IgnoreOnValidationError == "1"))
			{
				srvSpy.SetSysSoftwareAuthListFromSn(sn, true);
				string unionPayType = sn.UnionPayType;
				// Stores the SN's UnionPayType as System_UnionPayType. AuthOtherPay and
				// ShowShoubei treat the value "2" as the scan-payment type.
				SysSettingBiz sysSettingBiz = EntityBiz<SysSettingBiz, SysSetting>.Proxy;
				SysSetting entity = new SysSetting
				{
					Id = "System_UnionPayType",
					Name = "银联授权类型",
					Value = unionPayType,
					Description = "1普通银联支付；2扫码支付的银联支付"
				};
				sysSettingBiz.SaveSet(entity);
			}
			// A CustStatus of "3" in the fetched SN blocks use straight away and forces an online
			// check on the next login.
			if (sn != null && sn.CustStatus.Trim() == "3")
			{
				objResult.Status = 0;
				objResult.Msg = string.Format("系统被停用，请与软件服务商或科脉取得联系。<br/>用户编号：<br/><u><b>{0}</b></u>", custIdInSysSoftWareAuth);
				AuthUtil.validationSucceed = false;
				srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
				return objResult;
			}
			// Read again so that this status and the analysis below reflect the SN just written by
			// SetSysSoftwareAuthListFromSn.
			custStatus = AuthUtil.GetCustStatus();
			AuthListAnalysis authListAnalysis = AuthUtil.GetAuthListAnalysis(null);
			AuthAnalysisResult<string> authCountResult = authListAnalysis.ValidateAuthCount(0, "", "");
			AuthAnalysisResult<string> coreDllHashCodeResult = authListAnalysis.ValidateCoreDllHashCode();
			// The authorized hash is copied into RealValue. Only AuthValue is used afterwards, in
			// the validation record, and this result's IsValid is never consulted.
			coreDllHashCodeResult.RealValue = coreDllHashCodeResult.AuthValue;
			AuthAnalysisResult<string> custNameResult = authListAnalysis.ValidateCustName();
			AuthAnalysisResult<string> dbSrvDateTimeResult = authListAnalysis.ValidateDbSrvDateTimeIllegal();
			AuthAnalysisResult<DbSrvInfo> dbSrvEnvValidationResult = authListAnalysis.ValidateDbSrvEnviroment();
			AuthAnalysisResult<DateTime> expireDateResult = authListAnalysis.ValidateExpireDate();
			AuthAnalysisResult<DateTime> tipsBeforeExpireResult = authListAnalysis.ValidateTipsBeforeExpire();
			// The count of branches that use union pay is compared later with the authorized
			// count. For example, 5 authorized and 6 used fails with code 1001.
			int usedUnionPayCount = SysBranchBiz.Proxy.UseUnionPayCount();
			int authUnionPayCount = BaseUtil.VarToInt(authListAnalysis.GetNewAuthCountString());
			// The product-id check fails the call before any record is posted, even when
			// isValidation is false.
			if (authListAnalysis.GetProdId().ToUpper() == "WXCPF")
			{
				objResult.Status = 0;
				objResult.Msg = string.Format("授权产品为小蛙，软件版本为蛙笑，请联系软件服务商<br/>用户编号：<br/><u><b>{0}</b></u>", custIdInSysSoftWareAuth);
				AuthUtil.validationSucceed = false;
				return objResult;
			}
			string validationSummary = "";
			// With IgnoreOnValidationError "1" the checks are skipped and the call passes, and no
			// validation record is posted. Before that, the stored customer-name setting is
			// aligned with the authorized name. If the server environment differs, the real server
			// info is reported and a fresh SN is fetched and applied.
			if (sn != null && sn.IgnoreOnValidationError == "1")
			{
				SysSetting sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("System_Customer_Name");
				if (sysSetting != null)
				{
					string savedCustName = BaseUtil.VarToStr(sysSetting.Value);
					string authCustName = BaseUtil.VarToStr(custNameResult.AuthValue);
					if (savedCustName != authCustName)
					{
						sysSetting.Value = authCustName;
						EntityBiz<SysSettingBiz, SysSetting>.Proxy.Update(sysSetting);
					}
				}
				if (!dbSrvEnvValidationResult.IsValid)
				{
					CustValidationInfoAuth custValidationInfoAuth = new CustValidationInfoAuth();
					custValidationInfoAuth.custId = custIdInSysSoftWareAuth;
					custValidationInfoAuth.dbInstanceName = dbSrvEnvValidationResult.RealValue.DbInstanceName;
					custValidationInfoAuth.dbName = dbSrvEnvValidationResult.RealValue.DbName;
					custValidationInfoAuth.dbsrvName = dbSrvEnvValidationResult.RealValue.DbSrvName;
					custValidationInfoAuth.dbVersion = dbSrvEnvValidationResult.RealValue.DbVersion;
					custValidationInfoAuth.hardDiskCode = dbSrvEnvValidationResult.RealValue.HardDiskCode;
					custValidationInfoAuth.macAddr = dbSrvEnvValidationResult.RealValue.MacCode;
					try
					{
						AuthUtil.UpdateCustSrvInfo(custValidationInfoAuth);
						sn = AuthUtil.GetCustSN(custIdInSysSoftWareAuth);
						if (sn != null)
						{
							srvSpy.SetSysSoftwareAuthListFromSn(sn, false);
						}
					}
					catch (Exception ex2)
					{
						// UpdateCustSrvInfo catches its own errors, so this catch sees failures
						// from GetCustSN or from applying the SN.
						LogHelper.SetErrorLogAsync(ex2, 0.0);
						objResult.Status = 0;
						objResult.Msg = ex2.Message;
						return objResult;
					}
				}
				AuthUtil.validationSucceed = true;
				objResult.Status = 1;
				return objResult;
			}
			// Only these four checks decide the overall flag and the record's isValid. The
			// customer-name, near-expiry, hash and union-pay results do not affect it.
			bool isValid = authCountResult.IsValid && dbSrvDateTimeResult.IsValid && dbSrvEnvValidationResult.IsValid && expireDateResult.IsValid;
			if (!authCountResult.IsValid)
			{
				// Each failed check appends its label and the result's ToString, with no separator
				// between entries.
				validationSummary = validationSummary + "授权数目校验无效：" + authCountResult.ToString();
			}
			if (!dbSrvDateTimeResult.IsValid)
			{
				validationSummary = validationSummary + "DB服务器日期有篡改：" + dbSrvDateTimeResult.ToString();
			}
			if (!dbSrvEnvValidationResult.IsValid)
			{
				validationSummary = validationSummary + "DB服务器环境有篡改：" + dbSrvEnvValidationResult.ToString();
			}
			if (!expireDateResult.IsValid)
			{
				validationSummary = validationSummary + "过期时间已到：" + expireDateResult.ToString();
			}
			// Set before the record is posted and whatever isValidation is, so any failed check
			// forces an online check on the next login.
			srvSpy.SetOnlineValidationIsRequiredOnNextTime(!isValid);
			// AddValidationRec catches its own errors, so failing to post this record never
			// changes the outcome. Both timestamps are the local server time.
			AuthUtil.AddValidationRec(new ValidationRecAuth
			{
				coreDllHashCodeOnClientSrv = coreDllHashCodeResult.AuthValue,
				custId = custIdInSysSoftWareAuth,
				hardwareCodeOnIdcServer = dbSrvEnvValidationResult.AuthValue.ToString(),
				harewareCodeOnClientSrv = dbSrvEnvValidationResult.RealValue.ToString(),
				isValid = (isValid ? "1" : "0"),
				operDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
				validationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
				validationSummary = validationSummary,
				authCustName = custNameResult.AuthValue,
				realCustName = custNameResult.RealValue,
				snOnClientSrv = "",
				snOnIdcServer = ""
			});
			// The checks run in this order: auth count, union pay, database environment,
			// near-expiry tip, expiry. The first failure returns. A near-expiry tip returns Status
			// 1 with a Msg, so the expiry check is not reached in that case.
			if (isValidation)
			{
				string msg = "";
				if (!authCountResult.IsValid)
				{
					AuthUtil.validationSucceed = false;
					msg = authCountResult.Msg;
					objResult.Status = 0;
					objResult.Msg = msg;
					objResult.Code = "1001";
					return objResult;
				}
				if (usedUnionPayCount > authUnionPayCount)
				{
					msg = string.Format("银联授权无效，允许使用银联点数：{0}，已经使用银联点数：{1}，", authUnionPayCount, usedUnionPayCount);
					objResult.Status = 0;
					objResult.Msg = msg;
					objResult.Code = "1001";
					return objResult;
				}
				LogHelper.SetDebugLogAsync("OnlineValidation dbSrvEnvValidationResult.IsValid:" + dbSrvEnvValidationResult.IsValid);
				if (!dbSrvEnvValidationResult.IsValid)
				{
					msg = string.Format("数据库服务器配置信息与授权不符，请联系科脉或软件服务商处理处理。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>若已处理，请重新登录", custIdInSysSoftWareAuth);
					AuthUtil.validationSucceed = false;
					// UpLoadCustSrvInfo posts only while the local upload flag is "0" and then
					// sets it to "1". This report is therefore sent at most once while the flag
					// stays set.
					AuthUtil.UpLoadCustSrvInfo(new CustValidationInfoAuth
					{
						custId = custIdInSysSoftWareAuth,
						dbInstanceName = dbSrvEnvValidationResult.RealValue.DbInstanceName,
						dbName = dbSrvEnvValidationResult.RealValue.DbName,
						dbsrvName = dbSrvEnvValidationResult.RealValue.DbSrvName,
						dbVersion = dbSrvEnvValidationResult.RealValue.DbVersion,
						hardDiskCode = dbSrvEnvValidationResult.RealValue.HardDiskCode,
						macAddr = dbSrvEnvValidationResult.RealValue.MacCode
					});
					objResult.Status = 0;
					objResult.Msg = msg;
					return objResult;
				}
				AuthAgent.UpdateUploadFlag();
				if (!tipsBeforeExpireResult.IsValid)
				{
					// The days are rounded down and one is added. For example, an expiry 10.5 days
					// after RealValue shows 11 days, and 0.2 days shows 1.
					int daysLeft = (int)(tipsBeforeExpireResult.AuthValue - tipsBeforeExpireResult.RealValue).TotalDays + 1;
					if (custStatus == CustStatus.正式启用)
					{
						msg = string.Format("距离正式使用结束还剩{0}天，如需继续使用请联系软件服务商处理。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{1}</b></u>", daysLeft, custIdInSysSoftWareAuth);
					}
					else
					{
						msg = string.Format("距离试用结束还剩{0}天，如需购买正式版请联系软件服务商处理。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{1}</b></u>", daysLeft, custIdInSysSoftWareAuth);
					}
					objResult.Status = 1;
					objResult.Msg = msg;
					AuthUtil.validationSucceed = true;
					return objResult;
				}
				if (!expireDateResult.IsValid)
				{
					if (custStatus == CustStatus.正式启用)
					{
						msg = string.Format("您的使用已过期，过期日期：{1}<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>请联系科脉或软件服务商处理。若已处理，请重新登录", custIdInSysSoftWareAuth, expireDateResult.AuthValue.ToString("yyyy-MM-dd"));
					}
					else
					{
						msg = string.Format("您的试用已过期，过期日期：{1}<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>请联系科脉或软件服务商处理。若已处理，请重新登录", custIdInSysSoftWareAuth, expireDateResult.AuthValue.ToString("yyyy-MM-dd"));
					}
					AuthUtil.validationSucceed = false;
					objResult.Status = 0;
					objResult.Msg = msg;
					return objResult;
				}
			}
			// Reached when every check passes, or when isValidation is false and the product check
			// passed.
			AuthUtil.validationSucceed = true;
			objResult.Status = 1;
			return objResult;
		}

		/// <summary>
		/// 页面按照授权情况增加标题
		/// </summary>
		public static void DecoratePageTitle(Page page)
		{
			string description = TellaVan.Model.EnumUtil.GetDescription(AuthUtil.GetCustStatus());
			if (!BaseUtil.VarToStr(page.Title).Contains("[") || !BaseUtil.VarToStr(page.Title).EndsWith("]"))
			{
				if (description.Contains("试用"))
				{
					description = "试用版";
				}
				else if (description.Contains("正式"))
				{
					description = "正式版";
				}
				string text = string.Empty;
				var sysSetting = SysSettingBiz.Proxy.LoadByKey("System_MultiVersion_Type", "");
				if (sysSetting != null && !string.IsNullOrWhiteSpace(sysSetting.Value))
				{
					switch (sysSetting.Value.ToUpper())
					{
					case "A":
						text = "美容化妆";
						break;
					case "B":
						text = "休闲零食";
						break;
					case "C":
						text = "母婴";
						break;
					case "D":
						text = "便利店";
						break;
					case "E":
						text = "水果";
						break;
					default:
						text = "";
						break;
					}
				}
				if (!string.IsNullOrWhiteSpace(text))
				{
					description = text + " · " + description;
				}
				page.Title = string.Format("{0}[{1}]", page.Title, description);
			}
		}

		/// <summary>
		/// 授权验证
		/// </summary>
		public static ObjResult AuthValidation()
		{
			ObjResult objResult = new ObjResult();
			ObjResult result;
			try
			{
				LogHelper.SetDebugLogAsync("校验开始 AuthValidation");
				DbSrvSpy srvSpy = AuthUtil.GetSrvSpy("");
				bool isRequiredOnNextTime = srvSpy.GetOnlineValidationIsRequiredOnNextTime() == "1";
				LocalAuthUtil localAuthUtil = new LocalAuthUtil();
				string loginDate = localAuthUtil.GetLoginDate();
				bool isFirstLoginToday = false;
				LogHelper.SetDebugLogAsync("loginDate " + loginDate);
				LogHelper.SetDebugLogAsync("本次是否必须校验 " + isRequiredOnNextTime);
				LogHelper.SetDebugLogAsync("是否是第一次登陆 " + isFirstLoginToday);
				// Only the date parts are compared. For example, a last login at 23:59 yesterday
				// and a call at 00:01 today differ by 1 day, which counts as the first login
				// today.
				if ((DateTime.Now.Date - BaseUtil.VarToDate(loginDate).Date).Days >= 1)
				{
					isFirstLoginToday = true;
				}
				else
				{
					isFirstLoginToday = false;
				}
				// Today's date is stored as the login date before validation runs, so a second
				// call on the same day sees isFirstLoginToday as false, even when the first call
				// failed.
				string updateSysLocalAuthFormatString = Sql.GetUpdateSysLocalAuthFormatString("Local_LoginDate", "L_LD", DateTime.Now.Date.ToString());
				SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString);
				AuthListAnalysis authListAnalysis = AuthUtil.GetAuthListAnalysis(null);
				DateTime expireDate = BaseUtil.VarToDate(authListAnalysis.GetExpireDate());
				DateTime dbSrvDateTime = AuthUtil.GetDbSrvDateTime();
				string custIdInSysSoftWareAuth = authListAnalysis.GetCustIdInSysSoftWareAuth();
				CustStatus custStatus = AuthUtil.GetCustStatus();
				LogHelper.SetDebugLogAsync("判断网络开始 CanAccessService");
				bool canAccessService = AuthUtil.CanAccessService(custIdInSysSoftWareAuth);
				LogHelper.SetDebugLogAsync("判断网络结果 " + canAccessService);
				// A reachable platform with nothing due still goes to LocalValidation.
				if (canAccessService && (isRequiredOnNextTime || isFirstLoginToday))
				{
					objResult = AuthUtil.OnlineValidation(true);
					// The fail counter and the last online-validation date are reset only on a
					// clean pass. A near-expiry pass, which is Status 1 with a Msg, leaves both
					// unchanged.
					if (objResult.Status == 1 && string.IsNullOrEmpty(objResult.Msg))
					{
						string updateSysLocalAuthFormatString2 = Sql.GetUpdateSysLocalAuthFormatString("Local_OnlineValidationFailNum", "L_OVFN", "0");
						SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString2);
						string updateSysLocalAuthFormatString3 = Sql.GetUpdateSysLocalAuthFormatString("Local_OnlineValidationDate", "L_OVD", DateTime.Now.ToString("yyyy-MM-dd"));
						SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString3);
					}
				}
				else
				{
					// The days come from the license expiry and the database server's clock. For
					// example, an expiry 2.4 days away while offline blocks use and shows (int)2.4
					// + 1 = 3 days. A value of 0 or less, or more than 3, falls through to local
					// validation.
					double daysLeft = (expireDate - dbSrvDateTime).TotalDays;
					if (daysLeft > 0.0 && daysLeft <= 3.0 && !canAccessService)
					{
						string description = ZalvoRa.Core.EnumUtil.GetDescription(custStatus);
						AuthUtil.validationSucceed = false;
						srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
						objResult.Status = 0;
						objResult.Msg = string.Format("系统当前是（{0}），只剩下{1}天试用，服务器联网才能使用，请联网后重试。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{2}</b></u>", description, (int)daysLeft + 1, custIdInSysSoftWareAuth);
						result = objResult;
						return result;
					}
					LogHelper.SetDebugLogAsync("本地校验开始 LocalValidation");
					objResult = AuthUtil.LocalValidation();
					LogHelper.SetDebugLogAsync("本地校验结束 LocalValidation");
				}
				LogHelper.SetDebugLogAsync("校验结束 AuthValidation");
				result = objResult;
			}
			catch (Exception ex)
			{
				objResult.Status = 0;
				objResult.Msg = ex.Message;
				result = objResult;
			}
			return result;
		}

		/// <summary>
		/// Works offline from the local auth data. Each time more than 15 days have passed since
		/// the stored online-validation date, one failure is counted. The date is then moved to
		/// today, which grants another 15 days. After that, the same checks as the online path run,
		/// except that no record is posted.
		/// </summary>
		public static ObjResult LocalValidation()
		{
			ObjResult objResult = new ObjResult();
			DbSrvSpy srvSpy = AuthUtil.GetSrvSpy("");
			LocalAuthUtil localAuthUtil = new LocalAuthUtil();
			string localOnlineValidationDate = localAuthUtil.GetLocalOnlineValidationDate();
			string today = DateTime.Now.Date.ToString();
			int failNum = BaseUtil.VarToInt(localAuthUtil.GetLocalOnlineValidationNotSucceedNum());
			string custIdInSysSoftWareAuth = srvSpy.GetCustIdInSysSoftWareAuth();
			// For example, with a count of 2 and 16 days elapsed, the count becomes 3 and is
			// stored with today's date. The next lapse of more than 15 days makes it 4, which
			// blocks use until an online validation succeeds, roughly 3 x 15 = 45 days offline.
			if ((DateTime.Now.Date - BaseUtil.VarToDate(localOnlineValidationDate)).TotalDays > 15.0)
			{
				failNum++;
				if (failNum <= 3)
				{
					string updateSysLocalAuthFormatString = Sql.GetUpdateSysLocalAuthFormatString("Local_OnlineValidationFailNum", "L_OVFN", failNum.ToString());
					SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString);
					string updateSysLocalAuthFormatString2 = Sql.GetUpdateSysLocalAuthFormatString("Local_OnlineValidationDate", "L_OVD", today);
					SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString2);
				}
				else
				{
					objResult.Status = 0;
					objResult.Msg = string.Format("您使用的蛙笑管理软件已经超过45天未联网获取授权信息，请联网登陆", new object[0]);
					srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
					AuthUtil.validationSucceed = false;
					return objResult;
				}
			}
			AuthListAnalysis authListAnalysis = AuthUtil.GetAuthListAnalysis(null);
			CustStatus custStatus = authListAnalysis.GetCustStatus();
			// A status of CustStatus.暂时停用 fails at once and forces an online check on the next
			// login.
			if (custStatus == CustStatus.暂时停用)
			{
				objResult.Status = 0;
				objResult.Msg = string.Format("系统被停用，请与软件服务商或科脉取得联系。<br/>用户编号：<br/><u><b>{0}</b></u>", custIdInSysSoftWareAuth);
				AuthUtil.validationSucceed = false;
				srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
			}
			else
			{
				// The customer-name and server-date checks run, but their results are not used
				// here. Unlike the online path, the product-id check comes after the auth-count
				// check.
				AuthAnalysisResult<string> authCountResult = authListAnalysis.ValidateAuthCount(0, "", "");
				AuthAnalysisResult<string> coreDllHashCodeResult = authListAnalysis.ValidateCoreDllHashCode();
				coreDllHashCodeResult.RealValue = coreDllHashCodeResult.AuthValue;
				authListAnalysis.ValidateCustName();
				authListAnalysis.ValidateDbSrvDateTimeIllegal();
				AuthAnalysisResult<DbSrvInfo> dbSrvEnvValidationResult = authListAnalysis.ValidateDbSrvEnviroment();
				AuthAnalysisResult<DateTime> expireDateResult = authListAnalysis.ValidateExpireDate();
				AuthAnalysisResult<DateTime> tipsBeforeExpireResult = authListAnalysis.ValidateTipsBeforeExpire();
				int usedUnionPayCount = SysBranchBiz.Proxy.UseUnionPayCount();
				int authUnionPayCount = BaseUtil.VarToInt(authListAnalysis.GetNewAuthCountString());
				string prodId = authListAnalysis.GetProdId();
				if (!authCountResult.IsValid)
				{
					AuthUtil.validationSucceed = false;
					srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
					objResult.Status = 0;
					objResult.Code = "1001";
					// Code "1001" is shared by the auth-count and union-pay failures, on both the
					// online and the local path.
					objResult.Msg = authCountResult.Msg;
				}
				else if (prodId.ToUpper() == "WXCPF")
				{
					objResult.Msg = string.Format("授权产品为小蛙，软件版本为蛙笑，请联系软件服务商<br/>用户编号：<br/><u><b>{0}</b></u>", custIdInSysSoftWareAuth);
					objResult.Status = 0;
					AuthUtil.validationSucceed = false;
				}
				else if (usedUnionPayCount > authUnionPayCount)
				{
					objResult.Status = 0;
					objResult.Msg = string.Format("银联授权无效，允许使用银联点数：{0}，已经使用：{1}，", authUnionPayCount, usedUnionPayCount);
					objResult.Code = "1001";
				}
				else
				{
					LogHelper.SetDebugLogAsync("OnlineValidation dbSrvEnvValidationResult.IsValid:" + dbSrvEnvValidationResult.IsValid);
					if (!dbSrvEnvValidationResult.IsValid)
					{
						AuthUtil.validationSucceed = false;
						srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
						objResult.Msg = string.Format("数据库服务器配置信息与授权不符，请联系科脉或软件服务商处理。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>若已处理，请重新登录", custIdInSysSoftWareAuth);
						objResult.Status = 0;
						// This is the same one-time report as on the online path, gated by the
						// local upload flag.
						AuthUtil.UpLoadCustSrvInfo(new CustValidationInfoAuth
						{
							custId = custIdInSysSoftWareAuth,
							dbInstanceName = dbSrvEnvValidationResult.RealValue.DbInstanceName,
							dbName = dbSrvEnvValidationResult.RealValue.DbName,
							dbsrvName = dbSrvEnvValidationResult.RealValue.DbSrvName,
							dbVersion = dbSrvEnvValidationResult.RealValue.DbVersion,
							hardDiskCode = dbSrvEnvValidationResult.RealValue.HardDiskCode,
							macAddr = dbSrvEnvValidationResult.RealValue.MacCode
						});
					}
					else
					{
						AuthAgent.UpdateUploadFlag();
						string msg = "";
						if (!tipsBeforeExpireResult.IsValid)
						{
							// The same rounding as the online path: the days are cut down to a
							// whole number and one is added.
							int daysLeft = (int)(tipsBeforeExpireResult.AuthValue - tipsBeforeExpireResult.RealValue).TotalDays + 1;
							if (custStatus == CustStatus.正式启用)
							{
								msg = string.Format("距离正式使用结束还剩{0}天，如需继续使用请联系软件服务商。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{1}</b></u>", daysLeft, custIdInSysSoftWareAuth);
							}
							else
							{
								msg = string.Format("距离试用结束还剩{0}天，如需购买正式版请联系软件服务商。<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{1}</b></u>", daysLeft, custIdInSysSoftWareAuth);
							}
							objResult.Status = 1;
							AuthUtil.validationSucceed = true;
							objResult.Msg = msg;
						}
						else if (!expireDateResult.IsValid)
						{
							if (custStatus == CustStatus.正式启用)
							{
								msg = string.Format("您的使用已过期，过期日期：{1}<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>请联系科脉或软件服务商处理。若已处理，请重新登录", custIdInSysSoftWareAuth, expireDateResult.AuthValue.ToString("yyyy-MM-dd"));
							}
							else
							{
								msg = string.Format("您的试用已过期，过期日期：{1}<br/>用户编号：<span style='color:#828e9f;'>(PS：请将编号复制粘贴给服务商)</span><br/><u><b>{0}</b></u><br/>请联系科脉或软件服务商处理。若已处理，请重新登录", custIdInSysSoftWareAuth, expireDateResult.AuthValue.ToString("yyyy-MM-dd"));
							}
							AuthUtil.validationSucceed = false;
							srvSpy.SetOnlineValidationIsRequiredOnNextTime(true);
							objResult.Status = 0;
							objResult.Msg = msg;
						}
						else
						{
							// Only this fully clean local pass refreshes the safe code. The
							// near-expiry pass and the online paths never call SetSafeCode.
							AuthUtil.validationSucceed = true;
							AuthUtil.SetSafeCode();
							objResult.Status = 1;
						}
					}
				}
			}
			return objResult;
		}

		/// <summary>
		/// Parses text shaped like "K1:v1;K2:v2". The first segment that starts with Key is taken,
		/// so Key "A" also matches "AB:5". Its value is returned only when the segment has exactly
		/// one colon. For example, ("X:1;Y:2", "Y") gives "2", "Y:2:3" gives "", and null or empty
		/// input gives "".
		/// </summary>
		public static string GetDerivativeAuth(string DerivativeInfo, string Key)
		{
			if (!string.IsNullOrEmpty(DerivativeInfo))
			{
				IEnumerable<string> enumerable = from s in DerivativeInfo.Split(new char[]
				{
					';'
				})
				where s.StartsWith(Key)
				select s;
				if (enumerable.Count<string>() > 0)
				{
					string[] array = enumerable.First<string>().Split(new char[]
					{
						':'
					});
					if (array.Length == 2)
					{
						return array[1];
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// A blank code leaves the current WebGlobal.SafeCode in place instead of clearing it.
		/// </summary>
		private static void SetSafeCode()
		{
			string safeCode = AuthUtil.GetSafeCode();
			if (!StrUtil.IsEmpty(safeCode))
			{
				WebGlobal.SafeCode = safeCode;
			}
		}

		/// <summary>
		/// 是否能访问服务器
		/// </summary>
		public static bool CanAccessService(string custId)
		{
			bool result = false;
			try
			{
				string requestUriString = EvtatixAuthPlat.ulr + "/auth/getCustSN";
				BaseRequest baseRequest = new BaseRequest
				{
					custId = custId,
					timestamp = AuthUtil.GetTimeStamp()
				};
				baseRequest.sign = AuthUtil.GetSign(baseRequest);
				baseRequest.reqData = custId;
				string s = JsonConvert.SerializeObject(baseRequest);
				byte[] bytes = Encoding.UTF8.GetBytes(s);
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUriString);
				httpWebRequest.Method = "POST";
				httpWebRequest.Timeout = 3000;
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.ContentLength = (long)bytes.Length;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					result = (httpWebResponse.StatusCode == HttpStatusCode.OK);
				}
			}
			catch (Exception ex)
			{
				result = false;
				LogHelper.SetErrorLogAsync(ex, 0.0);
			}
			return result;
		}

		/// <summary>
		/// Queries the channel customer record with a fixed custId and a 30 second timeout. Any
		/// failure throws an Exception carrying Msg: a transport error, an empty body, or a code
		/// other than 0, which fills Code from code and Msg from errorMsg. On success the data node
		/// is deserialized into EvtatixPalyAisleEntity.
		/// </summary>
		public static EvtatixPalyAisleEntity ErpQueryPlay(string custId)
		{
			ObjResult objResult = new ObjResult();
			try
			{
				BaseRequest baseRequest = new BaseRequest
				{
					custId = "YOUR_CHANNEL_CUST_ID",
					timestamp = AuthUtil.GetTimeStamp()
				};
				baseRequest.sign = AuthUtil.GetSign(baseRequest);
				baseRequest.reqData = "YOUR_CHANNEL_CUST_ID";
				string s = JsonConvert.SerializeObject(baseRequest);
				byte[] bytes = Encoding.UTF8.GetBytes(s);
				string text = EvtatixAuthPlat.ulr + "/channel/cust/erpQueryByCustId";
				HttpWebRequest httpWebRequest = null;
				if (text.StartsWith("https", StringComparison.OrdinalIgnoreCase))
				{
					// These ServicePointManager settings apply to the whole process, so every
					// later HTTP call also uses TLS 1.2, the limit of 50 connections and this
					// certificate callback.
					ServicePointManager.DefaultConnectionLimit = 50;
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
					ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AuthUtil.CheckValidationResult);
					httpWebRequest = (WebRequest.Create(text) as HttpWebRequest);
					httpWebRequest.ProtocolVersion = HttpVersion.Version10;
				}
				else
				{
					httpWebRequest = (WebRequest.Create(text) as HttpWebRequest);
				}
				httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";
				httpWebRequest.Accept = "*/*";
				httpWebRequest.Method = "POST";
				httpWebRequest.Timeout = 30000;
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.ContentLength = (long)bytes.Length;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
					{
						string responseText = streamReader.ReadToEnd();
						if (string.IsNullOrEmpty(responseText))
						{
							objResult.Status = 0;
							objResult.Msg = string.Format("没有请求到数据,地址:{0},参数:{1}", text, s);
						}
						else
						{
							JObject jObject = JObject.Parse(responseText);
							if (jObject["code"] != null && (int)jObject["code"] == 0)
							{
								objResult.Status = 1;
								objResult.Data = jObject["data"];
							}
							else
							{
								objResult.Status = 0;
								objResult.Code = ((jObject["code"] == null) ? "0" : jObject["code"].ToString());
								objResult.Msg = ((jObject["errorMsg"] == null) ? "" : jObject["errorMsg"].ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				objResult.Status = 0;
				objResult.Msg = ex.Message;
				LogHelper.SetErrorLogAsync(ex, 0.0);
			}
			if (objResult.Status == 0)
			{
				throw new Exception(objResult.Msg);
			}
			return JsonConvert.DeserializeObject(objResult.Data.ToString(), typeof(EvtatixPalyAisleEntity)) as EvtatixPalyAisleEntity;
		}

		private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// A server certificate is accepted only when there are no SSL policy errors at all.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Returns the address attribute of the first endpoint element under the first client node
		/// in the app root's Web.config, or "" when there is no Web.config. Setting XmlResolver to
		/// null stops the document from loading external DTDs or entities.
		/// </summary>
		private static string GetConfigAuthAddr()
		{
			string text = "";
			DirectoryInfo directoryInfo = new DirectoryInfo(Share.appRootPath);
			FileInfo fileInfo = directoryInfo.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault<FileInfo>();
			if (fileInfo != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(fileInfo.FullName);
				text = (from t in xmlDocument.SelectSingleNode("//client").ChildNodes.Cast<XmlNode>()
				where t.NodeType == XmlNodeType.Element && t.Name == "endpoint"
				select t).FirstOrDefault<XmlNode>().Attributes["address"].Value;
			}
			return text;
		}

		/// <summary>
		/// 显示科脉注册信息
		/// </summary>
		public static bool ShowRegInfo(ref string errMsg)
		{
			bool result = true;
			bool flag = true;
			errMsg = "";
			DateTime? regExpireDate = AuthUtil.GetAuthListAnalysis(null).GetRegExpireDate();
			try
			{
				flag = AuthUtil.ValidateCustHasRegBasicInfo(ref errMsg, regExpireDate);
			}
			catch (Exception ex)
			{
				flag = true;
				result = false;
				errMsg = ex.Message;
			}
			if (!flag)
			{
				if (regExpireDate.HasValue)
				{
					if (AuthUtil.GetDbSrvDateTime() > regExpireDate.Value)
					{
						result = false;
						errMsg = string.Format("抱歉地通知您：由于您没有在（{0}）之前提交有效的注册信息，系统已经被禁用，请联系科脉或软件服务商。", BaseUtil.VarToDate(regExpireDate.Value).ToString("yyyy-MM-dd"));
						return result;
					}
					regExpireDate.Value.ToString("yyyy-MM-dd");
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True only when the pay type is "2" and the trimmed Name of OtherPay_CustNameAndPayId
		/// equals the trimmed stored customer name. When that setting or its Name is missing, "" is
		/// compared instead.
		/// </summary>
		public static bool AuthOtherPay()
		{
			bool result = false;
			string text = "";
			SysSetting sysSetting = SysSettingBiz.Proxy.LoadByKey("System_UnionPayType", "");
			SysSetting sysSetting2 = SysSettingBiz.Proxy.LoadByKey("OtherPay_CustNameAndPayId", "");
			SysSetting sysSetting3 = SysSettingBiz.Proxy.LoadByKey("System_Customer_Name", "");
			if (sysSetting2 != null && sysSetting2.Name != null)
			{
				text = sysSetting2.Name.Trim();
			}
			if (sysSetting != null && sysSetting.Value == "2" && text == sysSetting3.Value.Trim())
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// True when the pay type is "2" and the OtherPay setting's value, trimmed, equals
		/// "shoubei" in any letter case.
		/// </summary>
		public static bool ShowShoubei()
		{
			bool result = false;
			SysSetting sysSetting = SysSettingBiz.Proxy.LoadByKey("System_UnionPayType", "");
			SysSetting sysSetting2 = SysSettingBiz.Proxy.LoadByKey("OtherPay_CustNameAndPayId", "");
			if (sysSetting2 != null && sysSetting2.Value.Trim().ToLower().Equals("shoubei") && sysSetting != null && sysSetting.Value == "2")
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 获取IP
		/// </summary>
		public static string GetIpAddr()
		{
			string ipHost = "127.0.0.1";
			try
			{
				Dns.GetHostEntry(Dns.GetHostName()).AddressList.ToList<IPAddress>().ForEach(delegate(IPAddress x)
				{
					if (x.AddressFamily.ToString() == "InterNetwork")
					{
						ipHost = x.ToString();
					}
				});
			}
			catch
			{
			}
			return ipHost;
		}

		/// <summary>
		/// 生成校验信息
		/// </summary>
		public static string GetSign(BaseRequest baseRequest)
		{
			// Keys are sorted, giving the order custId, erpVersion, ipAddr, timestamp. Unset
			// fields add an empty value, so custId C1 at 1700000000 gives
			// "custId=C1&erpVersion=&ipAddr=&timestamp=1700000000".
			IOrderedEnumerable<KeyValuePair<string, string>> orderedEnumerable = from objDic in new Dictionary<string, string>
			{
				{
					"custId",
					baseRequest.custId
				},
				{
					"ipAddr",
					baseRequest.ipAddr
				},
				{
					"timestamp",
					baseRequest.timestamp
				},
				{
					"erpVersion",
					baseRequest.erpVersion
				}
			}
			orderby objDic.Key
			select objDic;
			// The dictionary always has four entries, so the string always ends in '&', which is
			// removed below.
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, string> current in orderedEnumerable)
			{
				string key = current.Key;
				string value = current.Value;
				stringBuilder.Append(key + "=" + value + "&");
			}
			string text = stringBuilder.ToString().Substring(0, stringBuilder.ToString().Length - 1);
			string text2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
			// Base64 output is 4 characters for every 3 bytes, rounded up, so inputs over 96 bytes
			// are cut. For example, a 100-byte string encodes to 136 characters and keeps 128.
			if (text2.Length > 128)
			{
				text2 = text2.Substring(0, 128);
			}
			// The first two and last two characters are removed, and the rest is appended as salt
			// before hashing. The platform must compute the same value from the same four fields.
			string salt = "--YOUR_SIGN_SALT--";
			salt = salt.Substring(2, salt.Length - 4);
			return AuthUtil.MD5Encoding(text2, salt);
		}

		/// <summary>
		/// Hashes the UTF-8 bytes and writes the 16-byte digest as 32 lowercase hex characters.
		/// </summary>
		private static string MD5Encoding(string rawPass)
		{
			MD5 mD = MD5.Create();
			byte[] bytes = Encoding.UTF8.GetBytes(rawPass);
			byte[] b = mD.ComputeHash(bytes);
			StringBuilder stringBuilder = new StringBuilder();
			byte[] array = b;
			for (int i = 0; i < array.Length; i++)
			{
				byte b2 = array[i];
				stringBuilder.Append(b2.ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A null salt returns the input unhashed. Any other salt has its ToString appended before
		/// hashing.
		/// </summary>
		public static string MD5Encoding(string rawPass, object salt)
		{
			string result;
			if (salt == null)
			{
				result = rawPass;
			}
			else
			{
				result = AuthUtil.MD5Encoding(rawPass + salt.ToString());
			}
			return result;
		}

		/// <summary>
		/// Counts seconds from the Unix epoch using the local DateTime.Now, not UTC, so the value
		/// is shifted by the server's UTC offset. Convert.ToInt64 rounds to the nearest whole
		/// second.
		/// </summary>
		public static string GetTimeStamp()
		{
			double totalSeconds = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
			return Convert.ToInt64(totalSeconds).ToString();
		}

		/// <summary>
		/// Exceptions from the post are not caught here. OnlineValidation catches them around its
		/// first call. The whole response is logged at info level, and a non-zero code gives null.
		/// </summary>
		private static SN GetCustSN(string custId)
		{
			SN sn = null;
			string requestUriString = EvtatixAuthPlat.ulr + "/auth/getCustSN";
			BaseRequest baseRequest = new BaseRequest();
			baseRequest.custId = custId;
			baseRequest.timestamp = AuthUtil.GetTimeStamp();
			baseRequest.sign = AuthUtil.GetSign(baseRequest);
			baseRequest.reqData = custId;
			var httpResult = HttpClientUtil.Post<HttpResult<SNAuth>>(requestUriString, baseRequest, 10);
			LogHelper.SetInfoLogAsync(JsonConvert.SerializeObject(httpResult), 0.0);
			if (httpResult.code != 0)
			{
				LogHelper.SetDebugLogAsync(httpResult.msg);
				return sn;
			}
			sn = AuthUtil.SNAuthToSN(httpResult.data);
			return sn;
		}

		/// <summary>
		/// The SN is built with the current time and empty strings, and then every field is
		/// overwritten from snAuth. The two DateTime fields become "yyyy-MM-dd HH:mm:ss" strings,
		/// sltAuthCount goes through VarToInt, and any store-site entries are copied into the SN's
		/// list.
		/// </summary>
		public static SN SNAuthToSN(SNAuth snAuth)
		{
			SN sn = new SN(DateTime.Now, "", "", "", "", "", "", DateTime.Now, DateTime.Now, "", "", DateTime.Now, "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", 0);
			sn.AuthCount = snAuth.authCount;
			sn.AuthModuleIds = snAuth.authModuleIds;
			sn.CoreDllHashCode = snAuth.coreDllHashCode;
			sn.CustId = snAuth.custId;
			sn.CustName = snAuth.custName;
			sn.CustStatus = snAuth.custStatus;
			sn.DBInstanceName = snAuth.dbInstanceName;
			sn.DBName = snAuth.dbName;
			sn.DBSrvMachineName = snAuth.dbSrvMachineName;
			sn.DBVersion = snAuth.dbVersion;
			sn.ExpireDate = snAuth.expireDate;
			sn.FirstLoginDate = snAuth.firstLoginDate.ToString("yyyy-MM-dd HH:mm:ss");
			sn.HardDiskCode = snAuth.hardDiskCode;
			sn.KMCallBackResult = snAuth.kmcallBackResult;
			sn.LastOnlineValidationDate = snAuth.lastOnlineValidationDate;
			sn.MACAddr = snAuth.macAddr;
			sn.MaskLoginPref = snAuth.maskLoginPref;
			sn.NewAuthCount = snAuth.newAuthCount;
			sn.ProdAuthType = snAuth.prodAuthType;
			sn.ProdId = snAuth.prodId;
			sn.ProdType = snAuth.prodType;
			sn.RandomSeed = snAuth.randomSeed;
			sn.RegExpireDate = snAuth.regExpireDate;
			sn.ReSellerId = snAuth.reSellerId;
			sn.ReSellerMobileNum = snAuth.reSellerMobileNum;
			sn.ReSellerName = snAuth.reSellerName;
			sn.SCMBindCustId = snAuth.scmBindCustId;
			sn.SLTAuthCount = BaseUtil.VarToInt(snAuth.sltAuthCount);
			sn.SoftwareInstallDate = snAuth.softwareInstallDate.ToString("yyyy-MM-dd HH:mm:ss");
			sn.UnionPayType = snAuth.unionPayType;
			sn.ValidationContaterMobileNum = snAuth.validationContacterMobileNum;
			sn.ValidationContaterName = snAuth.validationContacterName;
			sn.IgnoreOnValidationError = snAuth.ignoreOnValidationError;
			sn.DerivativeAuthCount = snAuth.derivativeAuthCount;
			if (snAuth.storeSiteRespData != null)
			{
				snAuth.storeSiteRespData.ForEach(delegate(PelmeRa.Web.Auth.Evtatix.Model.StoreSiteRespData m)
				{
					sn.StoreSiteRespData.Add(new TellaVan.Model.StoreSiteRespData
					{
						AuthStoreId = m.authStoreId,
						AuthSiteCount = m.authSiteCount
					});
				});
			}
			return sn;
		}

		/// <summary>
		/// The result is logged but not returned. Non-zero codes are logged at debug level and
		/// exceptions are logged, so callers cannot tell whether the update reached the platform.
		/// </summary>
		public static void UpdateCustSrvInfo(CustValidationInfoAuth custValidationInfoAuth)
		{
			string requestUriString = EvtatixAuthPlat.ulr + "/auth/updateCustSrvInfo";
			try
			{
				BaseRequest baseRequest = new BaseRequest();
				baseRequest.custId = custValidationInfoAuth.custId;
				baseRequest.timestamp = AuthUtil.GetTimeStamp();
				baseRequest.sign = AuthUtil.GetSign(baseRequest);
				baseRequest.reqData = custValidationInfoAuth;
				var httpResult = HttpClientUtil.Post<HttpResult<string>>(requestUriString, baseRequest, 10);
				if (httpResult.code != 0)
				{
					LogHelper.SetDebugLogAsync("UpdateCustSrvInfo" + httpResult.msg);
				}
			}
			catch (Exception ex)
			{
				LogHelper.SetErrorLogAsync(ex, 0.0);
			}
		}

		/// <summary>
		/// Fire-and-forget in the same way: a non-zero code or an exception is only logged.
		/// </summary>
		public static void AddValidationRec(ValidationRecAuth validationRecAuth)
		{
			string requestUriString = EvtatixAuthPlat.ulr + "/auth/addValidationRec";
			try
			{
				BaseRequest baseRequest = new BaseRequest();
				baseRequest.custId = validationRecAuth.custId;
				baseRequest.timestamp = AuthUtil.GetTimeStamp();
				baseRequest.sign = AuthUtil.GetSign(baseRequest);
				baseRequest.reqData = validationRecAuth;
				var httpResult = HttpClientUtil.Post<HttpResult<string>>(requestUriString, baseRequest, 10);
				if (httpResult.code != 0)
				{
					LogHelper.SetDebugLogAsync("validationRecRequest" + httpResult.msg);
				}
			}
			catch (Exception ex)
			{
				LogHelper.SetErrorLogAsync(ex, 0.0);
			}
		}

		/// <summary>
		/// Sends the server info only while the local upload flag is "0". The flag is set to "1"
		/// after any answer, including a non-zero code. An exception before that point leaves the
		/// flag at "0", so a later call tries again.
		/// </summary>
		public static void UpLoadCustSrvInfo(CustValidationInfoAuth custValidationInfoAuth)
		{
			object obj = AuthUtil.objlock;
			lock (obj)
			{
				string requestUriString = EvtatixAuthPlat.ulr + "/auth/upLoadCustSrvInfo";
				try
				{
					LocalAuthUtil localAuthUtil = new LocalAuthUtil();
					if (localAuthUtil.GetUploadServiceInfoFlag() == "0")
					{
						BaseRequest baseRequest = new BaseRequest();
						baseRequest.custId = custValidationInfoAuth.custId;
						baseRequest.timestamp = AuthUtil.GetTimeStamp();
						baseRequest.sign = AuthUtil.GetSign(baseRequest);
						baseRequest.reqData = custValidationInfoAuth;
						var httpResult = HttpClientUtil.Post<HttpResult<string>>(requestUriString, baseRequest, 10);
						if (httpResult.code != 0)
						{
							LogHelper.SetDebugLogAsync("UpLoadCustSrvInfo" + httpResult.msg);
						}
						string updateSysLocalAuthFormatString = Sql.GetUpdateSysLocalAuthFormatString("Local_UploadServiceInfo", "L_USI", "1");
						SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(updateSysLocalAuthFormatString);
					}
				}
				catch (Exception ex)
				{
					LogHelper.SetErrorLogAsync(ex, 0.0);
				}
			}
		}

		/// <summary>
		/// A non-zero code is logged, but data is still read. Any exception, for example when data
		/// is null, is logged and yields the list built so far, possibly empty. An isEnable value
		/// of "1" maps to true.
		/// </summary>
		public static List<UrlAddr> GetAllUrlAddrs()
		{
			string requestUriString = EvtatixAuthPlat.ulr + "/auth/getAllUrlAddrs";
			List<UrlAddr> urlList = new List<UrlAddr>();
			try
			{
				BaseRequest baseRequest = new BaseRequest();
				baseRequest.custId = "";
				baseRequest.timestamp = AuthUtil.GetTimeStamp();
				baseRequest.sign = AuthUtil.GetSign(baseRequest);
				baseRequest.reqData = "";
				var httpResult = HttpClientUtil.Post<HttpResult<List<UrlAddrAuth>>>(requestUriString, baseRequest, 10);
				if (httpResult.code != 0)
				{
					LogHelper.SetDebugLogAsync("GetAllUrlAddrs" + httpResult.msg);
				}
				httpResult.data.ForEach(delegate(UrlAddrAuth x)
				{
					urlList.Add(new UrlAddr
					{
						ID = x.id,
						Addr = x.addr,
						IsEnable = (x.isEnable == "1"),
						Priority = x.priority,
						ShortName = x.shortName
					});
				});
			}
			catch (Exception ex)
			{
				LogHelper.SetErrorLogAsync(ex, 0.0);
			}
			return urlList;
		}

		/// <summary>
		/// Reports a store to the platform under the token's customer id. The product type follows
		/// the session's multi-version type: Z or unknown gives 23, A gives 24, B gives 25 and E
		/// gives 27. An ident starting with "YUN" overrides this with 55. Errors are logged and not
		/// rethrown.
		/// </summary>
		public static void SaveStoreInfo(string branchId, string branchName)
		{
			AccessToken accessToken = AuthUtil.GenAccessToken();
			if (accessToken == null)
			{
				LogHelper.SetDebugLogAsync("AuthUtil 保存科脉门店信息失败：token为空");
			}
			else
			{
				try
				{
					string productType;
					switch (Sess.User.System_MultiVersion_Type)
					{
					case "Z":
						productType = "23";
						break;
					case "A":
						productType = "24";
						break;
					case "B":
						productType = "25";
						break;
					case "E":
						productType = "27";
						break;
					default:
						productType = "23";
						break;
					}
					if (Sess.User.System_MultiVersion_Ident.StartsWith("YUN"))
					{
						productType = "55";
					}
					BaseRequest r = new BaseRequest
					{
						custId = accessToken.CustId,
						timestamp = AuthUtil.GetTimeStamp()
					};
					r.sign = AuthUtil.GetSign(r);
					r.reqData = new StoreInfoVo
					{
						custId = accessToken.CustId,
						erpProductType = productType,
						erpStoreId = branchId,
						erpStoreName = branchName,
						erpStoreType = "2"
					};
					var content = HttpClientUtil.Post<HttpResult<int>>(EvtatixAuthPlat.ulr + "/auth/saveStoreInfo", r, 10);
					if (content.code != 0)
					{
						LogHelper.SetDebugLogAsync("AuthUtil 保存科脉门店信息失败：" + content.msg);
					}
				}
				catch (Exception e)
				{
					LogHelper.SetErrorLogAsync(e, 0.0);
				}
			}
		}
	}
}
