using System;
using System.Collections.Generic;

namespace GalvaVio.Web {
    /// <summary>
    /// Summary description for Global_M_Office
    /// </summary>
    public class WebGlobal {

        private static Type _SvcClientType;

        /// <summary>
        /// 设置服务客户端类型(签名：SvcClient CreateSvcClient(Type entityType))
        /// </summary>
        /// <param name="t">类型</param>
        public static void SetSvcClientType(Type t) {
            // The type is stored statically, so it applies to every later CreateSvcClient call in
            // the process.
            _SvcClientType = t;
        }

        /// <summary>
        /// 创建服务客户端
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public static SvcClient CreateSvcClient(Type entityType) {
            // Requires an earlier SetSvcClientType call with a type that derives from SvcClient
            // and has a public parameterless constructor. A null type makes Activator throw, and a
            // type that is not a SvcClient gives null from the as-cast, so Init then throws
            // NullReferenceException.
            SvcClient client = (Activator.CreateInstance(_SvcClientType) as SvcClient);
            // A fresh instance is created and bound to the given entity type on every call;
            // clients are not shared.
            client.Init(entityType);
            return client;
        }

        /// <summary>
        /// 客户端支持的控件输入适配器
        /// </summary>
        private static Dictionary<string, Type> _InputAdapterTypes = new Dictionary<string, Type>();

        /// <summary>
        /// 获取输入适配器类型
        /// </summary>
        /// <param name="inputAdapterType"></param>
        /// <returns></returns>
        public static Type GetInputAdapterType(string inputAdapterType) {
            // Indexer lookup: an unregistered name throws KeyNotFoundException and a null name
            // throws ArgumentNullException; it never returns null.
            return _InputAdapterTypes[inputAdapterType];
        }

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

        public static bool StartLoad_SheetList = false;
        /// <summary>
        /// 是否启用Simplelist全局状态切换后自动调取
        /// </summary>
        public static bool StartLoad_SimpleList = false;
        /// <summary>
        /// 是否启用链接数据库的全局状态切换后自动调取
        /// </summary>
        public static bool StartLoad_SheetPick = false;
        /// <summary>
        /// 是否启用Simplelist全局状态切换后自动调取
        /// </summary>
        public static bool StartLoad_SimplePick = false;



        /// <summary>
        /// 前台登录界面(链接文件名)
        /// </summary>
        public static string LoginPage = "./Home/Login.aspx";
        /// <summary>
        /// 前台供应商的登录界面(连接文件名)
        /// </summary>
        public static string SCMLoginPage = "./Home/SCMLogin.aspx";
        /// <summary>
        /// 会签表的字段名
        /// </summary>
        public static string ConfirmFlag = "confirm_flag";
        /// <summary>
        /// 会计有效标志
        /// </summary>
        public static string EffectFlag = "EffectFlag";
        /// <summary>
        /// 系统审核标识字段名
        /// </summary>
        public static string ApproveFlag = "approve_flag";
        /// <summary>
        /// 序号字段名
        /// </summary>
        public static string SeqNoField = "sequence_no";


        /// <summary>
        /// 保存阶段标识的字段名
        /// </summary>
        public static string StageId = "StageId";


        /// <summary>
        /// 忽略的列名，这些列及其对应的标题都不参与生成否则列
        /// </summary>
        public static List<string> IgnoredColNamsWhileMask = new List<string> { "unitfactor" };


        public static bool IsSafeFilter = false;
    }
}
