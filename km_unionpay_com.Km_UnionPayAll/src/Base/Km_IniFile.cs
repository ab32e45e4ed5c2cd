/*
 * Reads and writes key=value entries under [section] headers of an ini file. Every call loads all
 * lines afresh, and Find locates the key and the end of its section. For a write, the whole file
 * is then rewritten, so nothing is cached between calls. Section and key names match trimmed and
 * without regard to case, and a missing file reads as empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace km_unionpay_com
{
    /// <summary>
    /// ini 配置文件读写（[节] 键=值）。
    /// </summary>
    public class Km_IniFile
    {
        private readonly string fileName;

        public Km_IniFile(string fileName)
        {
            this.fileName = fileName;
        }

        private List<string> ReadLines()
        {
            // Reading and WriteString both use Encoding.Default, so text is written back in the
            // encoding it was read with.
            return File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName, Encoding.Default)) : new List<string>();
        }

        /// <summary>
        /// 找到键所在行（找不到返回-1），sectionEnd 为该节最后一行之后的位置（节不存在为-1）。
        /// </summary>
        private static int Find(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                if (t.StartsWith("[") && t.EndsWith("]"))
                {
                    // A later header ends the section. A repeated header of the same section turns
                    // it on again, so the key is searched in every occurrence and sectionEnd
                    // follows the last one.
                    inSection = string.Compare(t.Substring(1, t.Length - 2).Trim(), section, true) == 0;
                    if (inSection) sectionEnd = i + 1;
                    continue;
                }
                if (!inSection) continue;
                // Blank lines don't move sectionEnd, so a new key goes right after the section's
                // last non-blank line, before any trailing blank lines.
                if (t.Length > 0) sectionEnd = i + 1;
                int eq = t.IndexOf('=');
                // eq > 0 skips lines that start with '='. Example: the line "  Port = 9000 "
                // matches key "port".
                if (eq > 0 && string.Compare(t.Substring(0, eq).Trim(), key, true) == 0)
                    return i;
            }
            return -1;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            List<string> lines = ReadLines();
            int end;
            int i = Find(lines, section, key, out end);
            if (i < 0) return defaultValue;
            string t = lines[i].Trim();
            // The value is everything after the first '=', trimmed, so it may itself contain '='.
            return t.Substring(t.IndexOf('=') + 1).Trim();
        }

        public void WriteString(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int end;
            int i = Find(lines, section, key, out end);
            // An existing key has its line replaced, which drops its old spacing and letter case.
            // A known section gets the key inserted at sectionEnd. Otherwise the section is
            // appended at the end of the file.
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (end >= 0)
                lines.Insert(end, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            // Rewrites the whole file, creating it if it was absent.
            File.WriteAllLines(fileName, lines.ToArray(), Encoding.Default);
        }
    }
}
