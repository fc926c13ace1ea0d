/*
 * Forces the device into the on power state, then looks for ALC2007\alcExec.exe under the Program
 * Files folder, first on the main file system and then under each storage card root from
 * Storage.GetCardNames. It launches the first copy it finds through ShellApi.Start. If no copy
 * exists, nothing is launched.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WCF.OS;
using System.IO;
using System.Collections;


namespace AlcStarter
{
    class Program
    {
        # region POWER
        const uint POWER_FORCE = 0x00001000;
        const uint POWER_ON = 0x00010000;

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int SetSystemPowerState(IntPtr psState, uint flags, uint Options);
        #endregion

        

        static void Main(string[] args)
        {
            try
            {
                PowerOn();
               string[] cardNames = Storage.GetCardNames();
               ArrayList roots = new ArrayList(cardNames.Length + 1);
               string prefix = ShellApi.GetSpecialFolderPath(ShellApi.CSIDL.PROGRAM_FILES);
               // The empty root comes first, so the built-in copy wins over any card copy. For
               // example, with prefix "\Program Files" and card "\SD Card", "\Program
               // Files\ALC2007\alcExec.exe" is tried before "\SD Card\Program
               // Files\ALC2007\alcExec.exe".
               roots.Add(@"");
               roots.AddRange(cardNames);
               
               string execFile = "";
               foreach (string path in roots)
               {                           
                    execFile = path + prefix + @"\ALC2007\alcExec.exe";
                    if (File.Exists(execFile))
                        break;
               }

               // When no candidate exists, execFile still holds the last path tried, so its
               // existence is checked again before launching.
               if (File.Exists(execFile))
               {
                   ShellApi.Start(execFile);
               }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void PowerOn()
        {
            // A nonzero return counts as failure, and the message carries the Win32 error code.
            if (SetSystemPowerState(IntPtr.Zero, POWER_ON, POWER_FORCE) != 0)
            {
                throw new Exception("Error code : " + Marshal.GetLastWin32Error().ToString());
            }
        }
    }
}
