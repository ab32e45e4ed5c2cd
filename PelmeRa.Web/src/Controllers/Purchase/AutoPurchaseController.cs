/*
 * Controller part for an auto-purchase screen, exposing a fixed function identifier and a GET
 * action that hands the client its initial form settings. GetLoadData reads no request data,
 * session or stored state: it builds constant flags and codes plus date ranges computed from
 * today's date, and returns them as one anonymous object. The fields and session-key constants
 * declared here are not touched by either method.
 */
namespace PelmeRa.Web.Controllers.Purchase
{
    using PelmeRa.Bll;
    using PelmeRa.Model;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;

    public partial class AutoPurchaseController : BasePageController
    {
        private List<string> uploadedEntryPkList;
        public const char PROPERTY_SPLIT_CHAR = ',';
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        public const char ENTRY_SPLIT_CHAR = ';';
        public const string fileToReadPath = "";
        private DataTable ErrorItem;
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;
        private ItemBiz _itemLoader;
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";
        public const string COL_HELPERS_REQUEST_ID = "cols";
        public const string PAGETITLE = "PAGETITLE";
        private List<string> _notExistingKeyList;
        private List<string> _multipleRowsKeyList;
        private bool needRefreshEntryPkList;

        /// <summary>
        /// Overrides the base page controller's hook with a constant identifier, so every call
        /// returns "0211".
        /// </summary>
        protected override string GetFuncId()
        {
            return "0211";
        }

        /// <summary>
        /// Fully qualified because both System.Web.Http and System.Web.Mvc are imported and each
        /// defines an HttpGet attribute, so the short name would be ambiguous.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object GetLoadData()
        {

            bool IsReadItemNo = true;
            bool IsReadItemName = false;
            bool IsHasJAN = true;
            bool IsReadForce = false;
            bool CanAdoptMakerItemNo = false;
            string Site = "0";
            bool IsSearchExec = false;
            bool IsSearchConfig = false;
            bool WithDispSet = false;


            // Log ranges run from 31 days before today up to today, formatted as yyyy-MM-dd;
            // DateTime.Today uses the server's local date with no time part, so a request on the
            // 31st of a month gets a start on the last day of the previous month.
            string SalesDate_FromLog = DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd");
            string SalesDate_ToLog = DateTime.Today.ToString("yyyy-MM-dd");
            string ImportDate_FromLog = DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd");
            string ImportDate_ToLog = DateTime.Today.ToString("yyyy-MM-dd");

            // The report range covers only the last 8 days and is sent as a two-element array
            // ordered start first, end second.
            string SalesDate_FromReport = DateTime.Today.AddDays(-8).ToString("yyyy-MM-dd");
            string SalesDate_ToReport = DateTime.Today.ToString("yyyy-MM-dd");
            string[] SalesDate_Report = { SalesDate_FromReport, SalesDate_ToReport };

            // These codes are passed to the client as strings, not numbers, exactly as written.
            string QuantityUnit = "7";
            string ExecMode = "0";
            string SearchType = "0";
            string ResultInquiryType = "0";

            // Property names are written out to match the local names so the client sees those
            // keys; apart from the dates, every value is the same on each call.
            return new
            {
                IsReadItemNo = IsReadItemNo,
                IsReadItemName = IsReadItemName,
                IsHasJAN = IsHasJAN,
                IsReadForce = IsReadForce,
                CanAdoptMakerItemNo = CanAdoptMakerItemNo,
                Site = Site,
                IsSearchExec = IsSearchExec,
                IsSearchConfig = IsSearchConfig,
                SalesDate_FromLog = SalesDate_FromLog,
                SalesDate_ToLog = SalesDate_ToLog,
                ImportDate_FromLog = ImportDate_FromLog,
                ImportDate_ToLog = ImportDate_ToLog,
                QuantityUnit = QuantityUnit,
                ResultInquiryType = ResultInquiryType,
                SearchType = SearchType,
                ExecMode = ExecMode,
                WithDispSet = WithDispSet,
                SalesDate_Report = SalesDate_Report
            };
        }
    }
}
