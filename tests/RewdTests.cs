using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GalviTia;
using GalviTia.Data;
using GalviTia.Remoting;
using Xunit;

// Jobs 1 to 9 (../shared/JOBS.md), through rewd over Remoting where the browser helper goes that way.
[Collection("installed")]
public class RewdTests
{
    readonly Installed installed;

    public RewdTests(Installed installed)
    {
        this.installed = installed;
    }

    [Fact]
    public void InstallMakesTheDatabaseWithTheIgnoreWordsAndStartsRewd()
    {
        Assert.True(installed.InstallerStartedRewd);
        string file = Path.GetTempFileName();
        new IgnoreWord().IgnoreWordStream(file);
        Assert.Equal(File.ReadAllLines(Installed.Root + "GalviTia.Install/FilterWords.txt"), File.ReadAllLines(file));
    }

    [Fact]
    public void RewdServesLanguageStringsDownloadedFromTheSite()
    {
        Assert.True(Installed.WaitFor(() => File.ReadAllText(installed.Site + "/lang/ot.xml") == File.ReadAllText(Installed.Bin + "lang/ot.xml")));
        Assert.Equal("发现新版本 {0}，现在更新吗？", Installed.Call("Language", "updatemsg"));
        Assert.Equal("nosuchkey", Installed.Call("Language", "nosuchkey"));
    }

    [Fact]
    public void RewdAnswersFromOtXmlWhenItsOwnLanguageFileIsEmpty()
    {
        string own = Installed.Bin + "lang/de.xml";
        File.WriteAllText(own, "");
        // rewd's download of ot.xml must not be cut off by the restart
        Assert.True(Installed.WaitFor(() => File.ReadAllText(installed.Site + "/lang/ot.xml") == File.ReadAllText(Installed.Bin + "lang/ot.xml")));
        try
        {
            installed.RestartRewd("de_DE.UTF-8");
            Assert.Equal("搜索助手", Installed.Call("Language", "searchtitle"));
        }
        finally
        {
            File.Delete(own);
            installed.RestartRewd();
        }
    }

    [Fact]
    public void RewdLinksRelatedWordsFromTheSiteAndCachesThem()
    {
        object[] words = (object[])Installed.Call("RefWords", "apple", false);
        Assert.Equal(installed.Url + "/word/apple", words[0]);
        Assert.Equal(new[] { "apple pie|/word/apple%20pie", "apple juice|", "orchard|/word/orchard" }, words[1]);
        words = (object[])Installed.Call("RefWords", "apple", true);
        Assert.Equal(new[] { "apple pie|" + installed.Url + "/word/apple%20pie", "apple juice|#", "orchard|" + installed.Url + "/word/orchard" }, words[1]);

        string[] orchard = { "apple|/word/apple", "tree|", "harvest|" };
        Assert.Equal(orchard, ((object[])Installed.Call("RefWords", "orchard", false))[1]);
        File.AppendAllText(installed.Site + "/data/lines.txt", "orchard|pear\n");
        Assert.Equal(orchard, ((object[])Installed.Call("RefWords", "orchard", false))[1]);
        Assert.Equal(new[] { "orchard|/word/orchard" }, ((object[])Installed.Call("RefWords", "pear", false))[1]);
        Assert.Equal("computed", AppData.Get("computed", () => "computed"));
    }

    [Fact]
    public void WebServiceProxyAnswersOnceItsSiteIsUp()
    {
        int port = Installed.FreePort();
        WebServiceProxy proxy = WebServiceProxy.ServiceInstance("http://127.0.0.1:" + port);
        Assert.Empty((string[])proxy.Invoke("RefWords", new object[] { "ot", "apple", 5, false }));
        Process site = Installed.Start("mono", installed.Site + "/bin/wordsite.dll " + port);
        try
        {
            Assert.True(Installed.WaitFor(() => WebServiceProxy.ServiceInstance("http://127.0.0.1:" + port).Invoke("RefWords", new object[] { "ot", "apple", 5, false }) is string[] words && words.Length == 4));
        }
        finally
        {
            site.Kill();
        }
    }

    [Fact]
    public void DocAnalyzeLearnsTheWordsOfAWordPageOnce()
    {
        string page = "<H1>Kiwi</H1><div id=\"words\"><a href=\"#\">Kiwi Fruit</a> <a>Vine</a></div>";
        Installed.Call("DocAnalyze", page);
        Installed.Call("DocAnalyze", page);
        Installed.Call("DocAnalyze", page.Replace("Vine", "Green"));
        Installed.Call("DocAnalyze", "<p>no headword</p>");
        Assert.Equal(4L, Installed.Sql("select count(*) from foreignwords"));
        Assert.Equal(1L, Installed.Sql("select count(*) from foreignwords where word=@p0", "green"));
        Assert.Equal("kiwi fruit|vine|green", Installed.Sql("select words from foreignLine where headword=@p0", "kiwi"));
        Installed.Call("DocAnalyze", "<h1>Fig</h1><div id='words'><a>Wild Fig</a><a>Fig Jam</a></div>");
        Assert.Equal("wild fig|fig jam", Installed.Sql("select words from foreignLine where headword=@p0", "fig"));
    }

    [Fact]
    public void GetOrderSortsPhrasesByTheLocalCounts()
    {
        Installed.Sql("insert into foreignwords(word,count) values(@p0,5)", "query");
        object[] order = new Diplomat().GetOrder("search");
        Assert.Equal(installed.Url + "/word/search", order[0]);
        Assert.Equal(new[] { "query|#", "search engine|#" }, order[1]);
        Assert.Equal(new object[] { "#", new string[0] }, new Diplomat().GetOrder(""));
    }

