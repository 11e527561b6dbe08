/*
 * Filters words against regular-expression patterns stored in the IgnoreWords table. Check loads
 * the pattern list once into AppData and rejects a word when any usable pattern matches it.
 * IgnoreWordStream writes every stored pattern to a text file, one per line.
 */
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace GalviTia.Data {

    public class IgnoreWord : Database, IWordfilterRule {
        public void IgnoreWordStream(string path) {
            StreamWriter w = new StreamWriter(path);
            try {
                string sql = "select * FROM IgnoreWords";
                SQLiteDataReader reader;
                ExecuteQuery(sql, new SQLiteParameter[] { }, out reader);
                while(reader.Read()) {
                    try {
                        w.WriteLine(reader["word"].ToString());
                    }
                    catch {
                    }
                }
            }
            finally {
                w.Close();
                CloseConnection();
            }
        }

        private bool Check(string word) {
            ArrayList al = AppData.Get("IgnoreWord") as ArrayList;
            if(al == null) {
                al = new ArrayList();
                string sql = "select * FROM IgnoreWords";
                SQLiteDataReader reader;
                ExecuteQuery(sql, new SQLiteParameter[] { }, out reader);
                while(reader.Read()) {
                    try {
                        al.Add(reader["word"].ToString());
                    }
                    catch {
                    }
                }
                CloseConnection();
                // Cached under "IgnoreWord" for 720 idle minutes, which is twelve hours.
                AppData.Set("IgnoreWord", al, 24 * 30);
            }
            foreach(string s in al) {
                try {
                    // Patterns with '*' after the first character are skipped. An invalid pattern
                    // throws in IsMatch and is passed over by the catch.
                    if(s.IndexOf("*") > 0) continue;
                    // The match is unanchored, so the pattern "the" also rejects "there".
                    if(Regex.IsMatch(word, s)) {
                        return false;
                    }
                }
                catch {
                }
            }
            return true;
        }

        #region IWordfilterRule 成员

        public bool Filter(ref string word) {
            return Check(word);
        }

        #endregion
    }
}
