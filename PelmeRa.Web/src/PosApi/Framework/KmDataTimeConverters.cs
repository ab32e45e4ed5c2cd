/*
 * Reads incoming JSON dates for DateTime and DateTime? properties only. Blank input becomes null
 * or MinValue.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// 接口收到的时间：文本（"2023-02-28"、"2023-02-28 10:20:30"等）读为DateTime，空文本或null
    /// 读为null（DateTime?）或DateTime.MinValue。Writing is left to the formatter's settings
    /// (WebApiConfig.ReturnJasonSerializerSettings).
    /// </summary>
    public class KmDataTimeConverters : JsonConverter
    {
        public override bool CanWrite
        {
            // Returning false makes Json.NET write dates itself, so WriteJson is never called.
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Date)
            {
                // Json.NET may already have parsed the token, and a DateTimeOffset is converted to
                // local time.
                return reader.Value is DateTimeOffset ? ((DateTimeOffset)reader.Value).LocalDateTime : reader.Value;
            }
            string dateText = reader.Value == null ? null : reader.Value.ToString();
            if (string.IsNullOrWhiteSpace(dateText))
            {
                // A plain DateTime cannot hold null, so it gets MinValue instead.
                return objectType == typeof(DateTime?) ? null : DateTime.MinValue;
            }
            // Invariant culture keeps parsing independent of the server's region, and text that
            // does not parse throws FormatException.
            return DateTime.Parse(dateText, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
