/*
 * Looks up a province or city name for an IP address. Both methods currently ignore the address
 * and return an empty string, so callers must treat empty as "unknown".
 */
namespace TellaVan
{
    using TellaVan.HttpCleint;
    using Newtonsoft.Json;

    public class IpAddrAnalysist
    {
        /// <summary>
        /// 获取IP对应省份名称（暂返回空字符串）
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <returns></returns>
        public static string RetrieveProvinceNameFromIpAddr(string ipAddr)
        {
            string provinceName = "";
            return provinceName;
        }

        /// <summary>
        /// 获取IP对应省份和城市名称（暂返回空字符串）
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <returns></returns>
        public static string RetrieveCityNameFromIpAddr(string ipAddr)
        {
            string provinceName = "";
            return provinceName;
        }
    }
}
