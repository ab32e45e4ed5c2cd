/*
 * Holds the process-wide application state and the registered SoftGlobalAdapter for the web layer.
 * Init must be called once with both values. It also seeds the online counter used by SysUtil and
 * passes the adapter to WebArchGlobal. After that, Adapter returns the stored instance; before
 * then, every read of Adapter throws. GlobalId hands out sequential integers from a shared static
 * counter.
 */
using System;
using System.Web;
using VellaVio.Web;

namespace GalvaVio.Web {


    /// <summary>
    /// Summary description for WebSoftGlobal
    /// </summary>
    public partial class WebSoftGlobal {
        //全局应用状态
        public static HttpApplicationState Application;
        /// <summary>
        /// This is set only by Init and read through Adapter.
        /// </summary>
        private static SoftGlobalAdapter _Adapter;

        //批引入帮助对象id
        public const string WEB_GRID_HELPER_SESS_ID = "BatchImportWebGridHelper";
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";

        public const string COL_HELPERS_REQUEST_ID = "cols";
        public static string SafeCode = null;

        //批修改帮助对象id
        public const string BATCH_MODIFY_GRID_HELPER_SESS_ID = "PageGridHelper";


        //属性分离字符
        public const char PROPERTY_SPLIT_CHAR = ',';
        //属性分离字符的替代符
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        //分录分离字符
        public const char ENTRY_SPLIT_CHAR = ';';

        /// <summary>
        /// 全局适配器
        /// </summary>
        public static SoftGlobalAdapter Adapter {
            get {
                if (_Adapter == null) {
                    // Reading the adapter before Init throws, instead of returning null.
                    throw new Exception("没有绑定GlobalAdapter!");
                }
                return _Adapter;
            }
        }

        /// <summary>
        /// 初始化全局环境
        /// </summary>
        /// <param name="application"></param>
        /// <param name="adapter"></param>
        public static void Init(HttpApplicationState application, SoftGlobalAdapter adapter) {
            Application = application;

            // The counter starts at 0 so the direct int casts in SysUtil's online-count methods
            // succeed.
            Application["count"] = 0;//在线人数

            // WebArchGlobal receives the adapter before it is stored here.
            WebArchGlobal.Init(adapter);

            _Adapter = adapter;
        }

        static int _GlobalId = 0;
        /// <summary>
        /// 自动分配全局Id
        /// </summary>
        public static int GlobalId {
            get {
                // The post-increment returns the current value and then advances it, so the first
                // read gives 0 and the next gives 1.
                return _GlobalId++;
            }
        }
    }
}
