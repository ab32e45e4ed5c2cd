/*
 * Serves a generic batch-import controller by declaring its separator characters, session keys and
 * per-request fields, and two POST endpoints that load data by id. GetDataById forces
 * Param.IsImport to false, creating Param if it is missing, then hands QueryParam and Param to the
 * overridable OnGetDataById. That method by default loads a single record through ItemBiz.Proxy.
 * GetDataByIds delegates to OnGetDataByIds and calls ClearSession only after the result has been
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using LanteTec.Model;
using VellaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Page {
    /// <summary>
    /// 批量操作API控制器,适用于商品的批量导入;仓库导入;采购单、出库单、报损单、销售单的导入;采购入库;销售退货
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity {
        #region 字段

        private List<string> uploadedEntryPkList;

        /// <summary>
        /// 字段的分隔符
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';

        /// <summary>
        /// 字段值里面分隔符的替换字符，临时使用。
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';

        /// <summary>
        /// 每条记录的分隔符
        /// </summary>
        public const char ENTRY_SPLIT_CHAR = ';';

        public const string fileToReadPath = @"";

        /// <summary>
        /// Being static on a generic class, this table and CheckRepeat are shared by every instance
        /// with the same T, across all requests, not held per controller.
        /// </summary>
        private static System.Data.DataTable ErrorItem;

        private static System.Data.DataTable CheckRepeat;

        #endregion

        #region SessionID

        /// <summary>
        /// 导入单据，单据明细的SessionID
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";

        /// <summary>
        /// 导入单据，单据明细的pk List SessionID，在AJAX循环调用时寻址
        /// </summary>
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";

        /// <summary>
        /// 辅助实体的SessionId
        /// </summary>
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";

        /// <summary>
        /// 导入的项的状态的SessionID，在AJAX循环调用时寻址
        /// </summary>
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";

        #endregion

        #region HttpRequestId

        /// <summary>
        /// Http数据的ID
        /// </summary>
        public const string COL_HELPERS_REQUEST_ID = "cols";

        /// <summary>
        /// 原本用于，单据导入，导入的时候发生的问题
        /// </summary>
        private System.Text.StringBuilder duplicateStringBuilder;

        /// <summary>
        /// 导入的项的状态。
        /// key:列索引
        /// </summary>
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;

        private ItemBiz _itemLoader;

        #endregion

        #region PageParam

        /// <summary>
        /// 保存在ViewBag中的PageTitle的Key
        /// </summary>
        public const string PAGETITLE = "PAGETITLE";

        private List<String> _notExistingKeyList;

        private List<string> _multipleRowsKeyList;

        private bool needRefreshEntryPkList;

        #endregion

        #region 方法

        #region 导入用通用方法

        [System.Web.Http.AcceptVerbs("Post")]
        public object GetDataById(dynamic obj)
        {
            // The posted JSON may omit Param, so a new JObject is built here; either way the
            // handler always receives a Param whose IsImport is false.
            if (obj.Param == null)
            {
                JObject jObject = JObject.Parse("{IsImport:false}");
                obj.Param = jObject;
            }
            else
            {
                // When Param exists, IsImport is overwritten, so a client sending true still ends
                // up with false.
                obj.Param.IsImport = false;
            }

            // Only QueryParam and the adjusted Param reach the override; any other members of the
            // posted object are not passed on.
            return OnGetDataById(obj.QueryParam, obj.Param);
        }

        protected virtual dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The default ignores param and T, reading Id from QueryParam and casting the token to
            // string before loading through ItemBiz.Proxy.
            var id = (string)queryParam.Id;
            return ItemBiz.Proxy.Load(id);
        }

        [System.Web.Http.AcceptVerbs("Post")]
        public object GetDataByIds(dynamic obj)
        {
            // The result is taken before ClearSession runs, so the override still sees the session
            // as it was at request time.
            object result = OnGetDataByIds(obj);
            ClearSession();
            return result;
        }
        #endregion

        #endregion
    }
}
