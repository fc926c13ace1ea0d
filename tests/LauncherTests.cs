/*
 * Runs AlcStarter.exe under mono and checks that it exits with 0 and starts /Program
 * Files/ALC2007/alcExec.exe only while that file exists. The file is a shell script that writes
 * "ran" into a record file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class LauncherTests
    {
        static int RunLauncher()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlcStarter.exe");
            // The path is wrapped in quotes so that mono gets it as one argument even when the
            // base folder holds spaces.
            using (Process launcher = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                launcher.WaitForExit();
                return launcher.ExitCode;
            }
        }

        [Fact]
        public void StartsAlcExecOnlyWhereItExists()
        {
            using (Scratch temp = new Scratch())
            using (Scratch programs = new Scratch("/Program Files/ALC2007"))
            {
                string record = Path.Combine(temp.Folder, "ran");
                string alcExec = programs.Script("alcExec.exe", "echo ran > '" + record + "'");
                Assert.Equal(0, RunLauncher());
                Assert.Equal("ran", Scratch.WaitFor(record));

                File.Delete(record);
                File.Delete(alcExec);
                Assert.Equal(0, RunLauncher());
                // The script writes asynchronously. A fixed wait gives it time to write the record
                // if the launcher did start it, before its absence is asserted.
                Thread.Sleep(1000);
                Assert.False(File.Exists(record));
            }
        }
    }
}
