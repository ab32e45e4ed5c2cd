namespace Quanerel.Core
{
    /// <summary>拼接SQL查询条件的工具类：ZalvoRa.Core.SqlUtil under the Quanerel.Core name.</summary>
    public class SqlUtil : ZalvoRa.Core.SqlUtil
    {
        protected SqlUtil()
        {
        }
    }

    /// <summary>日期工具类：ZalvoRa.Core.DateUtil under the Quanerel.Core name.</summary>
    public class DateUtil : ZalvoRa.Core.DateUtil
    {
        protected DateUtil()
        {
        }
    }

    /// <summary>字符串工具类：ZalvoRa.Core.StrUtil under the Quanerel.Core name.</summary>
    public class StrUtil : ZalvoRa.Core.StrUtil
    {
    }
}
