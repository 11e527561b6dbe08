/*
 * Pulls a head word and its linked words out of an HTML page, runs them through a chain of filter
 * rules, and then counts each surviving word in the foreignwords table. Rules run in list order,
 * each receiving the previous rule's output, and any rule that returns false stops the whole
 * insert. The stored counts also drive Sort, which orders result lines by count.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace GalviTia.Data {
    public class ForeignWord : Database {
        private List<IForeignWordfilterRule> rules;

        public ForeignWord() {
            rules = new List<IForeignWordfilterRule>();
            // ForeignLine is the only rule added, so it alone decides which words reach the count
            // update.
            rules.Add(new ForeignLine());
        }

        private static readonly Regex indexRegex = new Regex("<h1>(?<word>.*?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        /// <summary>
        /// Matches an element whose id is words, quoted with ' or " or unquoted. \2 requires the
        /// same quote to close, and &lt;/\1&gt; requires the same closing tag name.
        /// </summary>
        private static readonly Regex wordRegex = new Regex("<(?<tag>[\\w]+)\\s*id=(?<quote>['\"\"]?)words\\2\\s*.*?>(?<words>.*?)</\\1>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        private static readonly Regex aRegex = new Regex("<a[^>]*?>(?<word>.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

        public void AddWordsFromDoc(string doc) {
            GetWords(doc);
        }

        private string ClearHtml(string htmlText) {
            string noHtmlText = Regex.Replace(htmlText, @"<[^>]+>", "");
            noHtmlText = Regex.Replace(noHtmlText, @"&nbsp;", "", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            return noHtmlText;
        }

        public void GetWords(object state) {
            string html = state.ToString();
            // Lower-casing first means every stored word is lower case.
            html = html.ToLower();
            List<string> words = new List<string>();
            // Without an <h1> nothing is stored. Its text, stripped of tags and &nbsp;, becomes
            // the head word at index 0.
            Match m = indexRegex.Match(html);
            if(!m.Success)
                return;

            words.Add(ClearHtml(m.Groups["word"].Value));

            m = wordRegex.Match(html);
            if(m.Success) {
                string htmlWord = m.Groups["words"].Value;
                for(Match m2 = aRegex.Match(htmlWord); m2.Success; m2 = m2.NextMatch()) {
                    words.Add(ClearHtml(m2.Groups["word"].Value));
                }
            }
            InsertWords(words.ToArray());
        }

        public void InsertWords(string[] words) {
            string[] ws;
            foreach(IForeignWordfilterRule filter in rules) {
                if(!filter.Filter(words, out ws)) {
                    return;
                }
                words = ws;
            }
            //这里直接把字符串添加到数据库了
            foreach(string line in words) {
                Update(line);
            }
        }

        private void Update(string word) {
            string sql = "";
            SQLiteParameter[] ps = new SQLiteParameter[] { 
                new SQLiteParameter("@word",word)
            };
            // Only a stored count above zero takes the update branch; otherwise a row is inserted
            // with count 0.
            if(GetCount(word) > 0)
                sql = "update foreignwords set count=count+1 where word=@word";
            else
                sql = "insert into foreignwords(word,count) values(@word,0)";
            ExecuteNonQuery(sql, ps);
        }

        public void Sort(ref string[] words) {
            List<string> words_count = new List<string>();
            int index = words.Length - 1;
            foreach(string word in words) {
                int c = GetCount(word.Split('|')[0]);
                // Sort key is a six-digit count, a three-digit reverse position, then the line.
                // For example, counts 2 and 5 for "a|x" and "b|y" give "000002001a|x" and
                // "000005000b|y".
                words_count.Add(c.ToString("000000") + index.ToString("000") + word);
                index--;
            }
            words_count.Sort();
            for(int i = 0; i < words_count.Count; i++) {
                // Writing the ascending keys from the end puts the highest count first, and for
                // equal counts the reverse position restores input order. Substring(9) strips the
                // digits. The fixed widths hold only for counts below 1000000 and at most 1000
                // lines.
                words[words_count.Count - i - 1] = words_count[i].Substring(9);
            }
        }

        public int GetCount(string word) {
            string sql = "select count  from foreignwords where word=@word";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@word",word)
            };
            object a;
            ExecuteQuery(sql, ps, out a);
            int i = 0;
            // No matching row yields null, which counts as 0.
            if(a != null) {
                i = Convert.ToInt32(a);
            }
            return i;
        }
    }
}
