using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using mshtml;

namespace GalviTia.IEHelper
{
    public class PicDialog : ModalDialog
    {
        private IHTMLElement div;
        public PicDialog(DocView doc) : base(doc)
        {            
            Title = docView.Remote.Language("setimage");
        }
        protected override void RenderBox(IHTMLElement box)
        {
            IHTMLElement e1 = document.createElement("div");
            IHTMLElement ee1 = document.createElement("span");
            ee1.innerHTML = " <input id='myfile1' type='file' style='height:23px;width:280px;' />";
            e1.appendChild(ee1);
            IHTMLElement bt1 = document.createElement("button");
            bt1.style.cssText = "height:23px";
            bt1.id = "upload1";
            bt1.innerHTML = docView.Remote.Language("custompic");
            HtmlEventHandler h1 = new HtmlEventHandler(document);
            h1.HTMLEventHandler += new HTMLEvent(OnUploadClick);
            bt1.onclick = h1;
            IHTMLElement bt11 = document.createElement("button");
            bt11.id = "def1";
            bt11.style.cssText = "height:23px";
            bt11.innerHTML = docView.Remote.Language("default");
            HtmlEventHandler hh1 = new HtmlEventHandler(document);
            hh1.HTMLEventHandler += new HTMLEvent(OnDefClick);
            bt11.onclick = hh1;
            e1.appendChild(bt1);
            e1.appendChild(bt11);
            box.appendChild(e1);

            e1 = document.createElement("div");
            ee1 = document.createElement("span");
            ee1.innerHTML = " <input id='myfile2' type='file' style='height:23px;width:280px;' />";
            e1.appendChild(ee1);
            bt1 = document.createElement("button");
            bt1.id = "upload2";
            bt1.style.cssText = "height:23px";
            bt1.innerHTML = docView.Remote.Language("custompic");
            h1 = new HtmlEventHandler(document);
            h1.HTMLEventHandler += new HTMLEvent(OnUploadClick2);
            bt1.onclick = h1;
            bt11 = document.createElement("button");
            bt11.id = "def2";
            bt11.style.cssText = "height:23px";
            bt11.innerHTML = docView.Remote.Language("default");
            hh1 = new HtmlEventHandler(document);
            hh1.HTMLEventHandler += new HTMLEvent(OnDefClick2);
            bt11.onclick = hh1;
            e1.appendChild(bt1);
            e1.appendChild(bt11);
            box.appendChild(e1);

            e1 = document.createElement("div");
            ee1 = document.createElement("span");
            ee1.innerHTML = " <input id='myfile3' type='file' style='height:23px;width:280px;' />";
            e1.appendChild(ee1);
            bt1 = document.createElement("button");
            bt1.id = "upload3";
            bt1.style.cssText = "height:23px";
            bt1.innerHTML = docView.Remote.Language("custompic");
            h1 = new HtmlEventHandler(document);
            h1.HTMLEventHandler += new HTMLEvent(OnUploadClick3);
            bt1.onclick = h1;
            bt11 = document.createElement("button");
            bt11.id = "def2";
            bt11.style.cssText = "height:23px";
            bt11.innerHTML = docView.Remote.Language("default");
            hh1 = new HtmlEventHandler(document);
            hh1.HTMLEventHandler += new HTMLEvent(OnDefClick3);
            bt11.onclick = hh1;
            e1.appendChild(bt1);
            e1.appendChild(bt11);
            box.appendChild(e1);

            e1 = document.createElement("div");
            ee1 = document.createElement("span");
            ee1.innerHTML = " <input id='myfile4' type='file' style='height:23px;width:280px;' />";
            e1.appendChild(ee1);
            bt1 = document.createElement("button");
            bt1.id = "upload4";
            bt1.style.cssText = "height:23px";
            bt1.innerHTML = docView.Remote.Language("custompic");
            h1 = new HtmlEventHandler(document);
            h1.HTMLEventHandler += new HTMLEvent(OnUploadClick4);
            bt1.onclick = h1;
            bt11 = document.createElement("button");
            bt11.id = "def2";
            bt11.style.cssText = "height:23px";
            bt11.innerHTML = docView.Remote.Language("default");
            hh1 = new HtmlEventHandler(document);
            hh1.HTMLEventHandler += new HTMLEvent(OnDefClick4);
            bt11.onclick = hh1;
            e1.appendChild(bt1);
            e1.appendChild(bt11);
            box.appendChild(e1);

            this.div = document.createElement("div");
            this.div.style.cssText = " border:1px inset #ccc; overflow: auto; background:#ffffff; height:110px; width:460px;margin-top:10px;";
            FillPic();
            box.appendChild(this.div);
        }
        
