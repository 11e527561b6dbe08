/*
 * Works as a filter rule that records, for each head word, the related words already stored in the
 * foreignLine table. Filter reads the head word's row, then either inserts a new row or appends
 * only the unseen words. It passes on the words that should go to the next rule, and returns false
 * to stop the chain when nothing is new. Each call writes to the database at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;

namespace GalviTia.Data {

    public class ForeignLine : Database, IForeignWordfilterRule {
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
                // Wrapping both sides in '|' matches whole entries only and ignores case: "ran" is
                // found in "Ran|runs" but not in "rang|runs".
                return ("|" + words.ToLower() + "|").IndexOf("|" + word.ToLower() + "|") > -1;
            }
        }

        private ArrayList lines = new ArrayList();

        /// <summary>
        /// The first element is the head word; the rest are its related words.
        /// </summary>
        public bool Filter(string[] foreignWords, out string[] words) {
            Details de = Read(foreignWords[0]);
            if(de.IsNew) {
                de.Words = string.Join("|", foreignWords);
                // Drops the head word, so ["run","ran","runs"] is stored as "ran|runs". With a
                // single element there is no '|', IndexOf gives -1, and the head word itself is
                // stored.
                de.Words = de.Words.Substring(de.Words.IndexOf('|') + 1);
                // A new head word passes the whole input on, head word included.
                words = foreignWords;
                Create(de);
            }
            else {
                List<string> ws = new List<string>();
                for(int i = 1; i < foreignWords.Length; i++) {
                    if(!de.InWords(foreignWords[i])) {
                        ws.Add(foreignWords[i]);
                    }
                }
                if(ws.Count == 0) {
                    words = null;
                    return false;
                }
                // Example: with "ran|runs" stored, input ["run","RAN","running"] stores
                // "ran|runs|running" and passes on only ["running"], without the head word.
                de.Words = de.Words + "|" + string.Join("|", ws.ToArray());
                Update(de);
                words = ws.ToArray();
            }
            return true;
        }

        private void Update(Details de) {
            string sql = "update foreignLine set words=@words where id=@id";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@words", de.Words),
                new SQLiteParameter("@id", de.Id)
            };
            ExecuteNonQuery(sql, ps);
        }

        private void Create(Details de) {
            string sql = "insert into foreignLine(headword,words) values(@headword,@words)";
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
            string sql = "select * from foreignLine where headword=@headword";
            SQLiteParameter[] ps = new SQLiteParameter[] { 
                new SQLiteParameter("@headword", word)
            };
            SQLiteDataReader reader;
            ExecuteQuery(sql, ps, out reader);
            Details de = new Details();
            // Id is set only for an existing row; a new entry leaves it at 0, and Create does not
            // use it.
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
    }
}
