using System.Runtime.InteropServices;
using mshtml;

namespace GalviTia.IEHelper
{
    /// <summary>
    /// 作为 HTML 元素的事件处理对象，浏览器调用 DispId(0) 方法时引发 HTMLEventHandler
    /// </summary>
    [ComVisible(true)]
    public class HtmlEventHandler
    {
        private HTMLDocument document;

        public event HTMLEvent HTMLEventHandler;

        public HtmlEventHandler(HTMLDocument doc)
        {
            document = doc;
        }

        [DispId(0)]
        public void Call()
        {
            if (HTMLEventHandler != null)
            {
                HTMLEventHandler(document.parentWindow.@event);
            }
        }
    }
}
