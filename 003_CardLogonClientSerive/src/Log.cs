/*
 * Logging entry point called throughout the service; both Add overloads have empty bodies, so
 * logged text goes nowhere.
 */
using Microsoft.Win32;

namespace CardLogonClientSerive
{
    static public class Log
    {
        public static bool NeedAddLog = false;

        static public void Add(string strLog)
        {
        }           

        static public void Add(byte[] Data)
        {
        }

        private static readonly object obj = new object();
    }
}
