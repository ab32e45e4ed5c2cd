using System;
using System.Collections.Generic;

namespace GalvaVio.Web {
    /// <summary>
    /// Summary description for Global_M_Office
    /// </summary>
    public partial class WebSoftGlobal {
        /// <summary>
        /// 是否启用链接数据库的全局状态切换后自动调取
        /// </summary>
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
        /// 界面里是否进行权限设置
        /// </summary>
        public static bool ConfigPower = true;

        /// <summary>
        /// 保存阶段标识的字段名
        /// </summary>
        public static string StageId = "StageId";


        /// <summary>
        /// 忽略的列名，这些列及其对应的标题都不参与生成否则列
        /// </summary>
        public static List<string> IgnoredColNamsWhileMask = new List<string> { "unitfactor" };
    }

    public partial class WebSoftGlobal {


        /// <summary>
        /// 快捷键映射
        /// </summary>
        public static Dictionary<ShortCutKeys, String> hotKeyToolTip;

        /// <summary>
        /// 快捷键配置
        /// </summary>
        public static List<ShortCutKeyConfig> hotKeyConfigs;
    }
}
