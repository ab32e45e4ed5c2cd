/*
 * Reads a decoded licence list, keyed by short name, and checks its entries against the database
 * server. GetAuthEntryValue returns the NotFoundEntry marker for a missing key. The typed getters
 * parse that text and fall back to zero, empty or null. Each Validate method pairs the licence
 * value with a real value taken through DbSrvSpy, DllService or the server clock, and wraps both
 * in an AuthAnalysisResult. The list is fixed at construction, but the server is queried again on
 * each call, so two checks can see different server times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TellaVan.Model;

namespace BelneFen
{
    /// <summary>
    /// 授权列表分析：按简称读取授权列表（DbSrvSpy.GetAuthListOnClientDb 经 DecryUtil 读出）中的各项，
    /// 并与数据库服务器上的实际情况核对。
    /// A value that can't be read (empty, missing or malformed) passes no check: the status is then
    /// TempAuth, the auth type none of None/Free, the counts zero and the expiry date passed.
    /// Short names: CI CustId, CN CustName, CS CustStatus, PI ProdId, PAT ProdAuthType, AC AuthCount,
    /// NAC NewAuthCount, SLTAC SLTAuthCount, DAC DerivativeAuthCount, AMI AuthModuleIds,
    /// SSRD StoreSiteRespData, ED ExpireDate, SID SoftwareInstallDate, RED RegExpireDate,
    /// LOVD LastOnlineValidationDate, CDHC CoreDllHashCode, DIN/DN/HDCD/MACCD/DSMN/DV the DB server,
    /// RSN ReSellerName, VCN/VCMN ValidationContater name/mobile, MLP MaskLoginPref,
    /// KMCBR KMCallBackResult.
    /// </summary>
    public class AuthListAnalysis
    {
        /// <summary>
        /// 授权列表中没有该项
        /// </summary>
        public const string NotFoundEntry = "-NotFoundEntryInSn-";

        /// <summary>
        /// SN 中日期的格式
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 到期前提示的天数
        /// </summary>
        private const int TipsDaysBeforeExpire = 7;

        private readonly Dictionary<string, string> authList;
        /// <summary>
        /// Uses the same connection string the list was read from, and each of its calls opens its
        /// own connection.
        /// </summary>
        private readonly DbSrvSpy srvSpy;

        public AuthListAnalysis(string connString, Dictionary<string, string> authList)
        {
            // A null list becomes an empty one, so every lookup then gives NotFoundEntry and
            // AuthInfoExists is false.
            this.authList = authList ?? new Dictionary<string, string>();
            this.srvSpy = new DbSrvSpy(connString);
        }

        /// <summary>
        /// 按简称取授权项的值；没有该项时返回 NotFoundEntry
        /// </summary>
        public string GetAuthEntryValue(string shortName)
        {
            string value;
            // A missing key gives the marker text rather than null, so callers test with IsRead; a
            // key that is present can still hold an empty value.
            return authList.TryGetValue(shortName, out value) ? value : NotFoundEntry;
        }

        public bool AuthInfoExists()
        {
            // True for any entry at all, even if none of them can be read.
            return authList.Count > 0;
        }

        /// <summary>
        /// These getters return the raw text, so an absent entry comes back as NotFoundEntry rather
        /// than empty.
        /// </summary>
        public string GetCustIdInSysSoftWareAuth() { return GetAuthEntryValue("CI"); }
        public string GetCustName() { return GetAuthEntryValue("CN"); }
        public string GetProdId() { return GetAuthEntryValue("PI"); }
        public string GetDbInstanceName() { return GetAuthEntryValue("DIN"); }
        public string GetModuleIds() { return GetAuthEntryValue("AMI"); }
        public string GetDerivativeAuth() { return GetAuthEntryValue("DAC"); }
        public string GetResellerName() { return GetAuthEntryValue("RSN"); }
        public string GetValidationContaterName() { return GetAuthEntryValue("VCN"); }
        public string GetValidationContaterMobileNum() { return GetAuthEntryValue("VCMN"); }
        public string GetTelVisitingResult() { return GetAuthEntryValue("KMCBR"); }

        /// <summary>
        /// 授权数目（文本）；读不出时为 "0"
        /// </summary>
        public string GetAuthCount() { return CountEntry("AC").ToString(); }

        /// <summary>
        /// 银联授权点数（文本）；读不出时为 "0"
        /// </summary>
        public string GetNewAuthCountString() { return CountEntry("NAC").ToString(); }

        /// <summary>
        /// 商联通授权点数；读不出时为 0
        /// </summary>
        public int GetSLTAuthCount() { return CountEntry("SLTAC"); }

        /// <summary>
        /// 过期日期（文本）；读不出时为空
        /// </summary>
        public string GetExpireDate() { return DateEntry("ED"); }

        /// <summary>
        /// 安装日期（文本）；读不出时为空
        /// </summary>
        public string GetInstallDate() { return DateEntry("SID"); }

        /// <summary>
        /// 注册截止日期；读不出时为 null
        /// </summary>
        public DateTime? GetRegExpireDate()
        {
            DateTime date;
            // A value not in DateFormat, including the NotFoundEntry marker, gives null instead of
            // a default date.
            return TryParseDate(GetAuthEntryValue("RED"), out date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// 客户状态；读不出时为 TempAuth，never Formal
        /// </summary>
        public CustStatus GetCustStatus()
        {
            int status;
            // A number that no enum member uses falls back to TempAuth, just like text that is not
            // a number.
            if (int.TryParse(GetAuthEntryValue("CS"), out status) && Enum.IsDefined(typeof(CustStatus), status))
            {
                return (CustStatus)status;
            }
            return CustStatus.TempAuth;
        }

        /// <summary>
        /// 授权方式；读不出时为 0，neither None nor Free
        /// </summary>
        public AuthType GetAuthType()
        {
            int authType;
            // Unlike GetCustStatus, there is no Enum.IsDefined test, so any parsed integer is cast
            // as it stands, even one that no member has.
            return int.TryParse(GetAuthEntryValue("PAT"), out authType) ? (AuthType)authType : default(AuthType);
        }

        /// <summary>
        /// 门店站点授权，"门店:站点数;门店:站点数"；读不出时为空列表
        /// </summary>
        public List<StoreSiteRespData> GetStoreSiteRespData()
        {
            List<StoreSiteRespData> list = new List<StoreSiteRespData>();
            string value = GetAuthEntryValue("SSRD");
            if (!IsRead(value))
            {
                return list;
            }
            // For "S1:3;S2:2;" two entries come back: S1 with 3 sites and S2 with 2. The trailing
            // ';' leaves an empty part, which is dropped. A part with no colon, more than one
            // colon or a non-numeric count is skipped without error.
            foreach (string item in value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Split(':');
                int siteCount;
                if (pair.Length == 2 && int.TryParse(pair[1], out siteCount))
                {
                    list.Add(new StoreSiteRespData { AuthStoreId = pair[0], AuthSiteCount = siteCount });
                }
            }
            return list;
        }

        public DateTime GetDbSrvDateTime()
        {
            return srvSpy.GetDbSrvDateTime();
        }

        /// <summary>
        /// 授权数目校验：已用授权数（含正在保存的一项）不得超过授权数目。
        /// branchId names the store being saved; only the total count is checked.
        /// </summary>
        public AuthAnalysisResult<string> ValidateAuthCount(int flowId, string operId, string branchId)
        {
            int authCount;
            bool isRead = int.TryParse(GetAuthEntryValue("AC"), out authCount);
            // The used count is queried even when the licence count can't be read, so the result
            // always shows it.
            int usedCount = srvSpy.GetUsedAuthCount(flowId, operId);
            // The used count includes the entry being saved. With AC at 10, ten seats taken and a
            // new MAC being saved, usedCount is 11 and the check fails; with 10 in all it passes.
            bool isValid = isRead && usedCount <= authCount;
            string msg = isValid ? "" : isRead
                ? string.Format("授权数目不足：允许授权数{0}，已用授权数{1}，请联系科脉或软件服务商处理。", authCount, usedCount)
                : "授权数目无法读取，请联系科脉或软件服务商处理。";
            // An unread count is shown as "0", and the message says the count could not be read
            // instead of comparing numbers.
            return new AuthAnalysisResult<string>(isValid, isRead ? authCount.ToString() : "0", usedCount.ToString(), msg);
        }

        /// <summary>
        /// 核心dll哈希码校验
        /// </summary>
        public AuthAnalysisResult<string> ValidateCoreDllHashCode()
        {
            string authValue = GetAuthEntryValue("CDHC");
            string realValue = new DllService().GetCoreDllHashCode();
            // The comparison is exact and case-sensitive. The IsRead test keeps an empty licence
            // value from passing when the real hash is empty too.
            bool isValid = IsRead(authValue) && authValue == realValue;
            return new AuthAnalysisResult<string>(isValid, authValue, realValue, isValid ? "" : "核心文件与授权不符。");
        }

        /// <summary>
        /// 客户名称校验：授权中的名称与系统设置 System_Customer_Name
        /// </summary>
        public AuthAnalysisResult<string> ValidateCustName()
        {
            string authValue = GetCustName();
            string realValue = srvSpy.GetCustNameInSetting();
            // As with the hash, an empty licence name never matches an empty System_Customer_Name;
            // a missing setting row reads as empty.
            bool isValid = IsRead(authValue) && authValue == realValue;
            return new AuthAnalysisResult<string>(isValid, authValue, realValue, isValid ? "" : "客户名称与授权不符。");
        }

        /// <summary>
        /// DB服务器日期校验：不得早于上次联网验证的日期
        /// </summary>
        public AuthAnalysisResult<string> ValidateDbSrvDateTimeIllegal()
        {
            string authValue = GetAuthEntryValue("LOVD");
            DateTime dbSrvDateTime = GetDbSrvDateTime();
            DateTime lastOnlineValidationDate;
            // A server clock set back before the last online validation fails the check, and equal
            // times pass. An unread date fails whatever the clock says.
            bool isValid = TryParseDate(authValue, out lastOnlineValidationDate) && dbSrvDateTime >= lastOnlineValidationDate;
            // The server time is written with DateFormat, so both values in the result read in the
            // licence's own form.
            return new AuthAnalysisResult<string>(isValid, authValue, dbSrvDateTime.ToString(DateFormat),
                isValid ? "" : "DB服务器日期与授权不符。");
        }

        /// <summary>
        /// DB服务器环境校验：授权中的服务器信息与实际的服务器信息逐项相同
        /// </summary>
        public AuthAnalysisResult<DbSrvInfo> ValidateDbSrvEnviroment()
        {
            // The arguments follow the order GetDbSrvInfoOnClientDb uses, so the two objects line
            // up field for field.
            DbSrvInfo authValue = new DbSrvInfo(GetDbInstanceName(), GetAuthEntryValue("DN"), GetAuthEntryValue("HDCD"),
                GetAuthEntryValue("MACCD"), GetAuthEntryValue("DSMN"), GetAuthEntryValue("DV"));
            DbSrvInfo realValue = srvSpy.GetDbSrvInfoOnClientDb();
            // Instance name and version skip the IsRead test, so an empty value there does not
            // fail the check by itself. The query in DbSrvSpy returns an empty instance name for a
            // default instance.
            bool isValid = IsRead(authValue.DbName) && IsRead(authValue.HardDiskCode) && IsRead(authValue.MacCode)
                && IsRead(authValue.DbSrvName) && authValue.Equals(realValue);
            return new AuthAnalysisResult<DbSrvInfo>(isValid, authValue, realValue, isValid ? "" : "DB服务器环境与授权不符。");
        }

        /// <summary>
        /// 过期校验：DB服务器当前时间不晚于过期日期
        /// </summary>
        public AuthAnalysisResult<DateTime> ValidateExpireDate()
        {
            DateTime expireDate;
            // When the date can't be read, expireDate stays at DateTime.MinValue, and that is what
            // the result shows as the licence value.
            bool isRead = TryParseDate(GetAuthEntryValue("ED"), out expireDate);
            DateTime dbSrvDateTime = GetDbSrvDateTime();
            // An expiry at exactly the server time still passes.
            bool isValid = isRead && dbSrvDateTime <= expireDate;
            return new AuthAnalysisResult<DateTime>(isValid, expireDate, dbSrvDateTime, isValid ? "" : "授权已过期。");
        }

        /// <summary>
        /// 到期前提示：离过期日期不足 TipsDaysBeforeExpire 天时不通过（只作提示）。
        /// An expiry that can't be read or has passed gives no tip, so ValidateExpireDate decides.
        /// </summary>
        public AuthAnalysisResult<DateTime> ValidateTipsBeforeExpire()
        {
            DateTime expireDate;
            bool isRead = TryParseDate(GetAuthEntryValue("ED"), out expireDate);
            DateTime dbSrvDateTime = GetDbSrvDateTime();
            // With the expiry 3.5 days ahead, TotalDays is 3.5, which is not above 7, so the tip
            // is due and IsValid is false. At exactly 7 days the tip is still due; at 7.1 days it
            // is not.
            bool isTipDue = isRead && expireDate > dbSrvDateTime && (expireDate - dbSrvDateTime).TotalDays <= TipsDaysBeforeExpire;
            return new AuthAnalysisResult<DateTime>(!isTipDue, expireDate, dbSrvDateTime, isTipDue ? "授权即将到期。" : "");
        }

        /// <summary>
        /// 授权项的值读得出：非空且不是 NotFoundEntry
        /// </summary>
        internal static bool IsRead(string value)
        {
            // Both an empty value and the marker count as unread.
            return !string.IsNullOrEmpty(value) && value != NotFoundEntry;
        }

        private int CountEntry(string shortName)
        {
            int count;
            // Non-numbers and the marker give 0, while a negative number is returned as it stands.
            return int.TryParse(GetAuthEntryValue(shortName), out count) ? count : 0;
        }

        private string DateEntry(string shortName)
        {
            DateTime date;
            string value = GetAuthEntryValue(shortName);
            // The original text is returned only when it parses, so it keeps the licence's own
            // form.
            return TryParseDate(value, out date) ? value : "";
        }

        private static bool TryParseDate(string value, out DateTime date)
        {
            // Only the full DateFormat form is accepted. A date without its time part, a different
            // separator or a null value all fail, and the machine's culture settings do not change
            // the result.
            return DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
