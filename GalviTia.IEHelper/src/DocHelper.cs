/*
 * Builds AlphaImageLoader filter strings whose image paths are rooted at the helper's registered
 * location, and builds a script that cycles the element with id helpbox through the help images.
 * The help image list and the script are cached in static fields on first use. ResetHelpImage
 * clears both caches, so the next call rebuilds them. BasePath is read from the registry once and
 * then reused by every filter.
 */
using System;
using System.Text;

namespace GalviTia.IEHelper
{
    public class DocHelper
    {
        /// <summary>
        /// Cached help image paths shared by HelpStylePicfilter and GetChangeHelpImageScript; null
        /// means they are not loaded yet.
        /// </summary>
        static string[] helpImageArray;
        /// <summary>
        /// Cached script text; null means it is built on the next call, and it is empty when there
        /// are fewer than two images.
        /// </summary>
        static string helpImageScript;        
        static string basePath;
        /// <summary>
        /// imgFile is joined to BasePath with a "/", so "images/close.gif" becomes BasePath +
        /// "/images/close.gif".
        /// </summary>
        public static string StylePicfilter(string imgFile)
        {
            return "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + BasePath + "/" + imgFile+ "')";
        }
        public static string StylePicfilter(string imgFile,AlphaImageLoaderSizingMethod sizingMethod)
        {
            return "progid:DXImageTransform.Microsoft.AlphaImageLoader(sizingMethod='" + sizingMethod.ToString() + "',src='" + BasePath + "/" + imgFile + "')";
        }
        /// <summary>
        /// Returns the filter for the first help image, or an empty string when the list is empty.
        /// Help paths already start with "/", so no separator is added.
        /// </summary>
        public static string HelpStylePicfilter()
        {
            if (helpImageArray == null)
            {
                helpImageArray = GetHelpImages();
            }
            if (helpImageArray.Length > 0)
                return "progid:DXImageTransform.Microsoft.AlphaImageLoader(sizingMethod='scale',src='" + BasePath + helpImageArray[0] + "')";
            else
                return "";
        }
        public static string[] GetHelpImages()
        {
            return new string[]{
                   "/images/help/step1.gif",
                   "/images/help/step2.gif",
                   "/images/help/step3.gif",
                   "/images/help/step4.gif"
                  };
        }
        /// <summary>
        /// 引导图是数据不同,重设置，下次会定更新
        /// </summary>
        public static void ResetHelpImage()
        {
            helpImageArray = null;
            helpImageScript = null;
        }
        public static string GetChangeHelpImageScript()
        {
            if (helpImageScript == null)
            {
                if (helpImageArray == null)
                {
                    helpImageArray = GetHelpImages();
                }
                // With one image or none the script stays empty, because there is nothing to
                // cycle.
                StringBuilder sb = new StringBuilder();
                if (helpImageArray.Length > 1)
                {


                    // index starts at 1 because the first picture comes from HelpStylePicfilter.
                    // Each call shows imgs[index] and then advances, so with four images the order
                    // is 1, 2, 3, 0, 1.
                    sb.Append("var index=1;var imgs = new Array('" + string.Join("','", helpImageArray) + "');");
                    sb.Append("function changeHelp(){");
                    // If no element with id helpbox exists, the call does nothing and index does
                    // not advance.
                    sb.Append("var o=document.getElementById('helpbox');if (o){o.style.filter=\"progid:DXImageTransform.Microsoft.AlphaImageLoader(sizingMethod='scale',src='" + BasePath + "\"+imgs[index]+\"')\";");
                    sb.Append("index++;if (index==imgs.length) index=0;}};");
                }
                helpImageScript = sb.ToString();
            }
            return helpImageScript;
        }
        public static string BasePath
        {
            get
            {
                // The registry is read only while basePath is null or empty, so normally only on
                // the first use.
                if (string.IsNullOrEmpty(basePath))
                {
                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\{D37E4F96-0359-4114-AE31-2CF11C9402C0}\InprocServer32");
                    string helperPath = key.GetValue("CodeBase").ToString();
                    key.Close();
                    // Keeps the CodeBase value up to, but not including, its last "/".
                    basePath = helperPath.Substring(0, helperPath.LastIndexOf("/"));
                }
                return basePath;
            }
        }
    }
}
