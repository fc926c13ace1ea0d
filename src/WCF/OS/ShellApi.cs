/*
 * Wraps coredll.dll calls for launching and terminating processes, creating shortcuts, adding or
 * removing Startup-folder shortcuts, and resolving special folder paths. Start copies its strings
 * into native LocalAlloc buffers because SHELLEXECUTEEX holds raw pointers rather than managed
 * strings. It frees those buffers after the call and hands back the process handle. AutoStart
 * builds on CreateShortCut. All members are static and share no state.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace WCF.OS
{
    public class ShellApi
    {
        [DllImport("coredll.dll", EntryPoint = "SHCreateShortcut")]
        private static extern bool SHCreateShortcut(string shortcut, string target);
        [DllImport("coredll.dll", EntryPoint = "LocalAlloc")]
        private static extern IntPtr LocalAlloc(uint uFlags, uint Bytes);
        [DllImport("coredll", EntryPoint = "LocalFree")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        [DllImport("coredll", EntryPoint = "ShellExecuteEx")]
        private static extern int ShellExecuteEx(SHELLEXECUTEEX ex);
        
        [DllImport("coredll.dll", SetLastError=true)]
        internal static extern int CloseHandle(IntPtr hObject);
        [DllImport("coredll.dll", SetLastError=true)]
        internal static extern bool TerminateProcess(IntPtr hProcess, int uExitCode);
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern IntPtr OpenProcess(uint fdwAccess, bool fInherit, int IDProcess);

        [DllImport("coredll.dll", EntryPoint = "SHGetSpecialFolderPath", SetLastError = true)]
        private static extern bool SHGetSpecialFolderPath(int hwndOwner, StringBuilder lpszPath, CSIDL nFolder, bool fCreate);

        /// <summary>
        /// These values go unchanged to SHGetSpecialFolderPath as the folder id; the launcher uses
        /// PROGRAM_FILES (38).
        /// </summary>
        public enum CSIDL
        {
            DESKTOP = 0,
            PROGRAMS = 2,
            PERSONAL = 5,
            FAVORITES = 6,
            STARTUP = 7,
            CONTROLS = 3,
            PRINTERS = 4,
            RECENT = 8,
            SENDTO = 9,
            FONTS = 20,
            PROGRAM_FILES = 38,
            WINDOWS = 36,
        }
        private enum MemoryAllocFlags
        {
            Fixed = 0,
            ZeroInit = 0x0040,
            LPtr = 0x0040
        }
        /// <summary>
        /// Throws instead of returning a null pointer, so callers never copy into a failed
        /// allocation.
        /// </summary>
        private static IntPtr localAlloc(MemoryAllocFlags uFlags, int uBytes)
        {
            // Zero-initialised memory keeps the last two bytes zero, which Start relies on as the
            // string terminator.
            IntPtr intPointer = LocalAlloc((uint)MemoryAllocFlags.ZeroInit, (uint)uBytes);
            if (intPointer == IntPtr.Zero)
                throw new Exception("Out of memory!");

            return intPointer;
        }

        #region API Wrapper

        /// <summary>
        /// Sequential layout keeps the fields in native order. Because it is a class, the
        /// marshaller passes it by reference. cbSize 60 is 15 four-byte fields, counting pointers
        /// as 4 bytes. fMask 0x40 is SEE_MASK_NOCLOSEPROCESS, which asks the call to fill hProcess.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SHELLEXECUTEEX
        {
            public uint cbSize = 60;
            public uint fMask = 0x00000040;
            public IntPtr hwnd = IntPtr.Zero;
            public IntPtr lpVerb = IntPtr.Zero;
            public IntPtr lpFile = IntPtr.Zero;
            public IntPtr lpParameters = IntPtr.Zero;
            public IntPtr lpDirectory = IntPtr.Zero;
            public int nShow = 0;
            public IntPtr hInstApp = IntPtr.Zero;
            public IntPtr lpIDList = IntPtr.Zero;
            public IntPtr lpClass = IntPtr.Zero;
            public IntPtr hkeyClass = IntPtr.Zero;
            public uint dwHotKey = 0;
            public IntPtr hIcon = IntPtr.Zero;
            public IntPtr hProcess = IntPtr.Zero;
           
        }
        

        public static IntPtr Start(string fileName, string parameters, bool flShow)
        {
            int intSize;
            SHELLEXECUTEEX ex = new SHELLEXECUTEEX();

            // UTF-16 uses two bytes per char, plus two for the terminator. For "abc" that is 3*2+2
            // = 8 bytes: 6 are copied and the last 2 stay zero.
            intSize = (fileName.Length * 2) + 2;
            IntPtr fileData = localAlloc(MemoryAllocFlags.ZeroInit, intSize);
            Marshal.Copy(Encoding.Unicode.GetBytes(fileName), 0, fileData, intSize - 2);

            intSize = (parameters.Length * 2) + 2;
            IntPtr paramData = localAlloc(MemoryAllocFlags.ZeroInit, intSize);
            Marshal.Copy(Encoding.Unicode.GetBytes(parameters), 0, paramData, intSize - 2);

            ex.lpFile = fileData;
            ex.lpParameters = paramData;
            // 1 is SW_SHOWNORMAL and 0 is SW_HIDE.
            ex.nShow = flShow ? 1 : 0;

            ShellExecuteEx(ex);

            // Both buffers are freed once the call returns, and the struct's pointers are not read
            // afterward.
            LocalFree(fileData);
            LocalFree(paramData);
            
            // The process handle is handed to the caller as is, and nothing here closes it.
            return ex.hProcess;
        }

        
        /// <summary>
        /// Runs with no parameters and a hidden window.
        /// </summary>
        public static IntPtr Start(string fileName)
        {
            return Start(fileName, "", false);
        }


        /// <summary>
        /// Opens with access 1 (PROCESS_TERMINATE) and ends the process with exit code 0, then
        /// closes the opened handle. Returns false when the open fails.
        /// </summary>
        public static bool KillProcess(IntPtr processId)
        {         
            bool flStatus = false;
            try
            {
                IntPtr processHandle = OpenProcess(1, false, (int)processId);
                if (processHandle != IntPtr.Zero)
                {
                    flStatus = TerminateProcess(processHandle, 0);
                    CloseHandle(processHandle);
                }

                return flStatus;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void CreateShortCut(string shortcut, string target)
        {

            // Quoting the target keeps a path with spaces as a single token.
            SHCreateShortcut(shortcut, "\"" + target + "\"");
        }

        /// <summary>
        /// The shortcut name is the file name without its extension plus ".lnk", so "\Program
        /// Files\ALC2007\alcExec.exe" becomes "alcExec.lnk". It is created only if absent and
        /// deleted only if present, so repeated calls change nothing.
        /// </summary>
        public static void AutoStart(string file, bool register)
        {
            string shortcut = Path.GetFileNameWithoutExtension(file) + ".lnk";
            if (register)
            {
                if (!File.Exists(@"\Storage\windows\StartUp\" + shortcut))
                {
                    CreateShortCut(@"\Storage\windows\StartUp\" + shortcut, file);
                }
            }
            else
            {
                if (File.Exists(@"\Storage\windows\StartUp\" + shortcut))
                {
                    File.Delete(@"\Storage\windows\StartUp\" + shortcut);
                }
            }

        }

        /// <summary>
        /// Fills a 255-char buffer. fCreate is false, so a missing folder is not created. Failure
        /// throws with the Win32 error code.
        /// </summary>
        public static string GetSpecialFolderPath(CSIDL nCSIDL)
        {
            StringBuilder stringBuilder = new StringBuilder(255);
            try
            {
                if (!SHGetSpecialFolderPath(0, stringBuilder, nCSIDL, false))
                {
                    throw new Exception("Error code : " + Marshal.GetLastWin32Error().ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return stringBuilder.ToString();
        }
        #endregion
    }

}
