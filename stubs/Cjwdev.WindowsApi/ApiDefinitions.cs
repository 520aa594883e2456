/*
 * Stand-in for the third-party Cjwdev.WindowsApi library, which no registry serves: only the
 * ApiDefinitions members that RunExe calls. There is no user token to take here, so
 * CreateProcessAsUser starts the program in this session, passing the command line after the
 * program name as its arguments.
 */
using System;
using System.Diagnostics;

namespace Cjwdev.WindowsApi
{
    public class ApiDefinitions
    {
        public struct STARTUPINFO
        {
            public uint cb;
        }

        /// <summary>No kernel handles exist here, so hProcess and hThread stay zero.</summary>
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
        }

        /// <summary>The one desk has one console session, session 1.</summary>
        public static uint WTSGetActiveConsoleSessionId()
        {
            return 1;
        }

        public static bool WTSQueryUserToken(uint SessionId, ref IntPtr phToken)
        {
            phToken = IntPtr.Zero;
            return true;
        }

        public static bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation)
        {
            lpProcessInformation = new PROCESS_INFORMATION();
            string args = (lpCommandLine ?? "").Trim();
            int space = args.IndexOf(' ');
            args = space < 0 ? "" : args.Substring(space + 1);
            try
            {
                Process p = Process.Start(new ProcessStartInfo(lpApplicationName, args) { UseShellExecute = false, WorkingDirectory = lpCurrentDirectory ?? "" });
                lpProcessInformation.dwProcessId = p.Id;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CloseHandle(IntPtr hObject)
        {
            return true;
        }
    }
}
