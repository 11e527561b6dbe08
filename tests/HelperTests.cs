using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GalviTia.IEHelper;
using Microsoft.Win32;
using mshtml;
using SHDocVw;
using Xunit;

// Jobs 10 to 15: the browser helper as the IE stand-in's host example loads it, with rewd behind it.
[Collection("installed")]
public class HelperTests
{
    readonly Installed installed;
    readonly WebBrowser browser = new WebBrowser();
    readonly DocView view;

    public HelperTests(Installed installed)
    {
        this.installed = installed;
        view = (DocView)Assert.Single(IEHost.LoadHelpers(browser));
    }

    // A page with one form of more than 6000 characters holding the given fields.
    static string Page(string fields, string head = "")
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<html><head>" + head + "</head><body><form>" + fields + "<p>" + new string('x', 6000) + "</p></form></body></html>");
        return file;
    }

    static readonly string SearchPage = Page("<input type='text' name='q' style='width:400px'><input type='submit'>");

    HTMLDocument Document { get { return (HTMLDocument)browser.Document; } }

    IHTMLElement Dialog { get { return Document.getElementById("searchdialog"); } }

    void Run(string command)
    {
        IEHost.Run(browser, command.Split(' '));
    }

    [Fact]
    public void RegisterBHOListsTheHelperAndUnregisterBHORemovesIt()
    {
        string key = DocView.BHOKEYNAME + @"\" + typeof(DocView).GUID.ToString("B");
        Assert.Equal(1, Registry.LocalMachine.OpenSubKey(key).GetValue("NoExplorer"));
        DocView.UnregisterBHO(typeof(DocView));
        Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        IEHost.Register(Installed.Bin + "GalviTia.IEHelper.dll");
        IEHost.Register(Installed.Bin + "GalviTia.IEHelper.dll");
        Assert.NotNull(Registry.LocalMachine.OpenSubKey(key));
    }

    [Fact]
    public void SearchDialogShowsRelatedWordsWhileTypingAndForTheSearchedWordOnTheNextPage()
    {
        browser.Navigate(SearchPage);
        Assert.Contains("helpbox", Dialog.innerHTML);
        Assert.Contains("changeHelp", Dialog.innerHTML);
        Run("type q apple");
        Assert.Contains(">apple pie</a>", Dialog.innerHTML);
        Assert.DoesNotContain("helpbox", Dialog.innerHTML);
        browser.Navigate(SearchPage);
        Assert.Contains("href='" + installed.Url + "/word/apple%20pie'", Dialog.innerHTML);
        Assert.Contains("href='#'", Dialog.innerHTML);
        browser.Navigate(SearchPage);
        Assert.Contains("helpbox", Dialog.innerHTML);
        installed.StopRewd();
        try
        {
            Assert.Equal(new object[] { "apple", new string[0] }, view.Remote.RefWords("apple", false));
            Assert.Equal(new object[] { "", new string[0] }, view.Remote.GetOrder("apple"));
        }
        finally
        {
            installed.RestartRewd();
        }
    }

    [Theory]
    [InlineData("<input type='text' name='q' style='width:400px'><input type='submit'>", "", true)]
    [InlineData("<input name='q' style='width:301px'><button type='submit'>go</button>", "", true)]
    [InlineData("<input type='text' name='q' style='width:300px'><input type='submit'>", "", false)]
    [InlineData("<input type='text' name='q' style='width:400px'><input type='password' name='p'><input type='submit'>", "", false)]
    [InlineData("<input type='text' name='q' style='width:400px'><textarea></textarea><input type='submit'>", "", false)]
    [InlineData("<input type='text' name='q' style='width:400px'>", "", false)]
    [InlineData("<input type='text' name='q' style='width:400px'><input type='submit'>", "<script src='http://www.dalvador.com/a.js'></script>", false)]
    public void SearchDialogAppearsOnlyUnderAPageWithOneWideSearchBox(string fields, string head, bool shown)
    {
        browser.Navigate(Page(fields, head));
        Assert.Equal(shown, Dialog != null);
    }

    [Theory]
    [InlineData("", "0px", "562px")]
    [InlineData("900%2c50", "0px", "50px")]
    [InlineData("-5%2c600", "-5px", "562px")]
    [InlineData("x%2cy", "0px", "562px")]
    public void DialogTakesTheSmallerOfItsDefaultPlaceAndTheCookie(string cookie, string left, string top)
    {
        browser.Navigate(SearchPage);
        Document.cookie = "searchdialog=" + cookie;
        browser.Navigate(SearchPage);
        Assert.Equal(left, Dialog.style.left);
        Assert.Equal(top, Dialog.style.top);
    }

    [Fact]
    public void DialogIsDraggedByItsTitleFollowsScrollingAndCloses()
    {
        browser.Navigate(SearchPage);
        Run("drag searchdialog 10 10 40 -90");
        Assert.Equal("562px", Dialog.style.top);
        Run("drag searchdialog/0 10 10 40 -90");
        Assert.Equal("30px", Dialog.style.left);
        Assert.Equal("462px", Dialog.style.top);
        Assert.Contains("searchdialog=30%2c462", Document.cookie);
        Run("scroll 300");
        Run("scroll 100");
        Assert.Equal("562px", Dialog.style.top);
        Run("move searchdialog/1 5 5");
        Assert.Equal("alpha(opacity=100)", Dialog.style.filter);
        Run("out searchdialog");
        Assert.Equal("alpha(opacity=75)", Dialog.style.filter);
        Run("click searchdialog/0/1");
        Assert.Null(Dialog);
        browser.Navigate(SearchPage);
        Run("scroll 300");
        Assert.Equal("762px", Dialog.style.top);
        HtmlDialog closed = new HtmlDialog(view);
        closed.Render();
        closed.Show();
        closed.Close();
        closed.Dispose();
    }

    [Fact]
    public void PrivacyHoursStopTheDialog()
    {
        browser.Navigate(SearchPage);
        try
        {
            Run("click searchdialogprivacy");
            Run("click Radio2");
            IHTMLElement confirm = Document.getElementsByTagName("button").Cast<IHTMLElement>().Single();
            IEHost.Run(browser, new[] { "click", confirm.id = "confirm" });
            Assert.Null(Document.getElementById("Radio1"));
            Assert.Null(Dialog);
            Assert.True(RemoteContext.Current.Privacyed());
            browser.Navigate(SearchPage);
            Assert.Null(Dialog);
        }
        finally
        {
            installed.RestartRewd();
        }
    }

    [Fact]
    public void PictureDialogSetsAHelpPictureFromAFileAndRestoresTheDefault()
    {
        string picture = Path.GetTempFileName() + ".png";
        new Bitmap(20, 10).Save(picture);
        string help = Installed.Bin + "images/help/";
        string blank = Installed.Root + "GalviTia.IEHelper/images/help/step1.gif";
        File.Copy(blank, help + "step2.gif", true);
        File.Copy(picture, help + "step1.gif", true);
        browser.Navigate(SearchPage);
        string folder = Environment.CurrentDirectory;
        Environment.CurrentDirectory = "/";
        try
        {
            Run("click searchdialogsetimage");
            Run("type myfile2 " + picture);
            Run("click upload2");
            Run("click def1");
        }
        finally
        {
            Environment.CurrentDirectory = folder;
        }
        Assert.Equal(20, new Bitmap(help + "step2.gif").Width);
        Assert.Equal(File.ReadAllBytes(blank), File.ReadAllBytes(help + "step1.gif"));
    }

    [Fact]
    public void AWordPageOfDalvadorIsAnalyzed()
    {
        browser.Navigate(Page("<h1>Plum</h1><div id='words'><a>Plum Jam</a></div>", "<meta name='author' content='dalvador.com'>"));
        Assert.Equal("plum jam", Installed.Sql("select words from foreignLine where headword=@p0", "plum"));
        Assert.Null(Dialog);
    }
}
