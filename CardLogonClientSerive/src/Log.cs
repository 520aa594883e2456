/*
 * Logging entry point called throughout the service; both Add overloads hand on to lg.Add, which
 * writes only when the service was started with the log argument.
 */
using Microsoft.Win32;

namespace CardLogonClientSerive
{
    static public class Log
    {
        public static bool NeedAddLog = false;

        static public void Add(string strLog)
        {
            lg.Add(strLog);
        }           

        static public void Add(byte[] Data)
        {
            lg.Add(Data);
        }

        private static readonly object obj = new object();
    }
}
