// The word site's SOAP service (stand-in, README): every answer is computed from the files in data/
// and from the word lines that AddWordLine received since the site started.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;

public class Service : WebService
{
    static List<string> added = new List<string>();

    internal static string[] Lines(string name)
    {
        string path = Path.Combine(HttpRuntime.AppDomainAppPath, "data", name);
        return File.ReadAllLines(path).Where(l => l.Trim() != "").ToArray();
    }

    [WebMethod]
    public string[] InvokeMethod(string key, object[] args)
    {
        switch (key)
        {
            case "RefWords":
                return RefWords((string)args[1], Convert.ToInt32(args[2]));
            case "AddWordLine":
                lock (added)
                    added.Add((string)args[1]);
                return new string[0];
            case "GetNotice":
                return Lines("notices.txt").Take(Convert.ToInt32(args[1])).ToArray();
            case "GetVersionX":
                string[] newest = Release(r => r[3] == (string)args[0]);
                return newest == null ? new string[0] : new string[] { newest[0], newest[1], newest[2], newest[4] };
        }
        return new string[0];
    }

    // The newest release ("downId|softNo|version|architecture|file" in data/releases.txt) that matches.
    internal static string[] Release(Func<string[], bool> match)
    {
        return Lines("releases.txt").Select(l => l.Split('|')).Where(match).OrderByDescending(r => int.Parse(r[1])).FirstOrDefault();
    }

    // The word's page, then the words that share a word line with it, as "word|page" ("word|" when
    // the word heads no line and so has no page).
    static string[] RefWords(string word, int count)
    {
        List<string[]> lines;
        lock (added)
            lines = Lines("lines.txt").Concat(added).Select(l => l.Split('|')).ToList();
        StringComparer nocase = StringComparer.OrdinalIgnoreCase;
        List<string> related = new List<string>();
        foreach (string[] line in lines)
        {
            if (nocase.Equals(line[0], word))
                related.AddRange(line.Skip(1));
            else if (line.Contains(word, nocase))
                related.Add(line[0]);
        }
        HashSet<string> heads = new HashSet<string>(lines.Select(l => l[0]), nocase);
        IEnumerable<string> words = related.Where(r => !nocase.Equals(r, word)).Distinct(nocase).Take(count);
        return new string[] { Page(word) }.Concat(words.Select(r => r + "|" + (heads.Contains(r) ? Page(r) : ""))).ToArray();
    }

    static string Page(string word)
    {
        return "/word/" + Uri.EscapeDataString(word);
    }
}

// update.ashx?id=N sends the file of the release whose downId is N, from files/.
public class UpdateHandler : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string[] release = Service.Release(r => r[0] == context.Request["id"]);
        if (release == null)
        {
            context.Response.StatusCode = 404;
            return;
        }
        context.Response.ContentType = "application/octet-stream";
        context.Response.WriteFile(Path.Combine(HttpRuntime.AppDomainAppPath, "files", release[4]));
    }
}
