using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnzipModel
{
    /// <summary>
    /// Reads and writes an INI file in managed code. Section and key names match ignoring case; a
    /// missing file, section or key reads as an empty string, and a write keeps every other line.
    /// </summary>
    public class IniHelper
    {
        private readonly string _path;

        public IniHelper(string path)
        {
            _path = path;
        }

        /// <summary>
        /// 读取值
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(_path))
            {
                return string.Empty;
            }

            var lines = File.ReadAllLines(_path);
            var (_, keyIndex, _) = Find(lines, section, key);
            return keyIndex < 0 ? string.Empty : lines[keyIndex].Substring(lines[keyIndex].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入值
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            var lines = File.Exists(_path) ? File.ReadAllLines(_path).ToList() : new List<string>();
            var (sectionIndex, keyIndex, endIndex) = Find(lines, section, key);
            string line = $"{key}={value}";
            if (keyIndex >= 0)
            {
                lines[keyIndex] = line;
            }
            else if (sectionIndex >= 0)
            {
                lines.Insert(endIndex, line);
            }
            else
            {
                lines.Add($"[{section}]");
                lines.Add(line);
            }

            File.WriteAllLines(_path, lines);
        }

        /// <summary>
        /// Finds the section's header line, the key's line, and the line after the section's last
        /// non-blank line; -1 where the section or key is missing.
        /// </summary>
        private static (int sectionIndex, int keyIndex, int endIndex) Find(IList<string> lines, string section, string key)
        {
            int sectionIndex = -1, keyIndex = -1, endIndex = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (sectionIndex >= 0)
                    {
                        break;
                    }

                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionIndex = i;
                        endIndex = i + 1;
                    }

                    continue;
                }

                if (sectionIndex < 0 || line.Length == 0)
                {
                    continue;
                }

                endIndex = i + 1;
                int equalIndex = line.IndexOf('=');
                if (keyIndex < 0 && equalIndex > 0 && string.Equals(line.Substring(0, equalIndex).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    keyIndex = i;
                }
            }

            return (sectionIndex, keyIndex, endIndex);
        }
    }
}
