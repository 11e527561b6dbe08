/*
 * Reads and writes key/value rows in the settings table and resolves the service URLs used
 * elsewhere. GetValue keeps a static cache of values by key, and Set updates the row and drops its
 * cache entry. Each URL property tries a culture-specific key before the shared ot_ key. A
 * separate static pair holds a privacy period counted in hours from the moment it was set.
 */
using System;
using System.Collections;
using System.Data.SQLite;

namespace GalviTia.Data {
    public class Settings : Database {
        internal class Details {
            private int id;
            private string key;
            private string val;
            private DateTime lastDate;

            public int Id {
                get { return id; }
                set { id = value; }
            }

            public string Key {
                get { return key; }
                set { key = value; }
            }

            public string Value {
                get { return val; }
                set { val = value; }
            }

            public DateTime LastDate {
                get { return lastDate; }
                set { lastDate = value; }
            }
        }

        private static int privacyHour = 0;
        private static DateTime privacyStartTime = DateTime.Now;

        /// <summary>
        /// With privacyHour 0 the end time equals the start, so privacy is off until SetPrivacy is
        /// called; SetPrivacy(3) at 10:00 keeps it on until 13:00.
        /// </summary>
        public static bool Privacyed {
            get {
                return DateTime.Now < privacyStartTime.AddHours(privacyHour);
            }
        }

        public static void SetPrivacy(int hour) {
            privacyHour = hour;
            privacyStartTime = DateTime.Now;
        }

        /// <summary>
        /// Static, so every Settings instance and GetValue share it; its keys are case-sensitive.
        /// </summary>
        private static Hashtable cache = new Hashtable();

        public string Get(string key) {
            return Read(key).Value;
        }

        public void Set(string key, object value) {
            // Updates only: a key without a row stays missing, and no error is raised.
            string updateSql = "update settings set value=@value,lastdate=@lastdate where key=@key";
            SQLiteParameter[] ps = new SQLiteParameter[] {
                new SQLiteParameter("@value",value),
                new SQLiteParameter("@lastdate",DateTime.Now),
                new SQLiteParameter("@key",key)
            };
            ExecuteNonQuery(updateSql, ps);
            // Dropping the cached value makes the next GetValue read the new one from the
            // database.
            if(cache.ContainsKey(key)) {
                cache.Remove(key);
            }
        }

        internal Details Read(string key) {
            string sql = "select * from settings where key=@key";
            SQLiteParameter[] ps = new SQLiteParameter[] { 
                new SQLiteParameter("@key", key)
            };
            SQLiteDataReader reader;
            ExecuteQuery(sql, ps, out reader);
            Details de = new Details();
            // A missing key returns a Details whose Value is null.
            if(reader.Read()) {
                de.Id = int.Parse(reader["id"].ToString());
                de.Key = reader["key"].ToString();
                de.Value = reader["value"].ToString();
                de.LastDate = DateTime.Parse(reader["lastdate"].ToString());
            }
            CloseConnection();
            return de;
        }

        public static string GetValue(string key) {
            object a = cache[key];
            if(a == null) {
                string value = new Settings().Get(key);
                if(string.IsNullOrEmpty(value)) {
                    // An empty or missing ot_ key falls back to a built-in default address.
                    if(key.StartsWith("ot_")) {
                        value = "http://www.wordsite.example/";
                    }
                }
                // A null value is stored as null, which reads as a miss, so that key goes back to
                // the database on the next call.
                cache[key] = value;
                return value;
            }
            return a.ToString();
        }

        public static string WebUrl {
            get {
                // For a culture key K this reads "K_weburl" and, if that is empty, "ot_weburl",
                // whose own fallback keeps the result non-empty. The properties below follow the
                // same pattern.
                string key = ResourceHelper.OSCultureKey + "_weburl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_weburl");
                }
                return value;
            }
        }

        public static string ForthUrl {
            get {
                string key = ResourceHelper.OSCultureKey + "_forthurl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_forthurl");
                }
                return value;
            }
        }

        public static string SupeUrl {
            get {
                string key = ResourceHelper.OSCultureKey + "_supeurl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_supeurl");
                }
                return value;
            }
        }

        public static string ForeignUrl {
            get {
                string key = ResourceHelper.OSCultureKey + "_foreignurl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_foreignurl");
                }
                return value;
            }
        }

        public static string OrderUrl {
            get {
                string key = ResourceHelper.OSCultureKey + "_orderurl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_orderurl");
                }
                return value;
            }
        }

        public static string UpdateUrl {
            get {
                string key = ResourceHelper.OSCultureKey + "_updateurl";
                string value = GetValue(key);
                if(string.IsNullOrEmpty(value)) {
                    value = GetValue("ot_updateurl");
                }
                return value;
            }
        }
    }
}
