/*
 * The search dialog at the bottom of a search page. Typing in one of the page's search boxes shows
 * the related words of the text; the text in the box when the page navigates is kept in
 * DocView.searchWord, and on the next page the dialog shows the related words and phrases of that
 * word. Until words come it shows the notice and the help picture. Two links open the privacy and
 * picture dialogs.
 */
using mshtml;

namespace GalviTia.IEHelper
{
    public class SearchDialog : HtmlDialog
    {
        private HTMLInputElement[] inputs;
        private IHTMLElement words;

        public SearchDialog(DocView doc, HTMLInputElement[] inputs) : base(doc)
        {
            this.inputs = inputs;
            Title = docView.Remote.Language("searchtitle");
            docView.KeyDown += new HTMLEvent(doc_onkeydown);
            docView.BeforeNavigate += new HTMLEvent(doc_onbeforenavigate);
        }

        protected override void RenderBody(IHTMLElement body)
        {
            IHTMLElement tool = document.createElement("div");
            tool.style.cssText = "float:right;padding:5px;";
            AddLink(tool, "privacy", new HTMLEvent(OnPrivacyClick));
            AddLink(tool, "setimage", new HTMLEvent(OnPicClick));
            ((IHTMLDOMNode)body).appendChild((IHTMLDOMNode)tool);
            words = document.createElement("div");
            words.id = "searchwords";
            words.style.cssText = "padding:5px;";
            ((IHTMLDOMNode)body).appendChild((IHTMLDOMNode)words);
            if (string.IsNullOrEmpty(docView.searchWord))
            {
                ShowNotice();
            }
            else
            {
                // search=true 时 rewd 记录这次搜索
                ShowWords(docView.Remote.RefWords(docView.searchWord, true), docView.Remote.GetOrder(docView.searchWord));
            }
            this.Show();
        }

        private void AddLink(IHTMLElement parent, string key, HTMLEvent click)
        {
            IHTMLElement a = document.createElement("a");
            a.id = Name + key;
            a.style.cssText = "margin:0 5px;cursor:pointer;color:#588518;";
            a.innerHTML = docView.Remote.Language(key);
            HtmlEventHandler handler = new HtmlEventHandler(document);
            handler.HTMLEventHandler += click;
            a.onclick = handler;
            ((IHTMLDOMNode)parent).appendChild((IHTMLDOMNode)a);
        }

        /// <summary>
        /// 公告和帮助图片
        /// </summary>
        private void ShowNotice()
        {
            words.innerHTML = "<div id='helpbox' style=\"float:left;width:100px;height:88px;filter:" + DocHelper.HelpStylePicfilter() + "\">&nbsp;</div>"
                + "<div style='padding:5px;'>" + docView.Remote.Language("notice") + ": " + docView.Remote.GetNotice() + "</div>";
            string script = DocHelper.GetChangeHelpImageScript();
            if (script != "")
            {
                IHTMLScriptElement changer = (IHTMLScriptElement)document.createElement("script");
                changer.text = script + "setInterval(changeHelp,3000);";
                ((IHTMLDOMNode)words).appendChild((IHTMLDOMNode)changer);
            }
        }

        /// <param name="refs">RefWords 的结果：词的网址，相关词 "词|网址"；rewd 执行出错时为 null</param>
        /// <param name="order">GetOrder 的结果，没有时为 null</param>
        private void ShowWords(object[] refs, object[] order)
        {
            string html = Links(refs);
            if (order != null)
            {
                html += Links(order);
            }
            if (html == "")
            {
                ShowNotice();
            }
            else
            {
                words.innerHTML = html;
            }
        }

        private string Links(object[] result)
        {
            string html = "";
            if (result == null)
            {
                // rewd 执行出错
                return html;
            }
            foreach (string line in (string[])result[1])
            {
                string[] ws = line.Split('|');
                html += "<a href='" + ws[1] + "' style='margin:0 5px;'>" + ws[0] + "</a>";
            }
            return html == "" ? "" : "<div>" + html + "</div>";
        }

        private void doc_onkeydown(IHTMLEventObj e)
        {
            foreach (HTMLInputElement input in inputs)
            {
                if (e.srcElement != null && e.srcElement.id == input.id && !string.IsNullOrEmpty(input.value))
                {
                    ShowWords(docView.Remote.RefWords(input.value, false), null);
                }
            }
        }

        private void doc_onbeforenavigate(IHTMLEventObj e)
        {
            // 页面离开后本对话框不再使用
            docView.KeyDown -= new HTMLEvent(doc_onkeydown);
            docView.BeforeNavigate -= new HTMLEvent(doc_onbeforenavigate);
            docView.searchWord = "";
            foreach (HTMLInputElement input in inputs)
            {
                if (!string.IsNullOrEmpty(input.value))
                {
                    docView.searchWord = input.value;
                }
            }
        }

        private void OnPrivacyClick(IHTMLEventObj e)
        {
            new PrivateDialog(docView, this).Render();
        }

        private void OnPicClick(IHTMLEventObj e)
        {
            new PicDialog(docView).Render();
        }
    }
}
