// Stand-in for the vendor's word site (README): ro.asmx, lang/<key>.xml and update.ashx from this
// folder, self-hosted on Mono's System.Web on a loopback port. Usage: mono bin/wordsite.dll [port]
// (a .dll, since ASP.NET looks for the handler classes in bin/*.dll).
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

public class Host : MarshalByRefObject
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        string site = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
        Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
        host.Run(port);
    }

    public void Run(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("word site on http://127.0.0.1:" + port);
        while (true)
            HttpRuntime.ProcessRequest(new ListenerRequest(listener.GetContext()));
    }

    public override object InitializeLifetimeService()
    {
        return null;
    }
}

// Hands one HttpListener request to ASP.NET and sends back what it answers.
class ListenerRequest : SimpleWorkerRequest
{
    HttpListenerContext context;
    string path;
    byte[] body;
    MemoryStream output = new MemoryStream();

    public ListenerRequest(HttpListenerContext context)
        : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
    {
        this.context = context;
        path = "/" + context.Request.Url.AbsolutePath.TrimStart('/');
        MemoryStream input = new MemoryStream();
        context.Request.InputStream.CopyTo(input);
        body = input.ToArray();
    }

    public override string GetUriPath() { return path; }
    public override string GetFilePath() { return path; }
    public override string GetPathInfo() { return ""; }
    public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, path.Substring(1)); }
    public override string GetHttpVerbName() { return context.Request.HttpMethod; }
    public override string GetServerName() { return context.Request.Url.Host; }
    public override int GetLocalPort() { return context.Request.Url.Port; }
    public override string GetKnownRequestHeader(int index) { return context.Request.Headers[GetKnownRequestHeaderName(index)]; }
    public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }

    public override string[][] GetUnknownRequestHeaders()
    {
        string[] names = context.Request.Headers.AllKeys;
        return Array.ConvertAll(names, n => new string[] { n, context.Request.Headers[n] });
    }

    public override byte[] GetPreloadedEntityBody() { return body; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }
    public override int GetTotalEntityBodyLength() { return body.Length; }
    public override int GetPreloadedEntityBodyLength() { return body.Length; }

    public override void SendStatus(int statusCode, string statusDescription)
    {
        context.Response.StatusCode = statusCode;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
        SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        if (name == "Content-Type")
            context.Response.ContentType = value;
        else if (name != "Content-Length" && name != "Transfer-Encoding" && name != "Connection")
            context.Response.AddHeader(name, value);
    }

    public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        byte[] data = File.ReadAllBytes(filename);
        output.Write(data, (int)offset, length < 0 ? data.Length - (int)offset : (int)length);
    }

    public override void EndOfRequest()
    {
        context.Response.ContentLength64 = output.Length;
        output.WriteTo(context.Response.OutputStream);
        context.Response.Close();
    }
}
