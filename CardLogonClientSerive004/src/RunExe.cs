/*
 * Starts a helper executable in the signed-in user's console session to lock, sign out or shut
 * down. Each action first makes sure the executable exists beside the service, writing it from an
 * embedded resource when it is missing. It then calls Run with a command line naming the action.
 * Run takes the active console session's user token and creates the process with it, so the helper
 * runs on the user's desktop rather than in the service's session.
 */
using System;
using System.Runtime.InteropServices;
using Cjwdev.WindowsApi;

namespace CardLogonClientSerive
{
    class RunExe
    {
        public static string ExeFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LockWin.exe");

        public static void CheckFile()
        {
            lg.Add(ExeFileName);
            // An existing file is kept as it is and is not compared with the resource.
            if (!System.IO.File.Exists(ExeFileName))
            {
                byte[] bts = Properties.Resources.LockWin;
                lg.Add("f size="+bts.Length.ToString());

                using (System.IO.FileStream f = new System.IO.FileStream(ExeFileName, System.IO.FileMode.Create))
                {
                    f.Write(bts, 0, bts.Length);
                    f.Flush();
                    f.Close();
                }
            }
            else
            {
                lg.Add("File Exist");
            }
        }
        public static void LockWindows()
        {
            // Only this wrapper catches failures from CheckFile; the other actions let them reach
            // the caller.
            try
            {
                lg.Add("Check 1");
                CheckFile();
                lg.Add("Check 2");
                // The command line begins with the program name, so the helper sees the switch as
                // its first argument.
                Run(ExeFileName,"LockWin -lockwindow");
                lg.Add("Check 3");
            }
            catch(Exception ept)
            {
                lg.Add(ept.ToString());
            }
        }

        public static void Logout()
        {
            CheckFile();
            Run(ExeFileName, "LockWin -logout");
        }

        public static void LogoutByWindow()
        {
            CheckFile();
            Run(ExeFileName, "LockWin -logoutwindow");
        }

        public static void ShutDown()
        {
            CheckFile();
            Run(ExeFileName, "LockWin -shutdown");
        }

        public static void ShutDownByWindow()
        {
            CheckFile();
            Run(ExeFileName, "LockWin -shutdownwindow");
        }

        public static void Run(string FileName, string Param = "")
        {
            try
            {
                lg.Add(FileName);
                lg.Add(Param);
                IntPtr hTokenDup = IntPtr.Zero;
                // The process gets the console user's token, so it belongs to the logged-on user;
                // the token handle is closed once creation has been attempted.
                uint sessionId = ApiDefinitions.WTSGetActiveConsoleSessionId();
                ApiDefinitions.WTSQueryUserToken(sessionId, ref hTokenDup);

                ApiDefinitions.PROCESS_INFORMATION pInfo = new ApiDefinitions.PROCESS_INFORMATION();
                ApiDefinitions.STARTUPINFO sInfo = new ApiDefinitions.STARTUPINFO();

                sInfo.cb = (uint)Marshal.SizeOf(sInfo);
                bool created = ApiDefinitions.CreateProcessAsUser(hTokenDup, FileName, Param, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref sInfo, out pInfo);
                if (hTokenDup != IntPtr.Zero)
                    ApiDefinitions.CloseHandle(hTokenDup);
                if (created)
                {
                    ApiDefinitions.CloseHandle(pInfo.hProcess);
                    ApiDefinitions.CloseHandle(pInfo.hThread);
                }

                lg.Add(created ? "执行完" : "CreateProcessAsUser failed");
                lg.Add(pInfo.ToString());
            }
            catch(Exception ept)
            {
                lg.Add(ept.ToString());
            }
        }
    }
}
