using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GalviTia.Data;
using GalviTia.IEHelper;
using GalviTia.Remoting;
using Microsoft.Win32;
using Xunit;

// The layout the README's commands make, with this test folder as the install folder: the word site
// stand-in on a free loopback port, the installer run here (it starts rewd), the settings pointed at
// the site, and rewd started again to read them. Database reads data/ beside the program that runs
// it, which for the tests is the test host's folder, so that folder's data/ links to this one's.
public class Installed : IDisposable
{
    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
    public static readonly string Root = Path.GetFullPath(Bin + "../../");
    public readonly string Site = Path.Combine(Path.GetTempPath(), "wordsite-" + Guid.NewGuid().ToString("N"));
    public readonly string Url;
    public readonly int Port;
    public readonly bool InstallerStartedRewd;
    readonly Process site;

    public Installed()
    {
        StopRewd();
        Run("cp", "-r " + Root + "stubs/wordsite " + Site);
        int sitePort = FreePort();
        Url = "http://127.0.0.1:" + sitePort;
        site = Start("mono", Site + "/bin/wordsite.dll " + sitePort);
        Assert.True(WaitFor(() => new WebClient().DownloadString(Url + "/ro.asmx?WSDL").Contains("InvokeMethod")));
        if (Directory.Exists(Bin + "data"))
            Directory.Delete(Bin + "data", true);
        Run("mono", Root + "stubs/installutil/bin/installutil.exe /path=" + Bin + " " + Bin + "GalviTia.Install.dll");
        Port = (int)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\GalviTia").GetValue("Port");
        InstallerStartedRewd = WaitFor(Listening);
        if (Application.StartupPath + "/" != Bin)
            Run("sh", "-c \"rm -rf '" + Application.StartupPath + "/data' && ln -s '" + Bin + "data' '" + Application.StartupPath + "/data'\"");
        foreach (string key in new[] { "weburl", "forthurl", "supeurl", "foreignurl", "orderurl", "updateurl" })
            new Settings().Set("ot_" + key, Url);
        RestartRewd();
        // The browser helper, registered as regasm does, and its RemoteContext, which registers the
        // Remoting client for this process.
        IEHost.Register(Bin + "GalviTia.IEHelper.dll");
        Assert.Equal(Port, RemoteContext.Port);
        RemoteContext.Current.GetHashCode();
    }

    // lang, when given, is the LANG that rewd starts under (its culture key).
    public void RestartRewd(string lang = null)
    {
        StopRewd();
        ProcessStartInfo rewd = new ProcessStartInfo("mono", Bin + "rewd.exe") { UseShellExecute = false };
        if (lang != null)
            rewd.EnvironmentVariables["LANG"] = lang;
        Process.Start(rewd);
        Assert.True(WaitFor(Listening));
    }

    public static object Call(string method, params object[] args)
    {
        return Client.Invoke("GalviTia.Data.Diplomat,GalviTia.Data", method, args);
    }

    // Runs SQL on the installed word.sdb; values go in as @p0, @p1...
    public static object Sql(string sql, params object[] values)
    {
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Bin + "data/word.sdb"))
        {
            connection.Open();
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command.ExecuteScalar();
        }
    }

    // Writes one of the stand-in's data files.
    public void SiteData(string file, params string[] lines)
    {
        File.WriteAllLines(Path.Combine(Site, "data", file), lines);
    }

    bool Listening()
    {
        using (TcpClient client = new TcpClient())
        {
            client.Connect("127.0.0.1", Port);
            return true;
        }
    }

    public void StopRewd()
    {
        Run("pkill", "-f " + Bin + ".?rewd.exe");
        WaitFor(() => Run("pgrep", "-f " + Bin + ".?rewd.exe") != 0);
    }

    public static bool WaitFor(Func<bool> done, int seconds = 30)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
        {
            try
            {
                if (done())
                    return true;
            }
            catch
            {
            }
        }
        return false;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static Process Start(string file, string args)
    {
        return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
    }

    static int Run(string file, string args)
    {
        using (Process p = Start(file, args))
        {
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    public void Dispose()
    {
        StopRewd();
        site.Kill();
        Directory.Delete(Site, true);
    }
}

[CollectionDefinition("installed")]
public class InstalledCollection : ICollectionFixture<Installed>
{
}
