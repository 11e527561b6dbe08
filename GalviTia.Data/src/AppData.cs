/*
 * Keeps a process-wide in-memory cache of objects, keyed by lower-cased string. Each entry expires
 * after its own number of minutes without a read or write. Get refreshes an entry's timestamp, Set
 * replaces the entry, and a timer sweep removes entries that have been idle longer than their
 * limit.
 */
using System;
using System.Collections;
using System.Threading;

namespace GalviTia.Data {
    public delegate object CacheCallback();

    public class AppData {
        #region datacontainer

        private class DataItem {
            public DateTime LastTime = DateTime.Now;
            public int Minute;
            public object Value;

            public DataItem(object value, int minute) {
                Minute = minute;
                Value = value;
            }
        }

        #endregion

        private static Hashtable data = new Hashtable();

        /// <summary>
        /// Fires every 300000 ms (five minutes), so an expired entry can stay up to five more
        /// minutes before a sweep removes it.
        /// </summary>
        private static Timer timer = new Timer(call_back, null, 300000, 300000);

        public static object Get(string key) {
            DataItem item = data[key.ToLower()] as DataItem;
            if(item != null) {
                item.LastTime = DateTime.Now;
                return item.Value;
            }
            return null;
        }

        /// <summary>
        /// On a miss the callback builds the value, which is then stored for 12 idle minutes.
        /// </summary>
        public static object Get(string key, CacheCallback instance) {
            DataItem item = data[key.ToLower()] as DataItem;
            if(item != null) {
                item.LastTime = DateTime.Now;
                return item.Value;
            }
            object value = instance();
            Set(key, value, 12);
            return value;
        }

        public static void Set(string key, object value, int minute) {
            DataItem item = new DataItem(value, minute);
            lock(data) {
                data[key.ToLower()] = item;
            }
        }

        private static void call_back(object state) {
            // Stops the timer so a slow sweep cannot overlap the next tick; the timer is restarted
            // after the sweep.
            timer.Change(-1, -1);
            ArrayList lines = new ArrayList();
            DataItem item;
            lock(data) {
                foreach(string key in data.Keys) {
                    item = data[key] as DataItem;
                    // Example: an entry with Minute 30 last read at 10:20 is dropped at the first
                    // sweep after 10:50.
                    if(item.LastTime.AddMinutes(item.Minute) < DateTime.Now) {
                        lines.Add(key);
                    }
                }
                // Keys are collected first and removed after the loop, because a Hashtable cannot
                // be changed while it is being enumerated.
                foreach(string key in lines) {
                    data.Remove(key);
                }
            }
            timer.Change(300000, 300000);
        }
    }
}
