/*
 * Declares one method through which callers obtain a DbOpr.
 */
using System.Web;

namespace Quanerel.Core
{
    /// <summary>
    /// 数据提供程序接口。
    /// </summary>
    public interface IDbProvider
    {
        DbOpr GetDb();
    }
}
