/*
 * A partial tree-page controller for ItemShelf records that declares separator characters and
 * session key names for batch import, plus fields for per-instance import state. Its shown methods
 * give the base controller a fixed function id and a load permission set with approval turned off.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using PelmeRa.Web.Controllers;
using PelmeRa.Web.Controllers.Page;
using ElleRio;
using Microsoft.SqlServer;
using Microsoft.SqlServer.Server;
using TellaVan;
using ElleRio.Upgrade;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {

        /// <summary>
        /// Each controller instance starts with its own empty list, so keys gathered here are not
        /// shared between instances.
        /// </summary>
        private List<string> uploadedEntryPkList = new List<string>();

        /// <summary>
        /// 属性字符串键值之间的连接符
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';

        /// <summary>
        /// 属性字符串中出现逗号时替代符
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        
        /// <summary>
        /// 数据条目行与行的连接符
        /// </summary>
        public const char ENTRY_SPLIT_CHAR = ';';

        /// <summary>
        /// 需要读取文件地址
        /// </summary>
        public const string fileToReadPath = "";

        /// <summary>
        /// 存放条目列表的Session的ID
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";

        /// <summary>
        /// 存放条目主键列表的Session的ID
        /// </summary>
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";

        /// <summary>
        /// 存放Grid辅助类对象的Session的ID
        /// </summary>
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";

        /// <summary>
        /// 存放条目状态（已检验、已导入、非空）枚举的Session的ID
        /// </summary>
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";

        /// <summary>
        /// 用于DataTable数据校验的错误表
        /// </summary>
        private static DataTable ErrorItem;

        /// <summary>
        /// Has no initializer, so it stays null until something assigns it; code reading it must
        /// not assume an empty dictionary.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;

        /// <summary>
        /// 列集辅助类的Session的ID
        /// </summary>
        public const string COL_HELPERS_REQUEST_ID = "cols";

        /// <summary>
        /// ItemBiz负责导入商品的相关操作
        /// </summary>
        private ItemBiz _itemLoader;

        /// <summary>
        /// 存放数据库不存在的键的列表
        /// </summary>
        private List<string> _notExistingKeyList;

        /// <summary>
        /// 存放数据库存在多行记录的键的列表
        /// </summary>
        private List<string> _multipleRowsKeyList;

        /// <summary>
        /// 页面标题的键
        /// </summary>

        public const string PAGETITLE = "PAGETITLE";

        /// <summary>
        /// Defaults to false on each new instance.
        /// </summary>
        private bool needRefreshEntryPkList;

        /// <summary>
        /// Override that hands the base class a constant id; the value does not depend on the
        /// request or the user.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0813";
        }

        /// <summary>
        /// Starts from the base class's permission set, so every other flag keeps whatever the base
        /// decided.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            PowerItem result = base.GetLoadPower();

            // Approval is forced off after the base result, whatever the base had set.
            result.CanApprove = false;

            return result;
        }
    }
}
