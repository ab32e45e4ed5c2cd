using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PelmeRa.Web.Global
{
    /// <summary>
    /// 导入文本读取: one string per non-blank line of an uploaded .txt file (the callers turn its
    /// tabs into commas). A file without a byte-order mark is read in the system's code page.
    /// (Written for the import pages; it had no source here.)
    /// </summary>
    public static class TxtUtil
    {
        public static List<string> ReadTxtFileAsStringList(Stream stream)
        {
            List<string> result = new List<string>();
            using (StreamReader reader = new StreamReader(stream, Encoding.Default, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim() != "")
                        result.Add(line.Trim());
                }
            }
            return result;
        }
    }
}
