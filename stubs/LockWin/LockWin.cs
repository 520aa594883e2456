/*
 * Stand-in for the helper program LockWin.exe that the service embeds and starts to lock, log off
 * or shut down Windows. It appends its switch (-lockwindow, -logout, -logoutwindow, -shutdown,
 * -shutdownwindow) with the time to LockWin.log in the simulated desk's folder and creates the file
 * `locked` there: after any of them the session is locked or gone.
 */
using System;
using System.IO;

static class LockWin
{
    static void Main(string[] args)
    {
        string dir = Environment.GetEnvironmentVariable("CARDLOGON_STUBS");
        if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "cardlogon-stubs");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, "LockWin.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + string.Join(" ", args) + "\n");
        File.WriteAllText(Path.Combine(dir, "locked"), "");
    }
}
