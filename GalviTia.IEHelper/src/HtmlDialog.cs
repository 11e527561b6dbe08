/*
 * Draws a dialog box as an absolutely positioned div with a title bar, a close button and a body,
 * and lets the user drag it by the title. Render builds the elements and hooks DocView's mouse and
 * scroll events. Show then attaches the div to the page body, and Close removes it. Drag state is
 * set on title mousedown, applied on the document's mouseover, and saved to a cookie on mouseup.
 * SetLocation reads a cookie under Name on the next Render. Subclasses fill the body by overriding
 * RenderBody.
 */
using System;
using mshtml;
namespace GalviTia.IEHelper
{
    public class HtmlDialog:IDisposable
    {
        protected DocView docView;
        protected HTMLDocument document;
        protected IHTMLElement dlgObj = null;
        protected IHTMLElement dlgTitle = null;
        protected IHTMLElement dlgBody = null;
        protected bool appended = false;
        protected bool selected = false;
        /// <summary>
        /// Shared by all dialogs. Each constructor raises it by 2, so a newer dialog stacks above
        /// older ones and leaves the value just below free for ModalDialog's mask.
        /// </summary>
        protected static int zIndex = 2000;
        /// <summary>
        /// Mouse position and box position taken at mousedown; all are zero while no drag is in
        /// progress.
        /// </summary>
        private int moveX = 0, moveY = 0, moveTop = 0, moveLeft = 0;
        private int width=500;
        private int height=200;
        /// <summary>
        /// Scroll offset already applied by win_onscroll. It starts at 0, so the first scroll moves
        /// the box by the whole scrollTop.
        /// </summary>
        private int box_y;
        /// <summary>
        ///  窗体宽度
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// 窗体高度
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        /// <summary>
        /// 窗体标题
        /// </summary>
        public string Title
        {
            get {
                return title;
            }
            set { title = value; }
        }
        private string title="";
        private string name;
        /// <summary>
        /// 窗体名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// -1 means unset; SetLocation replaces any negative value with a computed default.
        /// </summary>
        private int left = -1;
        /// <summary>
        /// 窗体左侧位置
        /// </summary>
        public int Left
        {
            get { return left; }
            set { left = value; }
        }
        private int top = -1;
        /// <summary>
        /// 窗体顶部位置
        /// </summary>
        public int Top
        {
            get { return top; }
            set { top = value; }
        }
        /// <summary>
        /// 窗体透明度
        /// </summary>
        private int alpha=75;
        /// <summary>
        /// Used as alpha(opacity=...) at render and on mouseout, where 0 to 100 runs from invisible
        /// to opaque. Moving the mouse over the box sets it to 100.
        /// </summary>
        public int Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }
        private bool allowMove = true;
        /// <summary>
        /// 是否允许拖动窗体
        /// </summary>
        public bool AllowMove
        {
        	get { return allowMove; }
        	set { allowMove = value; }
        }
        public HtmlDialog(DocView doc)
        {
            docView = doc;
            document = doc.Document;
            // The first dialog raises zIndex to 2002 and is named "dlg2002". The name also serves
            // as the element id and the default cookie name.
            zIndex += 2;
            this.name = "dlg"+zIndex; 
        }
        protected void title_onmousedown(IHTMLEventObj pEvtObj)
        {
            try
            {
                selected = true;
                this.moveX = pEvtObj.clientX;
                this.moveY = pEvtObj.clientY;
                // Parses style values such as "120px" to 120. If parsing fails, the exception is
                // swallowed.
                this.moveTop = int.Parse(dlgObj.style.top.ToString().Replace("px", ""));
                this.moveLeft = int.Parse(dlgObj.style.left.ToString().Replace("px", ""));
            }
            catch
            { }
        }
        protected virtual string GetCookieName()
        {
            return name;
        }
        protected virtual void doc_onmouseup(IHTMLEventObj pEvtObj)
        {
            if (selected)
            {
                // 写cookie保存定位跨窗体显示
                docView.WriteCookie(this.GetCookieName(), (dlgObj.style.left + "," + dlgObj.style.top).Replace("px",""), 24 * 365);
            }
            // Clearing the drag state here makes later mouseover events leave the box alone.
            selected = false;
            this.moveX = 0;
            this.moveY = 0;
            this.moveTop = 0;
            this.moveLeft = 0;
        }
        protected virtual void doc_onmouseover(IHTMLEventObj pEvtObj)
        {
            if (selected)
            {
                // The new position is the start position plus the mouse offset since mousedown.
                // Box left 100, mousedown at clientX 150, now at 180 gives left 130.
                int _moveLeft = this.moveLeft + pEvtObj.clientX - this.moveX;
                int _moveTop = this.moveTop + pEvtObj.clientY - this.moveY;
               dlgObj.style.left =_moveLeft + "px";
                dlgObj.style.top = _moveTop + "px";
            }
        }
        protected virtual void win_onscroll(IHTMLEventObj pEvtObj)
        {
            // Shifts the box by the change in scrollTop since the last call, so it keeps its place
            // in the viewport. A scroll from 0 to 300 moves it down 300; a scroll back to 100
            // moves it up 200.
            int scrollTop =(int)((mshtml.DispHTMLDocument)document).documentElement.getAttribute("scrollTop",0);
            int gapY = scrollTop - box_y;
            dlgObj.style.pixelTop += gapY;
            box_y += gapY;
        }
        void obj_onclosed(IHTMLEventObj e)
        {
            this.Close();
        }
        void obj_onmouseover(IHTMLEventObj e)
        {
            // Attached to onmousemove, so the box turns opaque while the pointer moves over it;
            // mouseout restores Alpha.
            dlgObj.style.filter = "alpha(opacity=100)";
        }
        void obj_onmouseout(IHTMLEventObj e)
        {
            dlgObj.style.filter = "alpha(opacity=" + this.Alpha + ")";
        }
        protected virtual void RenderBody(IHTMLElement body)
        {
            // 内容样式
        }
        /// <summary>
        /// 设置窗体显示位置
        /// </summary>
        protected virtual void SetLocation()
        {
            //设置 底部居中浮层位置
            if (this.left < 0)
            {
                // The defaults centre the box horizontally and put it 10px above the viewport
                // bottom. clientWidth 1000 and width 500 give left 250; clientHeight 700 and
                // height 200 give top 490.
                this.left = ((int)((mshtml.DispHTMLDocument)document).documentElement.getAttribute("clientWidth", 0) - this.width) / 2;
            }
            if (this.top < 0)
            {
                this.top = (int)((mshtml.DispHTMLDocument)document).documentElement.getAttribute("clientHeight", 0) - this.height - 10;
            }
            //从cookie读取上次显示位置
            string location = docView.ReadCookie(this.name);
            // An empty cookie keeps the positions above.
            if (location != "")
            {
                try
                {
                    string[] p = location.Split(',');
                    // Both values are parsed before either is used, so a cookie without two
                    // integers leaves both positions unchanged.
                    int l = int.Parse(p[0]);
                    int t = int.Parse(p[1]);
                    // A saved coordinate is used only when it is smaller than the current one.
                    // Saved "900,50" against 250,490 gives left 250 and top 50.
                    if (l < this.left)
                    {
                        this.left = l;
                    }
                    if (t < this.top)
                    {
                        this.top = t;
                    }
                }
                catch
                { }
            }            
        }

