/*
 * Stand-in for the Windows credential provider's part in a card sign-in, which only Windows' logon
 * screen can run: CredProvider.exe CARDNO USERNAME [RESULT] writes the Record values CardNo,
 * UserName, Result (default 0) and DateTime (now) that the service reads and clears.
 */
using System;
using Microsoft.Win32;

static class CredProvider
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: CredProvider.exe CARDNO USERNAME [RESULT]");
            return 1;
        }
        RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(@"Software\MIREVIK\WinLogon\Record");
        key.SetValue("CardNo", args[0]);
        key.SetValue("UserName", args[1]);
        key.SetValue("Result", args.Length > 2 ? args[2] : "0");
        key.SetValue("DateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        key.Close();
        return 0;
    }
}
