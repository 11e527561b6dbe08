/*
 * Runs as a setup installer: on install it makes sure the SOFTWARE\GalviTia key exists under
 * HKEY_LOCAL_MACHINE, and only when it creates that key does it store a randomly chosen free TCP
 * port there. It then copies an embedded SQLite database into a "data" folder under the install
 * path if the database is not there yet, and applies an embedded word list to its IgnoreWords
 * table. After install it starts an executable from the same path. Every step reads the "path"
 * context parameter and joins "data" to it by plain concatenation, so that value must end with a
 * directory separator.
 */
namespace GalviTia.Install
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.Data.SQLite;
    using System.Reflection;
    using System.ComponentModel;

    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class during setup.
    /// </summary>
    [RunInstaller(true)]
    public class DataInstaller : Installer
    {
        private IContainer components;

        public DataInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Applies the embedded word list to the database at path, one line at a time and in file
        /// order. A line starting with '~' deletes that word with the tilde removed, and any other
        /// non-empty line inserts it with sign 'ot', so "~foo" deletes foo and "bar" inserts bar. A
        /// later '~' line therefore removes a word inserted earlier in the file.
        /// </summary>
        private void UpdateWords(String path)
        {
            String connString = "Data Source={0};Version=3;New=False;Compress=True;";
            using (var conn = new SQLiteConnection(String.Format(connString, path)))
            {
                // One command is reused for every line: only CommandText and the shared @word
                // parameter change between executions.
                var cmd = new SQLiteCommand(conn);
                conn.Open();
                System.IO.Stream lineStream = null;
                System.Reflection.Assembly assembly = Assembly.GetExecutingAssembly();
                var cmdDelete = "delete from  IgnoreWords where word=@word";
                var cmdInsert = "insert into IgnoreWords(sign,word)values('ot',@word)";
                // The parameter is declared as a string of size 50.
                var param = cmd.Parameters.Add("@word", System.Data.DbType.String, 50);
                try
                {
                    lineStream = assembly.GetManifestResourceStream("GalviTia.Install.FilterWords.txt");
                    System.IO.StreamReader reader = new System.IO.StreamReader(lineStream);

                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        if (!String.IsNullOrEmpty(line))
                        {
                            // Indexing line[0] cannot fail here because empty lines are skipped
                            // above.
                            if (line[0] == '~')
                            {
                                line = line.Substring(1);
                                cmd.CommandText = cmdDelete;
                            }
                            else
                            {
                                cmd.CommandText = cmdInsert;
                            }
                            param.Value = line;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                finally
                {
                    if (lineStream != null)
                    {
                        lineStream.Close();
                    }
                }

                conn.Close();
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The install directory comes from the installer context and is used as a prefix for
            // every file path below.
            string path = this.Context.Parameters["path"];
            Microsoft.Win32.RegistryKey softKey = null;
            try
            {
                softKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\GalviTia", true);
                // A port is chosen only when the key is new, so reinstalling keeps the port
                // already stored.
                if (null == softKey)
                {
                    softKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\GalviTia");
                    // The upper bound is exclusive, so the stored port falls between 10000 and
                    // 65534.
                    Int32 port = Port.Next(10000, 65535);
                    softKey.SetValue("Port", port);
                }
                softKey.Close();

                if (!System.IO.Directory.Exists(path + "data"))
                {
                    System.IO.Directory.CreateDirectory(path + "data");
                }
                // For example, "C:\App\" becomes "C:\App\data\word.sdb".
                path = System.IO.Path.Combine(path + "data", "word.sdb");
                // An existing database is left in place, but UpdateWords still runs on it.
                if (!System.IO.File.Exists(path))
                {
                    System.IO.Stream wordStream = null;
                    System.IO.FileStream file = null;
                    System.Reflection.Assembly assembly = Assembly.GetExecutingAssembly();

                    try
                    {
                        wordStream = assembly.GetManifestResourceStream("GalviTia.Install.word.sdb");
                        file = System.IO.File.Create(path);

                        // The buffer is sized to hold the whole embedded resource.
                        Byte[] buffer = new Byte[wordStream.Length];

                        wordStream.Read(buffer, 0, buffer.Length);

                        file.Write(buffer, 0, buffer.Length);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        if (null != wordStream)
                        {
                            wordStream.Close();
                        }
                        if (null != file)
                        {
                            file.Close();
                        }
                    }
                }
                UpdateWords(path);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
            string path = this.Context.Parameters["path"];

            System.Diagnostics.Process process = new System.Diagnostics.Process();

            // The executable is expected directly inside the install path.
            process.StartInfo.FileName = path + @"\rewd.exe";
            process.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
