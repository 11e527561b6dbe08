// Stand-in for the .NET Framework's InstallUtil.exe, the host that runs GalviTia.Install. Mono's
// installutil takes no /name=value parameters and gives an installer no Context, so it cannot run it.
// Usage: mono installutil.exe [/name=value ...] <assembly.dll>
// Creates each [RunInstaller(true)] Installer of the assembly with an InstallContext built from the
// arguments, then runs Install and Commit, or Rollback when Install fails. Mono's Installer.Install
// does not call OnAfterInstall as .NET's does, so this calls it after Install.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: installutil [/name=value ...] assembly.dll");
            return 1;
        }
        // Mono's InstallContext keeps the leading "/" in a parameter's name; .NET's drops it.
        string[] parameters = Array.ConvertAll(args, a => a.TrimStart('/', '-'));
        foreach (Type type in Assembly.LoadFrom(args[args.Length - 1]).GetTypes())
        {
            RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                continue;
            Installer installer = (Installer)Activator.CreateInstance(type);
            installer.Context = new InstallContext(null, parameters);
            Hashtable state = new Hashtable();
            try
            {
                installer.Install(state);
                type.GetMethod("OnAfterInstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { state });
                installer.Commit(state);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                installer.Rollback(state);
                return 1;
            }
            Console.WriteLine("installed: " + type.FullName);
        }
        return 0;
    }
}
