using System;
using System.IO;

namespace AlreRa
{
    public static class IniHelper
    {
        /// <summary>
        /// Reads a value in managed code; section and key names match ignoring case, and a missing
        /// file, section or key reads as an empty string.
        /// </summary>
        public static string ReadValue(string path, string section, string key)
        {
            if (!File.Exists(path))
                return string.Empty;

            bool inSection = false;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                int equalIndex = line.IndexOf('=');
                if (inSection && equalIndex > 0 && string.Equals(line.Substring(0, equalIndex).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(equalIndex + 1).Trim();
            }

            return string.Empty;
        }
    }
}
