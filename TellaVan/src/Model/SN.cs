/*
 * Holds one licence serial number as text. The constructor fills every property once: it formats
 * the four DateTime arguments with a single fixed pattern, stores every other argument as given,
 * and starts the store-site list empty. Counts and states such as AuthCount and CustStatus stay
 * strings, so code that reads them must parse them.
 */
using System;
using System.Collections.Generic;

namespace TellaVan.Model
{
    /// <summary>
    /// 授权序列号（SN）：授权平台下发或本地重置的授权信息，日期以 "yyyy-MM-dd HH:mm:ss" 文本保存。
    /// A plain data holder: it checks nothing and makes no key.
    /// </summary>
    public class SN
    {
        /// <summary>
        /// The 24-hour HH means 3 PM is written as 15:00:00. The ':' in a custom format stands for
        /// the current culture's time separator, while '-' is a literal; parsing these strings back
        /// needs the same pattern.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public SN(DateTime firstLoginDate, string prodId, string prodType, string prodAuthType, string custId,
            string dbName, string dbInstanceName, DateTime softwareInstallDate, DateTime lastOnlineValidationDate,
            string custStatus, string authCount, DateTime expireDate, string coreDllHashCode, string custName,
            string reSellerId, string reSellerName, string reSellerMobileNum, string validationContaterName,
            string validationContaterMobileNum, string hardDiskCode, string macAddr, string randomSeed,
            string dbSrvMachineName, string dbVersion, string regExpireDate, string maskLoginPref,
            string kmCallBackResult, string newAuthCount, string unionPayType, string scmBindCustId,
            string ignoreOnValidationError, string authModuleIds, int sltAuthCount)
        {
            // Because each field is zero-padded and ordered from year down to second, comparing
            // two such strings as text gives the same order as comparing the times themselves.
            FirstLoginDate = firstLoginDate.ToString(DateFormat);
            ProdId = prodId;
            ProdType = prodType;
            ProdAuthType = prodAuthType;
            CustId = custId;
            DBName = dbName;
            DBInstanceName = dbInstanceName;
            SoftwareInstallDate = softwareInstallDate.ToString(DateFormat);
            LastOnlineValidationDate = lastOnlineValidationDate.ToString(DateFormat);
            // Kept without checking it against the CustStatus enum, so any text, including null,
            // is stored as it is.
            CustStatus = custStatus;
            AuthCount = authCount;
            ExpireDate = expireDate.ToString(DateFormat);
            CoreDllHashCode = coreDllHashCode;
            CustName = custName;
            ReSellerId = reSellerId;
            ReSellerName = reSellerName;
            ReSellerMobileNum = reSellerMobileNum;
            ValidationContaterName = validationContaterName;
            ValidationContaterMobileNum = validationContaterMobileNum;
            HardDiskCode = hardDiskCode;
            MACAddr = macAddr;
            RandomSeed = randomSeed;
            DBSrvMachineName = dbSrvMachineName;
            DBVersion = dbVersion;
            // Unlike ExpireDate, RegExpireDate arrives as text and is not reformatted, so its
            // layout is whatever the caller supplies.
            RegExpireDate = regExpireDate;
            MaskLoginPref = maskLoginPref;
            KMCallBackResult = kmCallBackResult;
            NewAuthCount = newAuthCount;
            UnionPayType = unionPayType;
            SCMBindCustId = scmBindCustId;
            IgnoreOnValidationError = ignoreOnValidationError;
            AuthModuleIds = authModuleIds;
            // The only count taken as an int; AuthCount and NewAuthCount remain text.
            SLTAuthCount = sltAuthCount;
            // Starts as an empty list so entries can be added without a null check, although the
            // public setter can still replace it.
            StoreSiteRespData = new List<StoreSiteRespData>();
        }

        /// <summary>
        /// Date properties hold formatted text, not DateTime, so date arithmetic on them first
        /// needs a parse with the DateFormat pattern.
        /// </summary>
        public string FirstLoginDate { get; set; }
        public string ProdId { get; set; }
        public string ProdType { get; set; }
        public string ProdAuthType { get; set; }
        public string CustId { get; set; }
        public string DBName { get; set; }
        public string DBInstanceName { get; set; }
        public string SoftwareInstallDate { get; set; }
        public string LastOnlineValidationDate { get; set; }
        /// <summary>
        /// 客户状态，取值见 CustStatus（"3" 停用）
        /// </summary>
        public string CustStatus { get; set; }
        public string AuthCount { get; set; }
        public string ExpireDate { get; set; }
        public string CoreDllHashCode { get; set; }
        public string CustName { get; set; }
        public string ReSellerId { get; set; }
        public string ReSellerName { get; set; }
        public string ReSellerMobileNum { get; set; }
        public string ValidationContaterName { get; set; }
        public string ValidationContaterMobileNum { get; set; }
        public string HardDiskCode { get; set; }
        public string MACAddr { get; set; }
        public string RandomSeed { get; set; }
        public string DBSrvMachineName { get; set; }
        public string DBVersion { get; set; }
        public string RegExpireDate { get; set; }
        public string MaskLoginPref { get; set; }
        public string KMCallBackResult { get; set; }
        public string NewAuthCount { get; set; }
        public string UnionPayType { get; set; }
        public string SCMBindCustId { get; set; }
        /// <summary>
        /// "1" 允许验证出错时继续使用
        /// </summary>
        public string IgnoreOnValidationError { get; set; }
        public string AuthModuleIds { get; set; }
        public int SLTAuthCount { get; set; }
        /// <summary>
        /// 衍生授权数
        /// </summary>
        public string DerivativeAuthCount { get; set; }
        /// <summary>
        /// 门店站点授权
        /// </summary>
        public List<StoreSiteRespData> StoreSiteRespData { get; set; }
    }

    /// <summary>
    /// 门店站点授权数
    /// </summary>
    public class StoreSiteRespData
    {
        /// <summary>
        /// One store's site allowance; nothing in SN checks these entries against AuthCount or each
        /// other.
        /// </summary>
        public string AuthStoreId { get; set; }
        public int AuthSiteCount { get; set; }
    }
}
