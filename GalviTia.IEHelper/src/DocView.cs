using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SHDocVw;
using mshtml;
using System.Web;
using Microsoft.Win32;

namespace GalviTia.IEHelper
{
    [ComVisible(true), Guid("D37E4F96-0359-4114-AE31-2CF11C9402C0"), ClassInterface(ClassInterfaceType.None)]
    public partial class DocView : IObjectWithSite
    {
        public static string BHOKEYNAME = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects";

        public event HTMLEvent BeforeNavigate;

        public event HTMLEvent MouseOver;

        public event HTMLEvent MouseUp;

        public event HTMLEvent Scroll;

        public event HTMLEvent KeyDown;

        protected void OnBeforeNavigate()
        {
            if (BeforeNavigate != null)
            {
                BeforeNavigate(null);
            }
        }

        protected void OnMouseOver(IHTMLEventObj e)
        {
            if (MouseOver != null)
            {
                MouseOver(e);
            }
        }

        protected void OnMouseUp(IHTMLEventObj e)
        {
            if (MouseUp != null)
            {
                MouseUp(e);
            }
        }

        protected void OnScroll(IHTMLEventObj e)
        {
            if (Scroll != null)
            {
                Scroll(e);
            }
        }

        protected void OnKeyDown(IHTMLEventObj e)
        {
            if (KeyDown != null)
            {
                KeyDown(e);
            }
        }

        private SHDocVw.WebBrowser webBrowser;
        internal string searchWord;
        private HTMLDocument document;
        private RemoteContext remote;

        public RemoteContext Remote
        {
            get { return remote; }
        }

        public HTMLDocument Document
        {
            get { return document; }
        }

        private void InitDialog(HTMLInputElement[] inputs)
        {
            SearchDialog dialog = new SearchDialog(this, inputs);
            dialog.Name = "searchdialog";
            dialog.Width = 1000;
            dialog.Height = 128;
            dialog.Render();
        }

        private bool IsSearch(out HTMLInputElement[] inputs)
        {
            int score = 0;
            // 计算all有多少talbe，表单内容，如果大于xxx个字符的就直接认为有表格
            List<HTMLInputElement> its = new List<HTMLInputElement>();
            foreach (HTMLFormElement f in document.forms)
            {
                if (f.innerHTML.Length > 6000)//做个大概判断
                {
                    HTMLInputElement myInput = null;
                    foreach (HTMLInputElement i in f.getElementsByTagName("INPUT"))
                    {
                        if (i.type.ToLower() == "text" || i.type.ToLower() == "")
                        {
                            if ((i as IHTMLElement).offsetWidth > 300)
                            {
                                if (myInput != null)//存在多个时不支持，直接退出
                                {
                                    myInput = null;
                                    break;
                                }
                                if (string.IsNullOrEmpty(i.id)) i.id = i.name;
                                myInput = i;
                            }
                        }
                        else if (i.type.ToLower() == "submit")
                        {
                            score++;
                        }
                        else if (i.type.ToLower() == "password")//含有password的form不能要，强制退出
                        {
                            myInput = null;
                            break;
                        }
                    }

                    if (myInput != null)//条件是只有一个文本框
                    {
                        its.Add(myInput);
                        score += 50;
                    }
                    foreach (HTMLButtonElement i in f.getElementsByTagName("BUTTON"))
                    {
                        if (i.type.ToLower() == "submit")
                        {
                            score++;
                        }
                    }
                    foreach (IHTMLTextAreaElement i in f.getElementsByTagName("textarea"))//多行文本的form暂不处理
                    {
                        score -= 50;
                    }
                }
            }
            inputs = its.ToArray();
            return score > 50;
        }

        [ComRegisterFunction]
        public static void RegisterBHO(Type type)
        {

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHOKEYNAME, true);



            if (registryKey == null)

                registryKey = Registry.LocalMachine.CreateSubKey(BHOKEYNAME);



            string guid = type.GUID.ToString("B");



            RegistryKey ourKey = registryKey.OpenSubKey(guid, true);



            if (ourKey == null)

                ourKey = registryKey.CreateSubKey(guid);



