// What the service tests share: a sign-in through the credential provider's stand-in, the test database
// beside the tests (laid by the build from the schema), and waiting for the service's own timers.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

static class ServiceDesk
{
    public const string CpuCard = "0102030400000000";
    public const string M1Card = "67305985"; // the first 4 bytes of CpuCard as a little-endian UInt32
    public const byte M1Check = 1 ^ 2 ^ 3 ^ 4;
    public const int NeverInHours = 0x173B0000; // 23:59 to 00:00: a window that contains no minute

    public static void FillNeverInHours(int[,] validTime)
    {
        for (int day = 0; day < 7; day++)
            for (int w = 0; w < 3; w++)
                validTime[day, w] = NeverInHours;
    }

    public static void Reset()
    {
        TestDesk.Reset();
        foreach (string table in new[] { "LogonCards", "LogonClient", "FileMon" })
            Rows("delete from " + table);
    }

    /// <summary>Lets the service that the test started poll once, then signs in from another process,
    /// the credential provider's stand-in that the build lays in bin/.</summary>
    public static void SignIn(string cardNo, string userName)
    {
        Thread.Sleep(4000);
        var start = new ProcessStartInfo(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin/CredProvider.exe")), cardNo + " " + userName) { UseShellExecute = false };
        using (Process credProvider = Process.Start(start))
            credProvider.WaitForExit();
    }

    public static object RecordValue(string name)
    {
        using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(@"Software\MIREVIK\WinLogon\Record"))
            return key.GetValue(name);
    }

    public static List<object[]> Rows(string sql, params object[] values)
    {
        var rows = new List<object[]>();
        using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CardLogonData.db")))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
        }
        return rows;
    }

    public static bool WaitFor(Func<bool> done, int seconds = 30)
    {
        for (int i = 0; i < seconds * 10 && !done(); i++) Thread.Sleep(100);
        return done();
    }

    /// <summary>Waits for the LockWin stand-in's one line and returns its switch.</summary>
    public static string LockAction()
    {
        WaitFor(() => TestDesk.Has("locked"));
        string[] lines = TestDesk.Read("LockWin.log").Trim().Split('\n');
        return lines.Length == 1 ? lines[0].Substring(lines[0].LastIndexOf(' ') + 1) : string.Join("|", lines);
    }
}
