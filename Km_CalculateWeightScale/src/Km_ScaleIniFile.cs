/*
 * Reads and writes single key=value entries of an ini file by scanning its text lines, with
 * section and key names compared ignoring case and Encoding.Default used for both reading and
 * writing. Each call reads the whole file anew, and every write rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Km_CalculateWeightScale
{
    /// <summary>
    /// ini配置文件读写（[节] 键=值）
    /// </summary>
    public class Km_ScaleIniFile
    {
        private readonly string fileName;

        public Km_ScaleIniFile(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Returns the trimmed value of the first matching key in the first matching section, or
        /// defaultValue when the file, section or key is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!File.Exists(fileName))
            {
                return defaultValue;
            }
            // Lines before any section header leave current null, so they never match a section.
            string current = null;
            foreach (string raw in File.ReadAllLines(fileName, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // The name inside the brackets is trimmed, so "[ Scale ]" reads as section
                    // "Scale".
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    // Splits at the first '=', so a value may itself contain '='; "Port=a=b" gives
                    // "a=b".
                    int pos = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(pos + 1).Trim();
                    }
                }
            }
            return defaultValue;
        }

        public void WriteString(string section, string key, string value)
        {
            List<string> lines = File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName, Encoding.Default)) : new List<string>();
            // The section line must equal "[section]" once trimmed, ignoring case.
            int sectionAt = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (sectionAt < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                // Scans only this section's lines, stopping at the next line that starts with '['.
                int i = sectionAt + 1;
                for (; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
                {
                    int pos = lines[i].IndexOf('=');
                    // pos > 0 skips lines without '=' and lines that start with '='.
                    if (pos > 0 && string.Equals(lines[i].Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(fileName, lines, Encoding.Default);
                        return;
                    }
                }
                // i now points at the next section header or at the end of the list, so the new
                // key goes last in this section.
                lines.Insert(i, key + "=" + value);
            }
            File.WriteAllLines(fileName, lines, Encoding.Default);
        }
    }
}
