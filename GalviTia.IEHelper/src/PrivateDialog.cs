using mshtml;

namespace GalviTia.IEHelper
{
    public class PrivateDialog : ModalDialog
    {
        private HtmlDialog _parent;
        public PrivateDialog(DocView doc,HtmlDialog parent) : base(doc)
        {
            _parent = parent;
            Title = docView.Remote.Language("privacy");
        }

        protected override void RenderBox(IHTMLElement box)
        {
            string hourStr = docView.Remote.Language("hour");
            box.innerHTML = "<div style='height:200px;text-align:left;border:1px solid #898989;color:red;margin:5px;padding:5px;background:#ffffff;overflow:auto;'>"
                + docView.Remote.Language("privacytext") + @"</div><input id='Radio1' checked='checked' name='opthour' type='radio' value='0' /><label for='Radio1' style='color:#000' >0"
                + hourStr + @"</label> 
                            <input id='Radio2' name='opthour' type='radio' value='1' /><label for='Radio2' style='color:#000'>1"
                + hourStr + @"</label> 
                            <input id='Radio3' name='opthour' type='radio' value='2' /><label for='Radio3' style='color:#000'>2"
                + hourStr + @"</label> 
                            <input id='Radio4' name='opthour' type='radio' value='12' /><label for='Radio4' style='color:#000'>12"
                +hourStr+ @"</label> 
                            <input id='Radio5' name='opthour' type='radio' value='24' /><label for='Radio5' style='color:#000'>24"
                +hourStr+@"</label>";           
        
        }

        protected override void OnButtonClick(IHTMLEventObj e)
        {
            for (int i = 1; i < 6; i++)
            {
                IHTMLInputElement Radio = document.getElementById("Radio" + i) as IHTMLInputElement;
                if (Radio.@checked)
                {
                    docView.Remote.SetPrivacy(Radio.value);
                    break;
                }
            }
            base.OnButtonClick(e);
            _parent.Close();
        }
    }
}