    [Fact]
    public void GetNoticeSaysSoWhenTheSiteHasNoneAndKeepsTheNotice()
    {
        installed.SiteData("notices.txt");
        Assert.Equal("没有公告", new Diplomat().GetNotice());
        installed.SiteData("notices.txt", "first", "second");
        Assert.Equal("first", new Diplomat().GetNotice());
        installed.SiteData("notices.txt", "changed");
        Assert.Equal("first", new Diplomat().GetNotice());
    }

    [Fact]
    public void PrivacyTimeStopsRecordingSearchesAndSenderSendsTheRest()
    {
        Diplomat diplomat = new Diplomat();
        diplomat.SetPrivacy("0");
        Assert.False(diplomat.Privacyed());
        diplomat.SetPrivacy("2");
        Assert.True(diplomat.Privacyed());
        diplomat.RefWords("cherry", true);
        Settings.SetPrivacy(0);
        diplomat.RefWords("banana", true);
        diplomat.RefWords("42", true);
        diplomat.RefWords("banana split", true);
        WordLineSender.Instance.Start(0);
        WebServiceProxy site = WebServiceProxy.ServiceInstance(installed.Url);
        Assert.True(Installed.WaitFor(() => ((string[])site.Invoke("RefWords", new object[] { "ot", "banana", 5, false })).Length == 2));
        Assert.Equal("banana split|", ((string[])site.Invoke("RefWords", new object[] { "ot", "banana", 5, false }))[1]);
        Assert.Equal("banana split", Installed.Sql("select words from wordline where headword=@p0", "banana"));
        Assert.Null(Installed.Sql("select words from wordline where headword=@p0", "cherry"));
    }

    [Fact]
    public void WordLineKeepsOnlyNewWordsOfAHeadWordAndSearchWordDropsAWordSearchedSixTimes()
    {
        WordLine first = new WordLine();
        string line = "fig|fig jam";
        Assert.True(first.Filter(ref line));
        first.Commit();
        WordLine second = new WordLine();
        line = "fig|fig jam|fig tree";
        Assert.True(second.Filter(ref line));
        Assert.Equal("fig|fig tree", line);
        second.Commit();
        line = "fig|fig tree";
        Assert.False(new WordLine().Filter(ref line));
        Assert.Equal("fig jam|fig tree", Installed.Sql("select words from wordline where headword=@p0", "fig"));
        WordLine batch = new WordLine();
        line = "plum|wild plum|plum tart";
        Assert.True(batch.Filter(ref line));
        line = "plum|plum tart|plum jam";
        Assert.True(batch.Filter(ref line));
        Assert.Equal("plum|plum jam", line);
        batch.Commit();
        Assert.Equal("wild plum|plum tart|plum jam", Installed.Sql("select group_concat(words) from wordline where headword=@p0", "plum"));

        string word = "date";
        for (int i = 0; i < 6; i++)
            Assert.True(new SearchWord().Filter(ref word));
        Assert.False(new SearchWord().Filter(ref word));
        Installed.Sql("insert into searchwords(word,crdate,count) values(@p0,@p1,6)", "elder", DateTime.Now.AddDays(-7));
        word = "elder";
        Assert.True(new SearchWord().Filter(ref word));
    }

    [Fact]
    public void SendMessageIsRaisedAsAppMessage()
    {
        object got = null;
        AppMessage.Current.Messaging += (id, args) => got = id + ":" + args;
        new Diplomat().SendMessage(7, "x");
        Assert.Equal("7:x", got);
    }

    [Fact]
    public void UpdateWindowDownloadsANewerReleaseAndRunsIt()
    {
        SoftUpdate.Soft soft;
        Assert.False(new SoftUpdate().HasUpdate(out soft));
        installed.SiteData("releases.txt", "9|109|1.0.9|" + ResourceHelper.OSArchitecture + "|setup.exe", "10|110|1.1.0|arm|setup.exe");
        Assert.True(new SoftUpdate().HasUpdate(out soft));
        Assert.Equal(9, soft.DownId);
        Assert.Equal("1.0.9", soft.Version);

        update later = new update(soft);
        later.Show();
        Click(later, "btLater");
        Assert.True(later.IsDisposed);

        update window = new update(soft);
        window.Show();
        Click(window, "btDown");
        string folder = AppDomain.CurrentDomain.BaseDirectory + "update/";
        Assert.True(Installed.WaitFor(() => { Application.DoEvents(); return File.Exists(folder + "setup.log"); }));
        Assert.Equal(File.ReadAllBytes(installed.Site + "/files/setup.exe"), File.ReadAllBytes(folder + "setup.exe"));
    }

    // As Main goes: the window is never shown, and the message loop runs until 退出. A tray icon
    // still shown when the loop ends hangs or kills the program at its end under Mono.
    [Fact]
    public void ExitMenuEndsTheProgram()
    {
        AppView view = new AppView();
        EventHandler exit = (sender, e) => Click(view, "menu_exit");
        Application.Idle += exit;
        Application.Run();
        Application.Idle -= exit;
        Assert.False(((NotifyIcon)Field(view, "notifyIcon")).Visible);
    }

    static object Field(Form form, string name)
    {
        return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    static void Click(Form form, string name)
    {
        object control = Field(form, name);
        control.GetType().GetMethod("PerformClick").Invoke(control, null);
    }
}
