/*
 * Holds application-wide constants and a Json.NET converter that reads a JSON null into a string
 * as an empty string and writes a null string as an empty string.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace PelmeRa.Web.App_Start
{
    /// <summary>
    /// These values are const, so the compiler copies them into every assembly that reads them;
    /// after changing one, those assemblies must be rebuilt before they see the new value.
    /// </summary>
    public class App_SysSetting
    {
        #region 系统常量

        /// <summary>
        /// 系统版本号
        /// </summary>
        public const string VersionNumber = "V21.39.9.20230228";

        /// <summary>
        /// 系统版本类型
        /// 0-普通版
        /// 1-单机版
        /// </summary>
        public const string SysVerionType = "0";

        /// <summary>
        /// 多版本号属性
        /// 0-旧多版本模式
        /// Z-新多版本模型
        /// </summary>
        public const string SysMultiVersionType = "Z";


        #endregion
    }

    /// <summary>
    /// 字符串转换
    /// </summary>
    public class KmStringConverters : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only string targets go through this converter; other types use the serializer's
            // default handling.
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null token yields an empty string instead of null; a property absent from the
            // JSON is never read here and keeps its default.
            if (reader.TokenType == JsonToken.Null)
            {
                return "";
            }
            else
            {
                // Any other token becomes text through ToString, so a number token 12 read into a
                // string property gives "12".
                return reader.Value.ToString();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Null is written as "" and strings pass through unchanged; any other value type
            // throws, since only strings are expected here.
            if (value == null)
            {
                writer.WriteValue("");
            }
            else if (value is string)
            {
                writer.WriteValue(value.ToString());
            }
            else
            {
                throw new JsonSerializationException("Expected string value");
            }
        }
    }
}
