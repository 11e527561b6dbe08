/*
 * Limits how often a word may pass, using per-word counters in the searchwords table. Filter first
 * deletes rows created more than six days ago, then reads the word's counter. It rejects the word
 * once the counter has reached 6, and otherwise increments and saves it. Because crdate is set
 * only when a row is inserted, the six-day window runs from the word's first recorded pass.
 */
using System;
using System.Data.SQLite;

namespace GalviTia.Data {

    public class SearchWord : Database, IWordfilterRule {
        internal class Details {
            private int id;
            private string word;
            private DateTime createDate;
            private int count;

            public int Id {
                get { return id; }
                set { id = value; }
            }

            public string Word {
                get { return word; }
                set { word = value; }
            }

            public DateTime CreateDate {
                get { return createDate; }
                set { createDate = value; }
            }

            public int Count {
                get { return count; }
                set { count = value; }
            }
        }

        private Details Read(string word) {
            string sql = "select * FROM searchwords WHERE word=@word";
            SQLiteDataReader reader;
            Details de = new Details();
            de.Word = word;
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@word",word)
            };
            string errmsg = ExecuteQuery(sql, ps, out reader);
            // On a query error no row is read, and Count and Id keep their default of 0.
            if(string.IsNullOrEmpty(errmsg)) {
                if(reader.Read()) {
                    de.CreateDate = DateTime.Parse(reader["crdate"].ToString());
                    de.Count = int.Parse(reader["count"].ToString());
                    de.Id = int.Parse(reader["Id"].ToString());
                }
                else {
                    de.CreateDate = DateTime.Now;
                    de.Count = 0;
                    // Id -1 tells Update to insert a new row.
                    de.Id = -1;
                }
            }
            CloseConnection();
            return de;
        }

        private void DateCheck() {
            // SQLite's datetime() moves the given time back six days; rows created before that are
            // removed.
            string sql = "delete FROM searchwords WHERE crdate< datetime(@crdate,'-6 day')";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@crdate", DateTime.Now)
            };
            ExecuteNonQuery(sql, ps);
        }

        private void Update(Details ds) {
            string sql;
            SQLiteParameter[] ps;
            if(ds.Id == -1) {
                sql = "insert into searchwords(word,crdate,count) values(@word,@crdate,@count)";
                ps = new SQLiteParameter[] {
                    new SQLiteParameter("@word",ds.Word),
                    new SQLiteParameter("@crdate",ds.CreateDate),
                    new SQLiteParameter("@count",ds.Count)
                };
            }
            else {
                sql = "update searchwords set count=@count where id=@id";
                ps = new SQLiteParameter[] {
                    new SQLiteParameter("@count",ds.Count),
                    new SQLiteParameter("@id",ds.Id)
                };
            }
            ExecuteNonQuery(sql, ps);
        }

        #region IWordfilterRule 成员

        public bool Filter(ref string word) {
            DateCheck();
            Details ds = Read(word);
            // Example: the sixth passing call stores count 6, so the seventh is rejected until the
            // row is more than six days old and deleted.
            if(ds.Count == 6) {
                return false;
            }
            ds.Count++;
            Update(ds);
            return true;
        }

        #endregion
    }
}
