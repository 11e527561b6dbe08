/*
 * Turns the dialog into a modal box: an opaque body with a content area and a confirm button, over
 * a full-page translucent iframe. Subclasses fill the content through RenderBox and can change
 * what the button does through OnButtonClick. Rendering also shows the box, and closing removes
 * both the box and the mask.
 */
using mshtml;
namespace GalviTia.IEHelper
{
    public class ModalDialog : HtmlDialog
    {
        IHTMLElement popupMask;
        protected IHTMLElement tool;
        public ModalDialog(DocView doc) : base(doc)
        {
            // Fully opaque, so mouseout has no visible effect.
            this.Alpha = 100;
        }
        /// <summary>
        /// 设置窗体说明等内容
        /// </summary>
        /// <param name="body"></param>
        protected override void RenderBody(IHTMLElement body)
        {
            popupMask = document.createElement("iframe");
            // Sits one level below the box, at 2001 under a box at 2002. It is appended straight
            // to the body at render time, before the box itself.
            popupMask.style.cssText = "position: absolute;z-index: " + (zIndex-1) + ";top: 0px;left: 0px;width: 100%;height: 100%;filter: alpha(opacity=10);background:#8F9296";
            ((IHTMLDOMNode)document.body).appendChild((IHTMLDOMNode)popupMask);
            dlgObj.style.backgroundColor = "#EFEFEF";
            IHTMLElement content = document.createElement("div");
            content.style.padding = "10px";
            content.style.textAlign = "center";
            ((IHTMLDOMNode)dlgBody).appendChild((IHTMLDOMNode)content);
            
            //连接按扭
            tool = document.createElement("div");
            tool.style.padding = "10px";
            tool.style.textAlign = "center";
            IHTMLElement a = document.createElement("button");
            a.style.cssText = "width:60px;height:23px";
            // The button label is looked up under the key "confirm".
            a.innerHTML = docView.Remote.Language("confirm");
            HtmlEventHandler ok_click = new HtmlEventHandler(document);
            ok_click.HTMLEventHandler += new HTMLEvent(this.OnButtonClick);
            a.onclick = ok_click;
            ((IHTMLDOMNode)tool).appendChild((IHTMLDOMNode)a);
            ((IHTMLDOMNode)dlgBody).appendChild((IHTMLDOMNode)tool);
            // Fills the content before Show, so the modal appears complete without a separate Show
            // call.
            RenderBox(content);
            this.Show();
        }
        protected virtual void RenderBox(IHTMLElement box)
        {
        }
        protected virtual void OnButtonClick(IHTMLEventObj e)
        {
            // By default the button just closes the box and its mask.
            this.Close();
        }
        public override void Close()
        {
            // The mask is removed after the box, since base.Close handles only dlgObj.
            base.Close();
            ((IHTMLDOMNode)document.body).removeChild((IHTMLDOMNode)popupMask);
        }
    }
}
