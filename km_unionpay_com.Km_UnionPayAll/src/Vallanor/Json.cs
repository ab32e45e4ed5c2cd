/*
 * Turns any object into JSON text through Json.NET's SerializeObject with default settings.
 */
using Newtonsoft.Json;

namespace Vallanor.Common
{
    /// <summary>
    /// JSON 序列化。
    /// </summary>
    public static class Json
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