        private void FillPic()
        {            
            string[] files = DocHelper.GetHelpImages();
            div.innerHTML = "";
            int i = 1;
            foreach (string file in files)
            {
                string fileName0 = Path.GetFileName(file).ToLower();
                if (fileName0 == "step1.gif" || fileName0 == "step2.gif" || fileName0 == "step3.gif"
                    || fileName0 == "step4.gif")
                {
                    IHTMLElement div1 = document.createElement("div");
                    
                    div1.id = "show" + i;
                    div1.style.cssText = "float:left;width:100px;height:88px;margin:5px";
                    div1.style.filter = DocHelper.StylePicfilter(file, AlphaImageLoaderSizingMethod.Scale);
                    div1.innerHTML = "&nbsp;";
                    div1.title = file;
                    i++;
                    this.div.appendChild(div1);
                }
            }
        }

        protected virtual void OnDefClick(IHTMLEventObj e)
        {
            DefPic(1);
        }
        protected virtual void OnDefClick2(IHTMLEventObj e)
        {
            DefPic(2);
        }
        protected virtual void OnDefClick3(IHTMLEventObj e)
        {
            DefPic(3);
        }
        protected virtual void OnDefClick4(IHTMLEventObj e)
        {
            DefPic(4);
        }

        private void DefPic(int i)
        {
            string pat = DocHelper.BasePath.Substring(8);
            pat = pat.Replace(":/", ":\\\\");
            pat = pat.Replace("/", "\\");
            pat += @"\images\help\";
            CreateFile(pat, "Step" + i + ".GIF");
            FillPic();
        }

        private void CreateFile(string root,string name)
        {
            Stream inFileStream = null;
            FileStream outFile = null;

            Assembly assem = Assembly.GetExecutingAssembly();
            try
            {              
                inFileStream = assem.GetManifestResourceStream("GalviTia.Plugins.IEHelper.Images." + name);
                outFile = File.Create(root + name.ToLower());                
                byte[] buffer = new byte[inFileStream.Length];
                inFileStream.Read(buffer, 0, buffer.Length);
                outFile.Write(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {              
                throw e;
            }
            finally
            {
                if (inFileStream != null) inFileStream.Close();
                if (outFile != null) outFile.Close();
            }
        }

        protected virtual void OnUploadClick(IHTMLEventObj e)
        {
            Custom(1);

        }

        protected virtual void OnUploadClick2(IHTMLEventObj e)
        {
            Custom(2);
        }

        protected virtual void OnUploadClick3(IHTMLEventObj e)
        {
            Custom(3);
        }

        protected virtual void OnUploadClick4(IHTMLEventObj e)
        {
            Custom(4);
        }

        private void Custom(int i)
        {
            IHTMLInputElement myfile = document.getElementById("myfile" + i) as IHTMLInputElement;

            if (!string.IsNullOrEmpty(myfile.value))
            {
                try
                {
                    string pat = DocHelper.BasePath.Substring(8);
                    pat = pat.Replace(":/", ":\\\\");
                    pat = pat.Replace("/", "\\");
                    string fileName = @"\images\help\step" + i + ".gif";
                    using (Bitmap bp = new Bitmap(myfile.value))
                    {
                        if (File.Exists(pat + fileName))
                        {
                            File.Delete(pat + fileName);
                        }

                        using (FileStream gif = File.Create(pat + fileName))
                        {
                            bp.Save(gif, System.Drawing.Imaging.ImageFormat.Gif);
                        }
                    }
                    FillPic();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }
    }
}
