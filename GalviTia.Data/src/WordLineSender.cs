using System.Collections.Generic;
using System.Threading;
using GalviTia.Remoting;

namespace GalviTia.Data {
    /// <summary>
    /// 定时把搜索行过滤后发送到网站
    /// </summary>
    public class WordLineSender {
        private static WordLineSender instance = new WordLineSender();

        public static WordLineSender Instance {
            get { return instance; }
        }

        private const int period = 60000;

        private Timer timer;

        private WordLineSender() {
            timer = new Timer(call_back, null, -1, -1);
        }

        public void Start(int dueTime) {
            timer.Change(dueTime, period);
        }

        private void call_back(object state) {
            timer.Change(-1, -1);
            try {
                string line = SearchLine.Take();
                if(line != null) {
                    Send(line);
                }
            }
            catch {
            }
            timer.Change(period, period);
        }

        private void Send(string line) {
            IWordfilterRule[] rules = new IWordfilterRule[] { new IgnoreWord(), new SearchWord() };
            List<string> words = new List<string>();
            foreach(string w in line.Split('|')) {
                string word = w;
                bool keep = true;
                foreach(IWordfilterRule rule in rules) {
                    if(!rule.Filter(ref word)) {
                        keep = false;
                        break;
                    }
                }
                if(keep) {
                    words.Add(word);
                }
            }
            if(words.Count < 2) {
                return;
            }
            line = string.Join("|", words.ToArray());
            WordLine wordLine = new WordLine();
            if(wordLine.Filter(ref line)) {
                WebServiceProxy wsp = WebServiceProxy.ServiceInstance(Settings.ForeignUrl);
                wsp.Invoke("AddWordLine", new object[] { ResourceHelper.OSCultureKey, line });
                wordLine.Commit();
            }
        }
    }
}
