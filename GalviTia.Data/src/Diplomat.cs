/*
 * Answers word-lookup requests by calling remote web services, rewriting the lines they return and
 * caching results in AppData. RefWords and GetNotice check the cache first and store what they
 * fetch. GetOrder always calls its service and orders the lines by the local counts kept by
 * ForeignWord. The other members pass straight through to Settings, ResourceHelper, ForeignWord
 * and AppMessage.
 */
using System;
using GalviTia.Remoting;

namespace GalviTia.Data {
    public class Diplomat {
        /// <returns>Object数组，第一个为字符串为URL，后面为字符串数组</returns>
        public object[] RefWords(string word, bool search) {
            // A search is recorded only while privacy mode is off; the cache lookup below runs
            // either way.
            if(search && !Privacyed()) {
                new SearchLine().Append(word);
            }
            // The cache key joins the word and the flag, for example "apple-True", so search and
            // non-search results are kept apart.
            object[] objs = AppData.Get(word + "-" + search) as object[];
            if(objs == null) {
                string[] result = null;
                WebServiceProxy wsp = null;
                if(search) {
                    wsp = WebServiceProxy.ServiceInstance(Settings.SupeUrl);
                }
                else {
                    wsp = WebServiceProxy.ServiceInstance(Settings.ForthUrl);
                }
                // The reply's first element is a path appended to WebUrl; each later element is a
                // line whose '|' separators are rewritten below.
                result = wsp.Invoke("RefWords", new object[] { ResourceHelper.OSCultureKey, word, 17, search }) as string[];
                string[] strs = new string[0];
                if(result.Length > 1) {
                    strs = new string[result.Length - 1];
                    for(int i = 1; i < result.Length; i++) {
                        string x = result[i];
                        if(search) {
                            // A search line ending in '/' or '|' gets '#' after every '|'; any
                            // other gets WebUrl after every '|', so "cat|dict/cat" becomes "cat|"
                            // + WebUrl + "dict/cat". Non-search lines are kept as received.
                            if(x.EndsWith("/") || x.EndsWith("|")) {
                                x = x.Replace("|", "|#");
                            }
                            else {
                                x = x.Replace("|", "|" + Settings.WebUrl);
                            }
                        }
                        strs[i - 1] = x;
                    }
                }
                // An empty reply gives "#" and no lines; the pair is cached for 30 idle minutes.
                string url = (result.Length > 0 ? Settings.WebUrl + result[0] : "#");
                objs = new object[] { url, strs };
                AppData.Set(word + "-" + search, objs, 30);
            }
            return objs;
        }

        /// <summary>
        /// 公告
        /// </summary>
        public string GetNotice() {
            object a = AppData.Get("Notice");
            if(a == null) {
                WebServiceProxy wsp = WebServiceProxy.ServiceInstance(Settings.WebUrl);
                string[] nis = wsp.Invoke("GetNotice", new object[] { ResourceHelper.OSCultureKey, 1 }) as string[];
                // A notice is cached for 1440 idle minutes (one day). An empty reply is not
                // cached, so the next call asks the service again.
                if(nis.Length > 0) {
                    a = nis[0];
                    AppData.Set("Notice", a, 60 * 24);
                }
                else
                    return "没有公告";
            }
            return a.ToString();
        }
        /// <summary>
        /// 翻词联想（词组）
        /// </summary>
        public object[] GetOrder(string word) {
            WebServiceProxy wsp = WebServiceProxy.ServiceInstance(Settings.OrderUrl);
            string[] result = wsp.Invoke("RefWords", new object[] { ResourceHelper.OSCultureKey, word, 1000, true }) as string[];
            // A reply with only one element is treated as empty and its path is dropped. Unlike
            // RefWords, every line is rewritten here.
            if(result.Length > 1) {
                string[] strs = new string[result.Length - 1];
                for(int i = 1; i < result.Length; i++) {
                    if(result[i].EndsWith("/") || result[i].EndsWith("|")) {
                        strs[i - 1] = result[i].Replace("|", "|#");
                    }
                    else {
                        strs[i - 1] = result[i].Replace("|", "|" + Settings.WebUrl);
                    }
                }
                string url = Settings.WebUrl + result[0];
                // Lines are ordered by the stored count of their first '|' part, highest first.
                new ForeignWord().Sort(ref strs);
                return new object[] { url, strs };
            }
            return new object[] { "#", new string[0] };
        }

        public string Language(string key) {
            return ResourceHelper.GetString(key);
        }

        public void DocAnalyze(string doc) {
            try {
                new ForeignWord().AddWordsFromDoc(doc);
            }
            catch(Exception ex) {
                ex.ToString();
            }
        }

        public bool Privacyed() {
            return Settings.Privacyed;
        }

        public void SetPrivacy(string value) {
            try {
                // Non-numeric or non-positive values are ignored and leave the privacy period
                // unchanged.
                int v = int.Parse(value);
                if(v > 0) {
                    Settings.SetPrivacy(v);
                }
            }
            catch {
            }
        }

        public void SendMessage(int msgId, object args) {
            AppMessage.Current.OnMessaging(msgId, args);
        }
    }
}