            try
            {
                ourKey.SetValue("Alright", 1);

                ourKey.SetValue("NoExplorer", 1);
            }
            finally
            {
                registryKey.Close();

                ourKey.Close();
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterBHO(Type type)
        {

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(BHOKEYNAME, true);



            string guid = type.GUID.ToString("B");
            if (registryKey != null)
            {
                registryKey.DeleteSubKey(guid, false);
                registryKey.Close();
            }
        }

        public int GetSite(ref Guid guid, out IntPtr ppvSite)
        {
            IntPtr punk = Marshal.GetIUnknownForObject(webBrowser);
            int hr = Marshal.QueryInterface(punk, ref guid, out ppvSite);
            Marshal.Release(punk);
            return hr;
        }

        public string ReadCookie(string name)
        {
            string cookieValue = "";
            try
            {
                string searchName = "; " + name + "=";
                string cookie = "; " + document.cookie;

                if (document.cookie.Length > 0)
                {
                    int anchor1 = cookie.IndexOf(searchName);

                    if (anchor1 != -1)
                    {
                        anchor1 += searchName.Length;

                        int anchor2 = cookie.IndexOf(";", anchor1);

                        if (anchor2 == -1) anchor2 = cookie.Length;

                        anchor2 -= anchor1;
                        cookieValue = HttpUtility.UrlDecode(cookie.Substring(anchor1, anchor2));
                    }
                }
            }
            catch
            {
            }
            return cookieValue;
        }

        public void WriteCookie(string name, string value, int hours)
        {
            string expire = "";
            DateTime dt = DateTime.UtcNow;
            dt = dt.AddHours(hours);
            expire = dt.ToString("r");
            expire = "; expires=" + expire;
            document.cookie = name + "=" + HttpUtility.UrlEncode(value) + expire + "; path=/;";
        }

        /// <summary>
        /// 文档完成后
        /// </summary>
        /// <param name="pDisp"></param>
        /// <param name="URL"></param>
        public void OnDocumentComplete(object pDisp, ref object URL)
        {
            this.document = (HTMLDocument)webBrowser.Document;
            if (this.document.readyState == "complete")
            {
                try
                {
                    if (IsDalvador()) return;

                    HTMLInputElement[] inputs;
                    if (!Remote.Privacyed() && IsSearch(out inputs))
                    {
                        InitDialog(inputs);//显示对话框                                                                
                        HtmlEventHandler h1 = new HtmlEventHandler(document);
                        h1.HTMLEventHandler += new HTMLEvent(doc_onmouseover);
                        ((IHTMLDocument2)document).onmousemove = h1;
                        HtmlEventHandler h2 = new HtmlEventHandler(document);
                        h2.HTMLEventHandler += new HTMLEvent(doc_onmouseup);
                        ((IHTMLDocument2)document).onmouseup = h2;
                        HtmlEventHandler h3 = new HtmlEventHandler(document);
                        h3.HTMLEventHandler += new HTMLEvent(doc_onkeydown);
                        ((IHTMLDocument2)document).onkeydown = h3;
                        HtmlEventHandler h4 = new HtmlEventHandler(document);
                        h4.HTMLEventHandler += new HTMLEvent(win_onscroll);
                        document.parentWindow.onscroll = h4;
                    }
                    if (GetMeta("author") == "dalvador.com")
                    {
                        Remote.DocAnalyze(document.body.innerHTML);
                    }
                }
                catch
                {
                }
            }
        }
        private void doc_onmouseup(IHTMLEventObj pEvtObj)
        {
            OnMouseUp(pEvtObj);
        }

        private void doc_onmouseover(IHTMLEventObj pEvtObj)
        {
            OnMouseOver(pEvtObj);
        }

        private void doc_onkeydown(IHTMLEventObj pEvtObj)
        {
            OnKeyDown(pEvtObj);
        }

        private void win_onscroll(IHTMLEventObj pEvtObj)
        {
            OnScroll(pEvtObj);
        }

        private bool IsDalvador()
        {
            try
            {
                bool b1 = document.url.ToLower().Contains(".dalvador.com");
                if (!b1)
                {
                    foreach (HTMLScriptElementClass script in document.scripts)
                    {
                        if (!string.IsNullOrEmpty(script.src))
                        {
                            if (script.src.ToLower().Contains(".dalvador.com/"))
                                return true;
                        }
                    }
                }
                return b1;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string GetMeta(string name)
        {
            IHTMLElementCollection ecol = document.getElementsByTagName("META");

            foreach (IHTMLElement ele in ecol)
            {
                object o = ele.getAttribute("name", 0);
                if (o != null && o.ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    object o2 = ele.getAttribute("content", 0);
                    return o2 == null ? "" : o2.ToString();
                }
            }
            return "";
        }

        public void OnBeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            this.document = (HTMLDocument)webBrowser.Document;
            this.OnBeforeNavigate();
        }                
    }
}
