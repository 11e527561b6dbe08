using System.Collections.Generic;

namespace GalviTia.Data {
    /// <summary>
    /// 用户搜索过的词，连成一行 "word|word|..."
    /// </summary>
    public class SearchLine {
        private static List<string> words = new List<string>();

        public void Append(string word) {
            lock(words) {
                if(!words.Contains(word)) {
                    words.Add(word);
                }
            }
        }

        /// <summary>
        /// 取出当前行并开始新的一行，没有词时为 null
        /// </summary>
        public static string Take() {
            lock(words) {
                if(words.Count == 0) {
                    return null;
                }
                string line = string.Join("|", words.ToArray());
                words.Clear();
                return line;
            }
        }
    }
}
