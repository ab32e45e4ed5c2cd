/*
 * Holds the data shapes for a batch import: an empty BatchImport class, a per-row status record
 * filled in by one constructor call, and a set of constants for splitting uploaded text and for
 * naming session and request keys.
 */
using System.Web.Security;
using System.Web;
using System.Web.Configuration;
using System.Data.Common;
namespace PelmeRa.Web.Models
{
    /// <summary>
    /// 批量数据导入类
    /// </summary>
    public class BatchImport
    {
    }

    /// <summary>
    /// 导入行的状态
    /// </summary>
    public class ItemEntryStatus
    {
        /// <summary>
        /// Sets all four properties at once; the setters stay public, so any value can still be
        /// changed afterwards.
        /// </summary>
        public ItemEntryStatus(int rowIndex, EntryStatus status, string finalItemIdValue, string finalItemBarcodeValue)
        {
            RowIndex = rowIndex;
            Status = status;
            FinalItemIdValue = finalItemIdValue;
            FinalItemBarcodeValue = finalItemBarcodeValue;
        }

        public int RowIndex { get; set; }

        public EntryStatus Status { get; set; }

        public string FinalItemIdValue { get; set; }

        public string FinalItemBarcodeValue { get; set; }
    }

    /// <summary>
    /// 批量导入上传常量
    /// </summary>
    public class BatchImportOfUpload
    {
        public const char PROPERTY_SPLIT_CHAR = ',';
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        /// <summary>
        /// Entries are split on this semicolon and the properties inside each entry on the comma
        /// above, so the two characters must differ.
        /// </summary>
        public const char ENTRY_SPLIT_CHAR = ';';
        public const string fileToReadPath = "";
        /// <summary>
        /// The four _SESS_ID strings name separate session slots, so each must stay distinct.
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";
        public const string COL_HELPERS_REQUEST_ID = "cols";
        public const string PAGETITLE = "PAGETITLE";
    }
}
