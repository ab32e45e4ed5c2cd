/*
 * Holds the fields of an SN record for the auth service: customer, database and machine
 * identifiers, counts, dates and per-store site counts, mostly kept as strings.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// SN获取
    /// </summary>
    public class SNAuth
    {
        /// <summary>
        /// Counts such as authCount, newAuthCount and sltAuthCount are strings, so callers must
        /// parse them before doing arithmetic.
        /// </summary>
        public string authCount { get; set; }
        public string authModuleIds { get; set; }
        public string coreDllHashCode { get; set; }
        public string custId { get; set; }
        public string custName { get; set; }
        public string custStatus { get; set; }
        public string dbInstanceName { get; set; }
        public string dbName { get; set; }
        public string dbSrvMachineName { get; set; }
        public string dbVersion { get; set; }
        /// <summary>
        /// Dates here are strings, except firstLoginDate and softwareInstallDate, which are
        /// DateTime and so read as DateTime.MinValue when unset.
        /// </summary>
        public string expireDate { get; set; }
        public DateTime firstLoginDate { get; set; }
        public string hardDiskCode { get; set; }
        public string kmcallBackResult { get; set; }
        public string lastOnlineValidationDate { get; set; }
        public string macAddr { get; set; }
        public string maskLoginPref { get; set; }
        public string newAuthCount { get; set; }
        public string prodAuthType { get; set; }
        public string prodId { get; set; }
        public string prodType { get; set; }
        public string randomSeed { get; set; }
        /// <summary>
        /// These names differ from the matching fields on RegInfoAuth (reSellerId, dbInstanceName,
        /// dbSrvMachineName against resellerId, dbNstanceName, dbsrvName), so copying between the
        /// two types has to map them by hand.
        /// </summary>
        public string reSellerId { get; set; }
        public string reSellerMobileNum { get; set; }
        public string reSellerName { get; set; }
        public string regExpireDate { get; set; }
        public string scmBindCustId { get; set; }
        public string sltAuthCount { get; set; }

        /// <summary>
        /// Null unless set; each entry pairs a store id with an int site count.
        /// </summary>
        public List<StoreSiteRespData> storeSiteRespData { get; set; }
        public DateTime softwareInstallDate { get; set; }
        public string unionPayType { get; set; }
        public string validationContacterMobileNum { get; set; }
        public string validationContacterName { get; set; }
        //参数为true允许sn可离线使用，终端的激活页面点击下在进入系统会用到，功能收费完毕后再设置为false，或不传此参数
        public string ignoreOnValidationError { get; set; }
        //衍生授权数
        public string derivativeAuthCount { get; set; }
    }

    /// <summary>
    /// authSiteCount is an int, so it reads 0 when unset, while authStoreId stays null.
    /// </summary>
    public class StoreSiteRespData
    {
        public string authStoreId { get; set; }
        public int authSiteCount { get; set; }
    }
}
