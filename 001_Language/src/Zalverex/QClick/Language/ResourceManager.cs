/*
 * Loads key/value strings from an .ini file in the Lang folder under the application base
 * directory. They go into one static dictionary shared by the whole process, and lookups are
 * served from it. LoadIniFile must run before GetString can return real text; until then GetString
 * returns a fixed notice.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

namespace Zalverex.QClick.Language
{
    public class ResourceManager
    {
        static Dictionary<string, string> LanguageDict; //存多语言
        /// <summary>
        /// A string longer than len keeps its first len-1 characters plus "...". For example,
        /// "abcdef" with len 4 gives "abc...".
        /// </summary>
        public static string CutString(string str, int len)
        {
            if (str.Length > len)
                return str.Substring(0, len - 1) + "...";
            else
                return str;
        }

        public static string GetString(string key, CultureInfo cultureInfo)//获取字符串
        {
            if (LanguageDict == null)
            {
                return "未加载多语言INI文件！！";
            }
            else
            {
                try
                {
                    // When the key is missing, the indexer throws; the catch turns that into a
                    // message naming the key.
                    return LanguageDict[key];
                }
                catch
                {
                    return String.Format("关键字 = {0} 的字符串不存在", key);
                }
            }
        }

        public static void LoadIniFile(string fileName)//加载多语言文件
        {
            // The dictionary is filled only on the first call. Later calls, even with another file
            // name, change nothing.
            if (LanguageDict == null)
            {
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                if (appPath.LastIndexOf(@"\") != appPath.Length - 1)
                    appPath += @"\";
                string path = string.Format("{0}Lang\\{1}.ini", appPath, fileName);
                LanguageDict = new Dictionary<string, string>();
                using (TextReader reader = new StreamReader(path))
                {
                    while (reader.Peek() >= 0)
                    {
                        string line = reader.ReadLine();
                        if (line.StartsWith("$"))
                        {
                            // The split makes at most two parts, so any later '=' stays in the
                            // value. For example, "$Title = a=b" gives key "Title" and value
                            // "a=b".
                            string[] strs = line.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);//使用等号作为分隔符
                            string key = strs[0].Substring(1).Trim();//得到字符串的key
                            string value = strs[1].Trim();//得到字符串
                            // A repeated key makes Add throw.
                            LanguageDict.Add(key, value);
                        }
                    }
                }
            }

        }
    }
}
