/*
 * Supplies the controller's function id, its tree rows from DeliveryItemBiz, and the supplier
 * filter on them, plus the separators and session keys shared by the import and item-lookup code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using System.Web.Routing;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Quanerel.Core;
using PelmeRa.Bll.Purchase;
using PelmeRa.Model.Purchase;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;

namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        protected override string GetFuncId()
        {
            return "0220";
        }

        public override DataTable GetTreeData(object obj)
        {
            var tmpTTypeId = "";
            // The type id passed here is always empty.
            return DeliveryItemBiz.Proxy.ListForTree(tmpTTypeId);
        }

        /// <summary>
        /// Builds an extra WHERE fragment for the tree query. Only the SupplierId key is used and
        /// other keys are ignored, so input without it yields an empty string. obj must be a
        /// JObject, or the cast throws.
        /// </summary>
        protected override string OnTreeFilter(object obj)
        {
            var where = "";
            foreach (var dic in (JObject)obj)
            {
                // Single quotes are doubled so the value stays inside the SQL literal, and a
                // repeated SupplierId key appends a second clause.
                if (dic.Key == "SupplierId")
                {
                    where += string.Format(" and a.SupplierId='{0}'", dic.Value.ToString().Replace("'", "''"));
                }
            }
            return where;
        }

        /// <summary>
        /// Matches the ',' and '`' that DoBatchImport passes to ExcelHelper, and the ',' that
        /// GetImportPrice splits uploaded lines on.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        /// <summary>
        /// The ';' that GetItemBySheetType and OnGetDataByIds split code lists on.
        /// </summary>
        public const char ENTRY_SPLIT_CHAR = ';';
        public const string fileToReadPath = "";

        List<string> uploadedEntryPkList;

        /// <summary>
        /// Holds the uploaded lines that GetImportPrice searches. When it has entries,
        /// OnGetDataByIds marks each load as an import.
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";
        public const string COL_HELPERS_REQUEST_ID = "cols";
        public const string PAGETITLE = "PAGETITLE";

        DataTable ErrorItem = null;

        private Dictionary<int, ItemEntryStatus> _entryStatusDict;

        private ItemBiz _itemLoader;
        private List<string> _notExistingKeyList;
        private List<string> _multipleRowsKeyList;

        private bool needRefreshEntryPkList;
    }
}
