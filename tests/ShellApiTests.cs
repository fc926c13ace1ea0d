/*
 * Exercises ShellApi on a Unix-like host by starting shell scripts, killing a started process,
 * adding and removing a startup shortcut, and resolving special folders. Scripts live in Scratch
 * folders and report through files that Scratch.WaitFor polls.
 */
using System;
using System.IO;
using WCF.OS;
using Xunit;

namespace Tests
{
    public class ShellApiTests
    {
        [Fact]
        public void StartHandsParametersOnAndReturnsTheProcess()
        {
            using (Scratch temp = new Scratch())
            {
                string record = Path.Combine(temp.Folder, "args");
                string script = temp.Script("args.sh", "echo \"$#:$1:$2\" > '" + record + "'");
                // The script prints its argument count and first two arguments, so "one two" must
                // arrive split in two.
                Assert.NotEqual(IntPtr.Zero, ShellApi.Start(script, "one two", false));
                Assert.Equal("2:one:two", Scratch.WaitFor(record));
                // A missing file yields IntPtr.Zero rather than an exception.
                Assert.Equal(IntPtr.Zero, ShellApi.Start(Path.Combine(temp.Folder, "missing.exe")));
            }
        }

        [Fact]
        public void KillProcessEndsARunningProcessOnce()
        {
            using (Scratch temp = new Scratch())
            {
                IntPtr process = ShellApi.Start(temp.Script("sleep.sh", "exec sleep 30"));
                Assert.True(ShellApi.KillProcess(process));
                // The returned value is used as the process id, so a missing /proc entry means the
                // process has ended.
                Assert.False(Directory.Exists("/proc/" + process));
                Assert.False(ShellApi.KillProcess(process));
            }
        }

        [Fact]
        public void AutoStartAddsTheShortcutOnceAndRemovesIt()
        {
            using (new Scratch("/Storage/windows/StartUp"))
            {
                string shortcut = "/Storage/windows/StartUp/wcfTest.lnk";
                string file = @"\Program Files\ALC2007\wcfTest.exe";
                string target = "\"" + file + "\"";
                ShellApi.AutoStart(file, true);
                // The shortcut holds the quoted target's length, '#', and the quoted target. Here
                // that is 36 characters, giving "36#" before it.
                Assert.Equal(target.Length + "#" + target, File.ReadAllText(shortcut));
                // A second call whose file name matches leaves the existing shortcut as it was.
                ShellApi.AutoStart(@"\Other\wcfTest.exe", true);
                Assert.Equal(target.Length + "#" + target, File.ReadAllText(shortcut));
                ShellApi.AutoStart(file, false);
                Assert.False(File.Exists(shortcut));
            }
        }

        [Fact]
        public void GetSpecialFolderPathThrowsForAFolderTheDeviceLacks()
        {
            Assert.Equal(@"\Program Files", ShellApi.GetSpecialFolderPath(ShellApi.CSIDL.PROGRAM_FILES));
            Exception error = Assert.Throws<Exception>(() => ShellApi.GetSpecialFolderPath(ShellApi.CSIDL.CONTROLS));
            Assert.StartsWith("Error code : ", error.Message);
        }
    }
}
