// Stand-in for a release's setup program, served by the word site stand-in's update.ashx: it only
// records that it ran, in setup.log beside itself.
using System;
using System.IO;

class Setup
{
    static void Main()
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.log"), "setup ran " + DateTime.Now + Environment.NewLine);
    }
}
