/*
 * Keeps process-wide settings in static members: feature flags, the root namespace and the single
 * IArchGlobalAdapter that other code reaches through Adapter. Init must run before Adapter is
 * read.
 */
using System;
using System.Collections.Generic;

namespace VellaVio.Web
{
    public class WebArchGlobal
    {
        public static bool ConfigPower = true; //使用角色，用户权限方法（要求第一个角色(包括admin),所有功能没有定义任何权限）

        public static double AppVer = 0; //这是配合业务产品后台升级的功能（解决版本弃用的问题）


        //客户端适配器(进行身份验证相关操作)
        private static IArchGlobalAdapter _Adapter = null;

        /// <summary>
        /// 客户端适配器(进行身份验证相关操作)
        /// </summary>
        public static IArchGlobalAdapter Adapter
        {
            get
            {
                // Reading Adapter throws until Init has stored an adapter; Init(null) leaves it
                // throwing.
                if (_Adapter == null)
                    throw new Exception("没有绑定ArchGlobalAdapter!");
                return _Adapter;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init(IArchGlobalAdapter adapter)
        {
            List<string> pkgList = new List<string>();

            pkgList.Add("VellaVio.Web");
            pkgList.Add("GalvaVio.Web");

            // Each call replaces the previously stored adapter.
            _Adapter = adapter;
        }

        /// <summary>
        /// 根命名空间
        /// </summary>
        public static string RootNameSpace { get; set; }

    }
}