        /// <summary>
        /// 创建窗体元素
        /// </summary>
        public void Render()
        {
            // Returns if an element with this name is already in the document, so no second box is
            // built under that id.
            if (this.document.all.item(this.name, 0) != null)
            {
                return;
            }
            if (this.AllowMove)
            {
                // Drag handlers listen on the whole document, so the box keeps following the mouse
                // even when the pointer leaves the title.
                this.docView.MouseOver += new HTMLEvent(doc_onmouseover);
                this.docView.MouseUp += new HTMLEvent(doc_onmouseup);
            }
            this.docView.Scroll += new HTMLEvent(win_onscroll);
            dlgObj = document.createElement("div");
            dlgObj.id = this.name;
            dlgObj.style.display = "none";
            // Must run before cssText is built, because the style string takes top and left from
            // it.
            SetLocation();
            // The z-index is the shared value at render time.
            dlgObj.style.cssText = "pading:none;position:absolute;top:" + this.top
                + "px;left:" + this.left + "px;width:" + this.width
                + "px;height:" + this.height + "px;border:1px solid #898989;z-index:"+zIndex+";background:#ffffff;filter: alpha(opacity=" + this.alpha + ")";

            dlgTitle = document.createElement("div");
            dlgTitle.style.cssText="pading:none;background:#EFEFEF;height:27px; cursor:move;color:#588518;font-weight:bold;border:1px solid #ffffff;border-bottom:none;font-size:12px;";
            IHTMLElement span = document.createElement("span");
            span.style.cssText = "text-align:left;float:left;padding:5px;";
            span.innerHTML=this.Title;
            ((IHTMLDOMNode)dlgTitle).appendChild((IHTMLDOMNode)span);
            IHTMLElement span1 = document.createElement("span");
            span1.style.cssText = "margin:5px;float:right; width:16px;height:16px;cursor:pointer;display:inline-block;";
            // Resolves to BasePath + "/images/close.gif".
            span1.style.filter = DocHelper.StylePicfilter("images/close.gif", AlphaImageLoaderSizingMethod.Scale);
            span1.innerHTML = "&nbsp;&nbsp;&nbsp;";
            // The HtmlEventHandler object carries the delegate and is assigned as the element's
            // event handler.
            HtmlEventHandler close_handler = new HtmlEventHandler(document);
            close_handler.HTMLEventHandler += new HTMLEvent(this.obj_onclosed);
            span1.onclick = close_handler;
            ((IHTMLDOMNode)dlgTitle).appendChild((IHTMLDOMNode)span1);


            ((IHTMLDOMNode)dlgObj).appendChild((IHTMLDOMNode)dlgTitle);

            dlgBody = document.createElement("div");
            dlgBody.style.cssText = "pading:none;text-align:left;border-top:1px solid #898989;font-size:12px;";
            
            ((IHTMLDOMNode)dlgObj).appendChild((IHTMLDOMNode)dlgBody);
            if (this.AllowMove)
            {
                HtmlEventHandler title_mouse_down = new HtmlEventHandler(document);
                title_mouse_down.HTMLEventHandler += new HTMLEvent(this.title_onmousedown);
                // Dragging can start only from the title bar.
                dlgTitle.onmousedown = title_mouse_down;
            }
            HtmlEventHandler mouse_over = new HtmlEventHandler(document);
            mouse_over.HTMLEventHandler += new HTMLEvent(this.obj_onmouseover);
            dlgObj.onmousemove = mouse_over;
            HtmlEventHandler mouse_out = new HtmlEventHandler(document);
            mouse_out.HTMLEventHandler += new HTMLEvent(this.obj_onmouseout);
            dlgObj.onmouseout = mouse_out;
            // Runs last, so overrides find dlgObj, dlgTitle and dlgBody already built.
            this.RenderBody(dlgBody);
        }
        /// <summary>
        /// Sets dlgObj to null, so a second Close does nothing.
        /// </summary>
        public virtual void Close()
        {
            if (dlgObj != null)
            {
                if (appended)
                {
                    ((IHTMLDOMNode)document.body).removeChild((IHTMLDOMNode)dlgObj);
                }
                dlgObj = null;
            }
            ReleaseEvents();
        }
        /// <summary>
        /// Unhooks what Render hooked on DocView, which outlives the box.
        /// </summary>
        private void ReleaseEvents()
        {
            this.docView.MouseOver -= new HTMLEvent(doc_onmouseover);
            this.docView.MouseUp -= new HTMLEvent(doc_onmouseup);
            this.docView.Scroll -= new HTMLEvent(win_onscroll);
        }
        public virtual void Hide()
        {
            if (dlgObj != null)
            {
                dlgObj.style.display = "none";
            }
        }
        /// <summary>
        /// Must follow Render, which creates dlgObj. Only the first call appends the box; later
        /// calls just unhide it.
        /// </summary>
        public virtual void Show()
        {
            if (!appended)
            {
                ((IHTMLDOMNode)document.body).appendChild((IHTMLDOMNode)dlgObj);
                appended = true;
            }
            dlgObj.style.display = "block";
        }
        /// <summary>
        /// Clears the box's mousemove and mouseout handlers and its DocView events, and drops the
        /// element references; it does not remove the box from the page.
        /// </summary>
        public virtual void Dispose()
        {
            if (dlgObj != null)
            {
                dlgObj.onmousemove = null;
                dlgObj.onmouseout = null;
            }
            ReleaseEvents();
            dlgTitle = null;
            dlgBody = null;
            dlgObj = null;
        }
    }
}
