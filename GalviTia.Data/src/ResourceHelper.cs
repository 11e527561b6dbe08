using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace GalviTia.Data {
    /// <summary>
    /// 语言资源，读取程序目录下的 lang\&lt;key&gt;.xml，没有时读 lang\ot.xml
    /// </summary>
    public class ResourceHelper {
        private static Hashtable strings;

        /// <summary>
        /// 系统语言的简称，没有语言时为 ot
        /// </summary>
        public static string OSCultureKey {
            get {
                string key = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                return key == "iv" ? "ot" : key;
            }
        }

        public static string OSArchitecture {
            get { return Environment.Is64BitOperatingSystem ? "x64" : "x86"; }
        }

        public static string GetString(string key) {
            Hashtable table = strings;
            if(table == null) {
                table = new Hashtable();
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang");
                foreach(string name in new string[] { OSCultureKey, "ot" }) {
                    try {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(Path.Combine(path, name + ".xml"));
                        foreach(XmlElement e in doc.DocumentElement.SelectNodes("string")) {
                            table[e.GetAttribute("key")] = e.InnerText;
                        }
                        break;
                    }
                    catch {
                        //没有文件，或下载失败留下的空文件，读下一个
                    }
                }
                strings = table;
            }
            string value = table[key] as string;
            return value == null ? key : value;
        }

        /// <summary>
        /// 语言文件更新后，下次 GetString 重新读取
        /// </summary>
        public static void ReLoadResource() {
            strings = null;
        }
    }
}
