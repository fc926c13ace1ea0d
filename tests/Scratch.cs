using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A folder that a test makes, with the folders above it that were missing; they are
    /// removed again on Dispose.
    /// </summary>
    sealed class Scratch : IDisposable
    {
        [DllImport("libc")]
        static extern int chmod(string path, int mode);

        readonly string top;
        public readonly string Folder;

        public Scratch(string folder = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            for (string dir = Folder; !Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
                top = dir;
            Directory.CreateDirectory(Folder);
        }

        public string Script(string name, string body)
        {
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file, "#!/bin/sh\n" + body + "\n");
            chmod(file, Convert.ToInt32("755", 8));
            return file;
        }

        /// <summary>
        /// The text a started script wrote to file, or null when none came within ten seconds.
        /// </summary>
        public static string WaitFor(string file)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                if (File.Exists(file) && new FileInfo(file).Length > 0)
                    return File.ReadAllText(file).Trim();
            return null;
        }

        public void Dispose()
        {
            if (top != null)
                Directory.Delete(top, true);
        }
    }
}
