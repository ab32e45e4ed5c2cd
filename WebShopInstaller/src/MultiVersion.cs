/*
 * Holds two static, process-wide settings that any installer code can read or assign.
 */
using System.Data.SqlClient;

namespace WebShopInstaller
{
    /// <summary>
    /// 多态版本类型二，所有发布都可用
    /// </summary>
    public class MultiVersion
    {
        //根据不同的服务器作调整
        public static string MultiVersion_Type;
        public static ProduceType WxProduceType;
    }
}
