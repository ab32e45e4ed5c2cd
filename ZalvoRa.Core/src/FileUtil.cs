/*
 * Reads a text file in the given encoding into a list holding one string per line, without line
 * terminators.
 */
namespace ZalvoRa.Core
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 文件工具类。
    /// </summary>
    public class FileUtil
    {
        /// <summary>每行一项读出文本文件；文件不存在时抛出异常。</summary>
        public static List<string> FileToStrList(string path, Encoding encoding)
        {
            return new List<string>(File.ReadAllLines(path, encoding));
        }
    }
}
