using System;
using System.Linq;

namespace UnInstall
{
    /// <summary>
    /// 增强属性： 日志目录、
    /// </summary>
    public partial class VirtualDir
    {
        /// <summary>
        /// 虚拟目录站点名
        /// </summary>
        public string WebSitName { get; set; }
        /// <summary>
        /// 虚拟目录名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 虚拟目录的实际路径
        /// </summary>
        public string PhysicalPath { get; set; }

        /// <summary>
        /// Port as text from the site binding, such as "80"; "80" when the listing did not set it.
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// Lets callers test for the no-selection object without null checks; NullVirtualDir
        /// overrides this.
        /// </summary>
        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 带单引号（日志目录使用到）
        /// </summary>
        public string PhysicalPathWithSingleQuotes
        {
            get
            {
                return string.Format("'{0}'", this.PhysicalPath);
            }
        }

        /// <summary>
        /// 带双引号（日志目录使用到）
        /// </summary>
        public string PhysicalPathWithDoubleQuotes
        {
            get
            {
                return string.Format("\"{0}\"", this.PhysicalPath);
            }
        }

        /// <summary>
        /// 增加了取文件夹名称
        /// </summary>
        public string ShortName
        {
            get
            {
                // Trailing backslashes are removed first so "C:\web\app\" gives "app" rather than
                // an empty name. Throws if PhysicalPath is null.
                var name = PhysicalPath.Trim().TrimEnd('\\');
                return name.Split('\\').Last();
            }
        }

    }
}
