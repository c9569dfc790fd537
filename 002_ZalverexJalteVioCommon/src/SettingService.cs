using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Settings in an INI file ([section] lines, then key=value lines), set by SetFile. Names are
    /// matched without regard to case. Set writes the file at once; Get gives the default for a
    /// missing section or key.
    /// </summary>
    public static class SettingService
    {
        private static readonly object sync = new object();
        private static string configFile;
        private static List<string> lines = new List<string>();

        public static void SetFile(string file)
        {
            lock (sync)
            {
                configFile = file;
                lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
            }
        }

        public static string Get(string section, string key, string defaultValue)
        {
            lock (sync)
            {
                int index = FindKey(section, key, out _);
                return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
            }
        }

        public static void Set(string section, string key, string value)
        {
            lock (sync)
            {
                int sectionEnd;
                int index = FindKey(section, key, out sectionEnd);
                if (index >= 0)
                {
                    lines[index] = key + "=" + value;
                }
                else if (sectionEnd >= 0)
                {
                    lines.Insert(sectionEnd, key + "=" + value);
                }
                else
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                if (configFile != null)
                {
                    File.WriteAllLines(configFile, lines, Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Get for a secret that SetProtected stored: decrypted for the current Windows user
        /// (DPAPI). A value stored in plain text before is given as it is.
        /// </summary>
        public static string GetProtected(string section, string key, string defaultValue)
        {
            string value = Get(section, key, defaultValue);
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>Set for a secret, such as a password: stored encrypted for the current Windows user.</summary>
        public static void SetProtected(string section, string key, string value)
        {
            Set(section, key, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)));
        }

        /// <summary>
        /// Index of the key's line, or -1. sectionEnd is where a new key of the section goes, or
        /// -1 when the section is absent.
        /// </summary>
        private static int FindKey(string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                    continue;
                }
                if (!inSection)
                    continue;
                if (line.Length > 0)
                    sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
