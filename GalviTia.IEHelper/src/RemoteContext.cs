using GalviTia.Remoting;
using System.Diagnostics;
using Microsoft.Win32;

namespace GalviTia.IEHelper
{
    public class RemoteContext
    {
        private static readonly RemoteContext context = new RemoteContext();
        public static RemoteContext Current
        {
            get
            {
                return context;
            }
        }

        private RemoteContext()
        {
            try
            {
                Client.Register(string.Format("tcp://localhost:{0}", Port));
                Process[] procs = Process.GetProcessesByName("rewd");
                if (procs.Length == 0)
                {
                    Process proc = new Process();
                    proc.StartInfo.FileName = DocHelper.BasePath + @"/" + "rewd.exe";
                    proc.Start();
                }
            }
            catch
            {
            }
        }

        static int port = 0;
        public static int Port
        {
            get
            {
                if (port == 0)
                {
                    try
                    {
                        string keyName = @"SOFTWARE\GalviTia";
                        RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                        port = (int)regKey.GetValue("Port");
                        regKey.Close();
                    }
                    catch
                    {
                        port = 3344;
                    }
                }
                return port;
            }
        }

        public void SendMessage(int msgId, object args)
        {
            try
            {
                Invoke("SendMessage", msgId, args);
            }
            catch
            {
            }
        }

        public object[] RefWords(string word, bool search)
        {
            try
            {
                return Invoke("RefWords", word, search) as object[];
            }
            catch
            {
                return new object[] { word, new string[0] };
            }
        }
        public string GetNotice()
        {
            try
            {
                return Invoke("GetNotice").ToString();
            }
            catch
            {
                return "";
            }
        }

        public void DocAnalyze(string doc)
        {
            try
            {
                Invoke("DocAnalyze", doc);
            }
            catch
            {
            }
        }

        public string Language(string key)
        {
            try
            {
                return Invoke("Language", key).ToString();
            }
            catch
            {
                return key;
            }
        }

        public object[] GetOrder(string word)
        {
            try
            {
                return Invoke("GetOrder", word) as object[];
            }
            catch
            {
                return new object[] { "", new string[0] };
            }
        }

        public bool Privacyed()
        {
            try
            {
                return (bool)Invoke("Privacyed");
            }
            catch
            {
                return false;
            }
        }

        public void SetPrivacy(string hour)
        {
            try
            {
                Invoke("SetPrivacy", hour);
            }
            catch
            {
            }
        }

        private object Invoke(string method, params object[] args)
        {
            //出错时由调用者给出各自的默认值
            return Client.Invoke("GalviTia.Data.Diplomat,GalviTia.Data", method, args);
        }
    }
}
