using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// The list pages walk query parameters with ((JObject)obj).ElementAt(i).Key/.Value. A JObject
    /// is both a list of tokens and a list of properties, so Linq's ElementAt can't tell which is
    /// meant; this picks the i-th property (name and value). Written for those callers.
    /// </summary>
    internal static class JObjectExtensions
    {
        public static KeyValuePair<string, JToken> ElementAt(this JObject obj, int index)
        {
            return ((IEnumerable<KeyValuePair<string, JToken>>)obj).ElementAt(index);
        }
    }
}
