// Stand-in for Internet Explorer as the host of a browser helper object: registers the helper as
// regasm does, creates each registered helper from its CLSID, hands it the browser through
// IObjectWithSite.SetSite, opens a page, then takes commands from standard input and prints the
// page's cookie and body after each.
// Usage: mono iehost.exe <helper.dll> <page.html>
// An element is named by its id, or by "id/n/m" for its n-th child element, then that one's m-th.
// Commands: open <page.html> | type <id> <text> | key <id> <keyCode> | click <id> | move <id> <x> <y>
//           | drag <id> <x1> <y1> <x2> <y2> | out <id> | scroll <top> | quit
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using mshtml;
using SHDocVw;

public static class IEHost
{
    const string BHOKEYNAME = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects";

    static void Main(string[] args)
    {
        Register(args[0]);
        WebBrowser browser = new WebBrowser();
        LoadHelpers(browser);
        browser.Navigate(args[1]);
        Print(browser);
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit"; )
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try
            {
                Run(browser, words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Print(browser);
        }
    }

    // As regasm: the CLSID's InprocServer32 key with the assembly's CodeBase, then its register functions.
    public static void Register(string helper)
    {
        Assembly assembly = Assembly.LoadFrom(helper);
        foreach (Type type in assembly.GetExportedTypes().Where(t => t.IsClass && t.IsDefined(typeof(GuidAttribute), false) && t.GetCustomAttributes(typeof(ComVisibleAttribute), false).Any(a => ((ComVisibleAttribute)a).Value)))
        {
            RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + type.GUID.ToString("B").ToUpper() + @"\InprocServer32");
            key.SetValue("", "mscoree.dll");
            key.SetValue("Class", type.FullName);
            key.SetValue("Assembly", assembly.FullName);
            key.SetValue("CodeBase", assembly.CodeBase);
            key.Close();
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(typeof(ComRegisterFunctionAttribute), false)))
                method.Invoke(null, new object[] { type });
        }
    }

    // As the browser at its start: each helper listed under Browser Helper Objects, created from its CLSID.
    public static List<object> LoadHelpers(WebBrowser browser)
    {
        List<object> helpers = new List<object>();
        RegistryKey bhos = Registry.LocalMachine.OpenSubKey(BHOKEYNAME);
        foreach (string clsid in bhos == null ? new string[0] : bhos.GetSubKeyNames())
        {
            RegistryKey server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid.ToUpper() + @"\InprocServer32");
            if (server == null)
                continue;
            Assembly assembly = Assembly.LoadFrom(new Uri((string)server.GetValue("CodeBase")).LocalPath);
            object helper = Activator.CreateInstance(assembly.GetType((string)server.GetValue("Class")));
            helper.GetType().GetInterface("IObjectWithSite").GetMethod("SetSite").Invoke(helper, new object[] { browser });
            helpers.Add(helper);
        }
        return helpers;
    }

    public static void Run(WebBrowser browser, string[] words)
    {
        Func<int, int> number = i => int.Parse(words[i]);
        IHTMLElement element = words.Length > 1 && words[0] != "open" && words[0] != "scroll" ? browser.Element(words[1]) : null;
        switch (words[0])
        {
            case "open":
                browser.Navigate(words[1]);
                break;
            case "type":
                string text = string.Join(" ", words.Skip(2));
                ((IHTMLInputElement)element).value = text;
                browser.Fire("keydown", element, 0, 0, char.ToUpper(text.Last()));
                break;
            case "key":
                browser.Fire("keydown", element, 0, 0, number(2));
                break;
            case "click":
                browser.Fire("click", element);
                break;
            case "move":
                browser.Fire("mousemove", element, number(2), number(3));
                break;
            case "drag":
                browser.Fire("mousedown", element, number(2), number(3));
                browser.Fire("mousemove", element, number(4), number(5));
                browser.Fire("mouseup", element, number(4), number(5));
                break;
            case "out":
                browser.Fire("mouseout", element);
                break;
            case "scroll":
                browser.Scroll(number(1));
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static void Print(WebBrowser browser)
    {
        HTMLDocument document = (HTMLDocument)browser.Document;
        Console.WriteLine("cookie: " + document.cookie);
        Console.WriteLine(document.body.innerHTML);
    }
}
