/*
 * Asks a remote update service whether a newer build exists. HasUpdate sends the OS architecture
 * to the service's GetVersionX call, copies the first four returned strings into a Soft record,
 * and returns true only when that build number exceeds the local one.
 */
using System;
using GalviTia.Remoting;

namespace GalviTia.Data
{
    public class SoftUpdate
    {
        private static int SoftNo = 108;

        public bool HasUpdate(out Soft soft)
        {
            soft = new Soft();
            try
            {
                WebServiceProxy webProxy = WebServiceProxy.ServiceInstance(Settings.UpdateUrl);
                string[] files = webProxy.Invoke("GetVersionX", new object[] { ResourceHelper.OSArchitecture }) as string[];
                // Fewer than four entries returns false with soft left at its defaults.
                if (files.Length < 4)
                    return false;
                soft.DownId = int.Parse(files[0]);
                soft.SoftNo = int.Parse(files[1]);
                soft.Version = files[2];
                soft.FileName = files[3];
                
                // With the local value 108, a returned 109 gives true and 108 gives false.
                return soft.SoftNo > SoftNo;
            }
            catch { }
            return false;
        }

        public class Soft
        {
            private int downId;

            public int DownId
            {
                get { return downId; }
                set { downId = value; }
            }
            private int softNo;

            public int SoftNo
            {
                get { return softNo; }
                set { softNo = value; }
            }
            private string version;

            public string Version
            {
                get { return version; }
                set { version = value; }
            }
            private string fileName;

            public string FileName
            {
                get { return fileName; }
                set { fileName = value; }
            }

        }
    }
}
