// Stand-in for Internet Explorer's browser object (the COM interop namespace SHDocVw), with the
// browser's own part in plain form: it opens HTML files, keeps cookies from page to page, and calls
// a page's event handlers as IE does, through their [DispId(0)] method with parentWindow.event set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using mshtml;

namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

    public class WebBrowser : IBrowserSite
    {
        readonly Dictionary<string, string> cookies = new Dictionary<string, string>();
        HTMLDocumentClass document;

        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

        public object Document { get { return document; } }

        // Only "name=value" counts; expiry and path are left to the real browser.
        string IBrowserSite.Cookie
        {
            get { return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)); }
            set
            {
                string[] pair = value.Split(';')[0].Split(new[] { '=' }, 2);
                cookies[pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : "";
            }
        }

        public void Navigate(string file)
        {
            object url = file, none = null;
            bool cancel = false;
            if (BeforeNavigate2 != null)
                BeforeNavigate2(this, ref url, ref none, ref none, ref none, ref none, ref cancel);
            if (cancel)
                return;
            document = new HTMLDocumentClass(this, File.ReadAllText(file), file);
            if (DocumentComplete != null)
                DocumentComplete(this, ref url);
        }

        /// <summary>An element by id, or by "id/n/m": the id's n-th child element, then its m-th.</summary>
        public IHTMLElement Element(string path)
        {
            string[] steps = path.Split('/');
            HTMLElementClass element = (HTMLElementClass)document.getElementById(steps[0]);
            foreach (string step in steps.Skip(1))
                element = element == null ? null : document.Wrap(element.node.ChildNodes.Where(n => n.NodeType == HtmlAgilityPack.HtmlNodeType.Element).ElementAtOrDefault(int.Parse(step)));
            if (element == null)
                throw new ArgumentException("no element " + path);
            return element;
        }

        /// <summary>
        /// Raises a mouse or key event ("click", "mousedown", "mousemove", "mouseup", "mouseout",
        /// "keydown") on an element; it bubbles through the element's ancestors to the document.
        /// </summary>
        public void Fire(string type, IHTMLElement target, int x = 0, int y = 0, int keyCode = 0)
        {
            HTMLElementClass element = (HTMLElementClass)target;
            if (type == "click" && element.type == "radio")
            {
                foreach (HTMLElementClass radio in document.getElementsByTagName("input"))
                    if (radio.name == element.name)
                        radio.@checked = radio == element;
            }
            List<object> handlers = new List<object>();
            for (HtmlAgilityPack.HtmlNode node = element.node; node != null; node = node.ParentNode)
                handlers.Add(document.Wrap(node).On(type));
            PropertyInfo onDocument = typeof(HTMLDocumentClass).GetProperty("on" + type);
            handlers.Add(onDocument == null ? null : onDocument.GetValue(document));
            document.window.@event = new EventObj { clientX = x, clientY = y, keyCode = keyCode, srcElement = target };
            foreach (object handler in handlers)
                Call(handler);
        }

        public void Scroll(int top)
        {
            document.scrollTop = top;
            document.window.@event = new EventObj();
            Call(document.window.onscroll);
        }

        static void Call(object handler)
        {
            if (handler == null)
                return;
            MethodInfo method = handler.GetType().GetMethods().First(m => m.GetCustomAttributes(typeof(DispIdAttribute), true).Any(a => ((DispIdAttribute)a).Value == 0));
            method.Invoke(handler, null);
        }
    }
}
