/*
 * Loads a native library at run time and hands out delegates for its exported functions, picking
 * the kernel32 calls on Windows and the libdl calls elsewhere once, when the class is first used.
 * The handle lives in one instance field, so LoadDll must run before Invoke, and UnLoadDll must
 * come last.
 */
using System;
using System.Runtime.InteropServices;

namespace LocalService.Service.ICCard
{
    /// <summary>
    /// 动态加载厂商读卡器动态库：按路径加载，按函数名取得委托（找不到返回 null），用完释放。
    /// Windows 上用 LoadLibrary/GetProcAddress/FreeLibrary，其他系统（Mono）上用 dlopen/dlsym/dlclose。
    /// </summary>
    public class DLD
    {
        /// <summary>
        /// Win32NT covers every NT-based Windows; anything else, such as Unix under Mono, takes the
        /// dlopen path.
        /// </summary>
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// Zero means nothing is loaded: Invoke then returns null and UnLoadDll does nothing.
        /// </summary>
        private IntPtr hModule = IntPtr.Zero;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);
        [DllImport("libdl.so.2")]
        private static extern int dlclose(IntPtr handle);

        public void LoadDll(string lpFileName)
        {
            // RTLD_NOW = 2
            hModule = IsWindows ? LoadLibrary(lpFileName) : dlopen(lpFileName, 2);
            // Both loaders return a null handle on failure, so one check serves both systems.
            if (hModule == IntPtr.Zero)
            {
                throw new Exception("加载动态库失败：" + lpFileName);
            }
        }

        public Delegate Invoke(string lpProcName, Type t)
        {
            if (hModule == IntPtr.Zero)
            {
                return null;
            }
            // A missing export gives a null pointer on either system, and it becomes a null
            // delegate instead of an exception.
            IntPtr api = IsWindows ? GetProcAddress(hModule, lpProcName) : dlsym(hModule, lpProcName);
            if (api == IntPtr.Zero)
            {
                return null;
            }
            // The delegate type t must match the export's signature and calling convention.
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }

        public void UnLoadDll()
        {
            if (hModule != IntPtr.Zero)
            {
                if (IsWindows)
                {
                    FreeLibrary(hModule);
                }
                else
                {
                    dlclose(hModule);
                }
                // Clearing the handle makes a second UnLoadDll do nothing and makes a later Invoke
                // return null.
                hModule = IntPtr.Zero;
            }
        }
    }
}
