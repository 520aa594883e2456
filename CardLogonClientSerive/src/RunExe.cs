/*
 * Makes sure an embedded helper executable exists beside the service, then starts it in the active
 * console user's session with a verb that asks it to lock, log off or shut down. Every public
 * action calls CheckFile before Run, so the helper is written out on first use. Run takes the
 * console session's user token, launches the helper under that token and reports success only
 * through its bool. Exceptions are logged and swallowed.
 */
using Cjwdev.WindowsApi;
using System;

namespace CardLogonClientSerive
{
    class RunExe
    {
        public static string ExeFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LockWin.exe");

        public static void CheckFile()
        {
            Log.Add(ExeFileName);
            // The file is written only when it is missing; an existing file at this path is used
            // as it is and never compared with the embedded bytes.
            if (!System.IO.File.Exists(ExeFileName))
            {
                byte[] Data = Properties.Resources.LockWin;
                Log.Add("f size=" + Data.Length.ToString());
                using (System.IO.FileStream f = new System.IO.FileStream(ExeFileName, System.IO.FileMode.Create))
                {
                    f.Write(Data, 0, Data.Length);
                    f.Flush();
                    f.Close();
                }
            }
            else
            {
                Log.Add("File Exist");
            }
        }

        public static void LockWindows()
        {
            try
            {
                Log.Add("Check 1");
                CheckFile();
                Log.Add("Check 2");
                // Run passes this whole string as the command line, so it repeats the program name
                // before the verb, as Windows command lines expect.
                Run(ExeFileName, "LockWin -lockwindow");
                Log.Add("Check 3");
            }
            catch (Exception ex)
            {
                Log.Add(ex.ToString());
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
            // A failed first launch is retried exactly once after one second, and the second
            // result is ignored.
            if (!Run(ExeFileName, "LockWin -logoutwindow"))
            {
                System.Threading.Thread.Sleep(1000);
                Run(ExeFileName, "LockWin -logoutwindow");
            }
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

        public static bool Run(string FileName,string Param="")
        {
            bool result = false;
            try
            {
                Log.Add(FileName);
                Log.Add(Param);
                IntPtr ptoken = IntPtr.Zero;

                // ptoken stays IntPtr.Zero if no token is obtained, and the close step below is
                // then skipped.
                ApiDefinitions.WTSQueryUserToken(ApiDefinitions.WTSGetActiveConsoleSessionId(), ref ptoken);

                ApiDefinitions.PROCESS_INFORMATION pi = new ApiDefinitions.PROCESS_INFORMATION();
                ApiDefinitions.STARTUPINFO si = new ApiDefinitions.STARTUPINFO();
                // Win32 requires cb to hold the structure's size before a STARTUPINFO is passed
                // in.
                si.cb = (uint)System.Runtime.InteropServices.Marshal.SizeOf(si);

                result = ApiDefinitions.CreateProcessAsUser(ptoken, FileName, Param, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref si, out pi);

                if (ptoken != IntPtr.Zero)
                    ApiDefinitions.CloseHandle(ptoken);
                if (result)
                {
                    ApiDefinitions.CloseHandle(pi.hProcess);
                    ApiDefinitions.CloseHandle(pi.hThread);
                }
                Log.Add("执行完");
                Log.Add(pi.ToString());
            }
            catch (Exception ex)
            {
                result = false;
                Log.Add(ex.ToString());
                return result;
            }
            return result;
        }
    }
}
