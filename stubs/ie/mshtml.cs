// Stand-in for Internet Explorer's object model (the COM interop namespace mshtml), with only what
// GalviTia.IEHelper calls, over HtmlAgilityPack's parser. Layout is not rebuilt: offsetWidth comes
// from the inline width (else 150), clientWidth and clientHeight are fixed, and scripts do not run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
    }

    public interface IHTMLElement
    {
        string id { get; set; }
        string innerHTML { get; set; }
        string title { get; set; }
        IHTMLStyle style { get; }
        int offsetWidth { get; }
        object onclick { get; set; }
        object onmousedown { get; set; }
        object onmousemove { get; set; }
        object onmouseout { get; set; }
        object getAttribute(string strAttributeName, int lFlags);
        IHTMLElement appendChild(IHTMLElement newChild);
    }

    public interface IHTMLInputElement
    {
        string value { get; set; }
        bool @checked { get; set; }
    }

    public interface HTMLInputElement : IHTMLInputElement
    {
        string type { get; }
        string id { get; set; }
        string name { get; }
    }

    public interface HTMLButtonElement
    {
        string type { get; }
    }

    public interface IHTMLTextAreaElement
    {
    }

    public interface IHTMLScriptElement
    {
        string text { get; set; }
    }

    public interface HTMLFormElement
    {
        string innerHTML { get; }
        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        object item(object name, object index);
    }

    public interface IHTMLStyle
    {
        string cssText { get; set; }
        string display { get; set; }
        object top { get; set; }
        object left { get; set; }
        int pixelTop { get; set; }
        string filter { get; set; }
        object backgroundColor { get; set; }
        string padding { get; set; }
        string textAlign { get; set; }
    }

    public interface IHTMLEventObj
    {
        int clientX { get; }
        int clientY { get; }
        int keyCode { get; }
        IHTMLElement srcElement { get; }
    }

    public interface IHTMLWindow2
    {
        object onscroll { get; set; }
        IHTMLEventObj @event { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        IHTMLElementCollection all { get; }
        IHTMLElementCollection forms { get; }
        IHTMLElementCollection scripts { get; }
        IHTMLWindow2 parentWindow { get; }
        string cookie { get; set; }
        string url { get; }
        string readyState { get; }
        object onmousemove { get; set; }
        object onmouseup { get; set; }
        object onkeydown { get; set; }
        IHTMLElement createElement(string eTag);
    }

    public interface DispHTMLDocument
    {
        IHTMLElement documentElement { get; }
        IHTMLElement getElementById(string v);
        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface HTMLDocument : IHTMLDocument2, DispHTMLDocument
    {
    }

    /// <summary>The browser's side of a page: its cookies.</summary>
    interface IBrowserSite
    {
        string Cookie { get; set; }
    }

    public class HTMLDocumentClass : HTMLDocument
    {
        public const int ClientWidth = 1000, ClientHeight = 700;
        internal readonly HtmlDocument html = new HtmlDocument();
        readonly Dictionary<HtmlNode, HTMLElementClass> elements = new Dictionary<HtmlNode, HTMLElementClass>();
        readonly IBrowserSite site;
        internal readonly Window window = new Window();
        internal int scrollTop;

        static HTMLDocumentClass()
        {
            // Without this the parser closes a form at once and its fields become its siblings.
            HtmlNode.ElementsFlags.Remove("form");
        }

        internal HTMLDocumentClass(IBrowserSite site, string page, string url)
        {
            this.site = site;
            this.url = url;
            html.LoadHtml(page);
        }

        internal HTMLElementClass Wrap(HtmlNode node)
        {
            if (node == null)
                return null;
            HTMLElementClass e;
            if (!elements.TryGetValue(node, out e))
                elements[node] = e = node.Name == "script" ? new HTMLScriptElementClass(this, node) : new HTMLElementClass(this, node);
            return e;
        }

        internal IHTMLElementCollection Collect(IEnumerable<HtmlNode> nodes)
        {
            return new ElementCollection(nodes.Select(Wrap).ToList());
        }

        public IHTMLElement body { get { return Wrap(html.DocumentNode.SelectSingleNode("//body")); } }
        public IHTMLElement documentElement { get { return Wrap(html.DocumentNode.SelectSingleNode("//html")); } }
        public IHTMLElementCollection all { get { return Collect(html.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element)); } }
        public IHTMLElementCollection forms { get { return getElementsByTagName("form"); } }
        public IHTMLElementCollection scripts { get { return getElementsByTagName("script"); } }
        public IHTMLWindow2 parentWindow { get { return window; } }
        public string url { get; private set; }
        public string readyState { get { return "complete"; } }
        public object onmousemove { get; set; }
        public object onmouseup { get; set; }
        public object onkeydown { get; set; }

        public string cookie
        {
            get { return site.Cookie; }
            set { site.Cookie = value; }
        }

        public IHTMLElement createElement(string eTag)
        {
            return Wrap(html.CreateElement(eTag.ToLower()));
        }

        public IHTMLElement getElementById(string v)
        {
            return Wrap(html.DocumentNode.Descendants().FirstOrDefault(n => n.Id == v));
        }

        public IHTMLElementCollection getElementsByTagName(string v)
        {
            return Collect(html.DocumentNode.Descendants(v.ToLower()));
        }
    }

    public class HTMLElementClass : IHTMLElement, IHTMLDOMNode, HTMLInputElement, HTMLButtonElement, HTMLFormElement, IHTMLTextAreaElement
    {
        internal readonly HTMLDocumentClass document;
        internal readonly HtmlNode node;
        internal readonly Dictionary<string, object> handlers = new Dictionary<string, object>();

        internal HTMLElementClass(HTMLDocumentClass document, HtmlNode node)
        {
            this.document = document;
            this.node = node;
        }

        string Attribute(string name)
        {
            return HtmlEntity.DeEntitize(node.GetAttributeValue(name, ""));
        }

        public string id { get { return node.Id; } set { node.Id = value; } }
        public string name { get { return Attribute("name"); } }
        public string type { get { return Attribute("type"); } }
        public string title { get { return Attribute("title"); } set { node.SetAttributeValue("title", value); } }
        public string value { get { return Attribute("value"); } set { node.SetAttributeValue("value", value); } }
        public string innerHTML { get { return node.InnerHtml; } set { node.InnerHtml = value; } }
        public IHTMLStyle style { get { return new Style(node); } }

        public bool @checked
        {
            get { return node.Attributes.Contains("checked"); }
            set
            {
                if (!value)
                    node.Attributes.Remove("checked");
                else
                    node.SetAttributeValue("checked", "checked");
            }
        }

        public int offsetWidth
        {
            get
            {
                string width = new Style(node).Get("width").Replace("px", "");
                int w;
                return int.TryParse(width, out w) ? w : 150;
            }
        }

        public object onclick { get { return On("click"); } set { handlers["click"] = value; } }
        public object onmousedown { get { return On("mousedown"); } set { handlers["mousedown"] = value; } }
        public object onmousemove { get { return On("mousemove"); } set { handlers["mousemove"] = value; } }
        public object onmouseout { get { return On("mouseout"); } set { handlers["mouseout"] = value; } }

        internal object On(string type)
        {
            object handler;
            handlers.TryGetValue(type, out handler);
            return handler;
        }

        public object getAttribute(string strAttributeName, int lFlags)
        {
            switch (strAttributeName)
            {
                case "scrollTop": return document.scrollTop;
                case "clientWidth": return HTMLDocumentClass.ClientWidth;
                case "clientHeight": return HTMLDocumentClass.ClientHeight;
            }
            return node.Attributes.Contains(strAttributeName) ? Attribute(strAttributeName) : null;
        }

        public IHTMLElementCollection getElementsByTagName(string v)
        {
            return document.Collect(node.Descendants(v.ToLower()));
        }

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            HtmlNode child = ((HTMLElementClass)newChild).node;
            if (child.ParentNode != null)
                child.Remove();
            node.AppendChild(child);
            return newChild;
        }

        public IHTMLElement appendChild(IHTMLElement newChild)
        {
            return (IHTMLElement)appendChild((IHTMLDOMNode)newChild);
        }

        public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
        {
            node.RemoveChild(((HTMLElementClass)oldChild).node);
            return oldChild;
        }
    }

    public class HTMLScriptElementClass : HTMLElementClass, IHTMLScriptElement
    {
        internal HTMLScriptElementClass(HTMLDocumentClass document, HtmlNode node) : base(document, node)
        {
        }

        public string src { get { return node.GetAttributeValue("src", ""); } }
        public string text { get { return node.InnerHtml; } set { node.InnerHtml = value; } }
    }

    class ElementCollection : IHTMLElementCollection
    {
        readonly List<HTMLElementClass> items;

        public ElementCollection(List<HTMLElementClass> items)
        {
            this.items = items;
        }

        public object item(object name, object index)
        {
            return items.Where(e => e.id == (string)name || e.name == (string)name).Skip(Convert.ToInt32(index)).FirstOrDefault();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    // The inline style attribute, read and written one property at a time.
    class Style : IHTMLStyle
    {
        readonly HtmlNode node;

        public Style(HtmlNode node)
        {
            this.node = node;
        }

        List<KeyValuePair<string, string>> Properties()
        {
            return node.GetAttributeValue("style", "").Split(';').Select(p => p.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                .Select(p => new KeyValuePair<string, string>(p[0].Trim().ToLower(), p[1].Trim())).ToList();
        }

        internal string Get(string name)
        {
            return Properties().Where(p => p.Key == name).Select(p => p.Value).LastOrDefault() ?? "";
        }

        void Set(string name, object value)
        {
            List<KeyValuePair<string, string>> properties = Properties();
            properties.RemoveAll(p => p.Key == name);
            properties.Add(new KeyValuePair<string, string>(name, Convert.ToString(value)));
            cssText = string.Join(";", properties.Select(p => p.Key + ":" + p.Value));
        }

        public string cssText { get { return node.GetAttributeValue("style", ""); } set { node.SetAttributeValue("style", value); } }
        public string display { get { return Get("display"); } set { Set("display", value); } }
        public object top { get { return Get("top"); } set { Set("top", value); } }
        public object left { get { return Get("left"); } set { Set("left", value); } }
        public string filter { get { return Get("filter"); } set { Set("filter", value); } }
        public object backgroundColor { get { return Get("background-color"); } set { Set("background-color", value); } }
        public string padding { get { return Get("padding"); } set { Set("padding", value); } }
        public string textAlign { get { return Get("text-align"); } set { Set("text-align", value); } }

        public int pixelTop
        {
            get
            {
                int top;
                int.TryParse(Get("top").Replace("px", ""), out top);
                return top;
            }
            set { Set("top", value + "px"); }
        }
    }

    class Window : IHTMLWindow2
    {
        public object onscroll { get; set; }
        public IHTMLEventObj @event { get; internal set; }
    }

    class EventObj : IHTMLEventObj
    {
        public int clientX { get; set; }
        public int clientY { get; set; }
        public int keyCode { get; set; }
        public IHTMLElement srcElement { get; set; }
    }
}
