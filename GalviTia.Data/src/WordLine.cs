/*
 * Filters lines of the form head|word|word, keeping for each head word the related words already
 * stored in the wordline table. Filter merges each line into an in-memory batch and rewrites the
 * line to carry only new words. Nothing is written until Commit, which inserts or updates one row
 * per batched head word. Read looks in the batch before the database, so lines with the same head
 * word in one batch build on each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;

namespace GalviTia.Data {
    public class WordLine : Database, ILinefilterRule {
        internal class Details {
            private int id;
            private string headWord;
            private string words;
            private bool isNew;

            public int Id {
                get { return id; }
                set { id = value; }
            }

            public string HeadWord {
                get { return headWord; }
                set { headWord = value; }
            }

            public string Words {
                get { return words; }
                set { words = value; }
            }

            public bool IsNew {
                get { return isNew; }
                set { isNew = value; }
            }

            public bool InWords(string word) {
                return ("|" + words.ToLower() + "|").IndexOf("|" + word.ToLower() + "|") > -1;
            }
        }

        private ArrayList lines = new ArrayList();

        #region ILinefilterRule 成员

        public bool Filter(ref string line) {
            string[] ls = line.Split('|');
            Details de = Read(ls[0]);
            // Contains compares references, since Details does not override Equals, so this is
            // true only when Read returned an object already in the batch.
            bool pending = lines.Contains(de);
            if(de.IsNew && !pending) {
                // A head word new to both table and batch keeps its line unchanged and stores
                // everything after the first '|'.
                de.Words = line.Substring(line.IndexOf('|') + 1);
            } else {
                List<string> words = new List<string>();
                for(int i = 1; i < ls.Length; i++) {
                    if(!de.InWords(ls[i])) {
                        words.Add(ls[i]);
                    }
                }
                // With no new words the line is left unchanged and rejected.
                if(words.Count == 0) 
                    return false;
                // Example: with "went" stored for go, "go|went|gone" becomes "go|gone" and the
                // entry becomes "went|gone"; a later "go|gone|goes" in the same batch becomes
                // "go|goes".
                line = "|" + string.Join("|", words.ToArray());
                de.Words += line;
                line = de.HeadWord + line;
            }
            if(!pending) {
                lines.Add(de);
            }
            return true;
        }

        public void Commit() {
            // Every batched entry is written, with IsNew choosing insert or update; the batch
            // itself is not cleared here.
            foreach(Details de in lines) {
                if(de.IsNew) {
                    Create(de);
                }
                else {
                    Update(de);
                }
            }
        }

        private void Update(Details de) {
            string sql = "update wordline set words=@words where id=@id";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@words", de.Words),
                new SQLiteParameter("@id", de.Id)
            };
            ExecuteNonQuery(sql, ps);
        }

        private void Create(Details de) {
            string sql = "insert into wordline(headword,words) values(@headword,@words)";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@headword", de.HeadWord),
                new SQLiteParameter("@words", de.Words)
            };
            ExecuteNonQuery(sql, ps);
        }

        /// <summary>
        /// 获得
        /// </summary>
        private Details Read(string word) {
            //同一批里已有的词头还没提交，接着用它
            foreach(Details pending in lines) {
                // The comparison is exact, unlike InWords, so head words that differ only in case
                // get separate entries.
                if(pending.HeadWord == word) {
                    return pending;
                }
            }
            string sql = "select * from wordline where headword=@headword";
            SQLiteParameter[] ps = new SQLiteParameter[] { 
                new SQLiteParameter("@headword", word)
            };
            SQLiteDataReader reader;
            ExecuteQuery(sql, ps, out reader);
            Details de = new Details();
            if(reader.Read()) {
                de.IsNew = false;
                de.Words = reader["words"].ToString();
                de.HeadWord = word;
                de.Id = int.Parse(reader["id"].ToString());
            }
            else {
                de.IsNew = true;
                de.HeadWord = word;
                de.Words = "";
            }
            CloseConnection();
            return de;
        }

        #endregion
    }
}
