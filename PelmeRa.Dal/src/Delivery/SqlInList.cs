using System.Collections.Generic;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// Turns a list of ids that callers pass pre-quoted ("'A','B'") or ';'-separated into an
    /// "@p0,@p1" list with one parameter per id, so the ids reach SQL as parameters.
    /// </summary>
    internal static class SqlInList
    {
        public static string Build(string ids, string prefix, List<SqlParameter> ps)
        {
            List<string> names = new List<string>();
            foreach (string raw in (ids ?? "").Split(',', ';'))
            {
                string id = raw.Trim();
                if (id.Length >= 2 && id[0] == '\'' && id[id.Length - 1] == '\'')
                {
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                }
                if (id.Length == 0)
                {
                    continue;
                }
                string name = "@" + prefix + names.Count;
                names.Add(name);
                ps.Add(new SqlParameter(name, id));
            }
            // An empty list matches nothing.
            return names.Count == 0 ? "null" : string.Join(",", names);
        }
    }
}
