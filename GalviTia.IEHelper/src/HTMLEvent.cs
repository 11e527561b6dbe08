namespace GalviTia.IEHelper
{
    /// <summary>
    /// HTML事件处理
    /// </summary>
    /// <param name="e">HTML 的Event对象</param>
    public delegate void HTMLEvent(mshtml.IHTMLEventObj e);
    
}
