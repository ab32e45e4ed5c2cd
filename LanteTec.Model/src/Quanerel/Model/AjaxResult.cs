/*
 * A success or error envelope with IsSuccess, Msg and Data, built by static factories. The ToJosn
 * variants serialize the envelope to a string with Json.NET, and the Get methods parse such
 * strings back. Fields a factory does not set stay null and serialize as null under default
 * settings. When an envelope is deserialized, Json.NET fills the object-typed Data with a JObject
 * or JArray. That is why the ...FromAjaxResultData helpers call data.ToString() to get JSON text
 * back and reparse it into dictionaries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quanerel.Model
{
    public class AjaxResult
    {
        /// <summary>
        /// Used by the object initializers below and by Json.NET when deserializing.
        /// </summary>
        public AjaxResult() { }

        public bool IsSuccess { get; set; }
        public string Msg { get; set; }
        public object Data { get; set; }
        public static AjaxResult SetSuccess(object data, string msg)
        {
            return new AjaxResult { IsSuccess = true, Data = data, Msg = msg };
        }
        public static AjaxResult SetSuccess(object data)
        {
            return new AjaxResult { IsSuccess = true, Data = data };
        }
        public static AjaxResult SetSuccess(string msg)
        {
            return new AjaxResult { IsSuccess = true, Msg = msg };
        }
        public static AjaxResult SetSuccess()
        {
            return new AjaxResult { IsSuccess = true };
        }

        public static AjaxResult SetError(object data, string msg)
        {
            return new AjaxResult { IsSuccess = false, Data = data, Msg = msg };
        }
        public static AjaxResult SetError( string msg)
        {
            return new AjaxResult { IsSuccess = false, Msg = msg };
        }
        public static string SetSuccessToJosn(object data, string msg)
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = true, Data = data, Msg = msg });
        }
        public static string SetSuccessToJosn(object data)
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = true, Data = data });
        }
        public static string SetSuccessToJosn(string msg)
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = true, Msg = msg });
        }
        public static string SetSuccessToJosn()
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = true });
        }

        public static string SetErrorToJosn(object data, string msg)
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = false, Data = data, Msg = msg });
        }
        public static string SetErrorToJosn(string msg)
        {
            return JsonConvert.SerializeObject(new AjaxResult { IsSuccess = false, Msg = msg });
        }
 /// <param name="jsonStr">js方法AjaxResult._CALLBACK_result(JsonAject)得到的json串</param>
        public static AjaxResult GetDataFromAjaxResultJsonStr(string jsonStr)
        {
            return JsonConvert.DeserializeObject<AjaxResult>(jsonStr);
        }
        /// <summary>
        /// Returns Json.NET's own token (JObject, JArray or a primitive value) rather than a
        /// specific type.
        /// </summary>
        public static object GetDataFromJsonStr(string jsonStr)
        {
            return JsonConvert.DeserializeObject<object>(jsonStr);
        }
        /// <summary>
        /// Nested objects in the values stay as JObject or JArray instead of being converted to
        /// dictionaries.
        /// </summary>
        public static Dictionary<string, object> GetDicFromJsonStr(string jsonStr)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonStr);
        }
        /// <summary>
        /// data must produce JSON array text from ToString, for example the JArray in a
        /// deserialized Data or a JSON string. A null data throws.
        /// </summary>
        public static List<Dictionary<string, object>> GetDicListFromAjaxResultData(object data)
        {
            return JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data.ToString());
        }
        /// <summary>
        /// Same as the list version, but expects JSON object text, such as a JObject.
        /// </summary>
        public static Dictionary<string, object> GetDicFromAjaxResultData(object data)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(data.ToString());
        }
}
}
