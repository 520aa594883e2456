/*
 * Drives the card sign-in service end to end against the simulated desk. Each test resets the desk
 * and binds a CPU card to holder Alice in LogonCards, then starts ReadRecordSave, writes a sign-in
 * through ServiceDesk.SignIn and polls the database and the lock helper for what the service's
 * background loop writes. Besides the sign-in row (ActionType 1), the service keeps a second row
 * in LogonClient, read here through Hold, whose ActionType and DataStatus change as the session
 * goes on and ends. Dispose stops that loop so it cannot run on into the next test.
 */
using System;
using System.IO;
using System.Threading;
using CardLogonClientSerive;
using Xunit;
using CardReg = MIREVIK.CardLogon.CardManage.CardReg;
using CardMem = MIREVIK.CardLogon.CardManage.CardMem;
using Lib = MIREVIK.CardLogon.CPUCard;

public class ServiceTests : IDisposable
{
    /// <summary>
    /// Stays null in the tests that never start the service, which is why Dispose checks it first.
    /// </summary>
    ReadRecordSave service;

    public ServiceTests()
    {
        ServiceDesk.Reset();
        ServiceDesk.Rows("insert into LogonCards (CardNo, CardHolderName) values (@p0, 'Alice')", ServiceDesk.CpuCard);
    }

    public void Dispose()
    {
        if (service == null) return;
        service.Working = false;
        Thread.Sleep(4500); // the loop's last pass
    }

    /// <summary>
    /// Reads one column of the first LogonClient row that is not a sign-in row, as a string so it
    /// compares against text such as "17"; indexing [0] throws if no such row exists yet.
    /// </summary>
    string Hold(string column) => Convert.ToString(ServiceDesk.Rows("select " + column + " from LogonClient where ActionType <> 1")[0][0]);

    [Fact]
    public void SignInKeepsAHoldRowCurrentUntilTheCardLeaves()
    {
        // Sets the policy the service reads from the registry; with this setting, taking the card
        // out later leads to -logout.
        CardReg.WriteValue(0, 0, 2);
        TestDesk.PutCard(ServiceDesk.CpuCard);
        Lib.Card.WriteFile(new Lib.CardMem("8888", "alice", "pw", "dom"));
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.CpuCard, "alice");

        // Two rows means the sign-in row plus the hold row, and the record's DateTime being gone
        // shows the service read and cleared the sign-in.
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.Rows("select ID from LogonClient").Count == 2));
        Assert.Null(ServiceDesk.RecordValue("DateTime"));
        Assert.Equal(new object[] { "Alice", 0L }, ServiceDesk.Rows("select CardHolderName, DataStatus from LogonClient where ActionType = 1")[0]);
        Assert.Equal(new object[] { "Alice", 21L, 3L }, ServiceDesk.Rows("select CardHolderName, ActionType, DataStatus from LogonClient where ActionType <> 1")[0]);
        string firstEnd = Hold("LogoutTime");
        // The hold row's LogoutTime moves on while the card stays in the reader, so the service
        // refreshes that row on later passes rather than writing it once.
        Assert.True(ServiceDesk.WaitFor(() => Hold("LogoutTime") != firstEnd));

        // Taking the card out ends the session: the helper runs with -logout and the hold row is
        // rewritten to ActionType 17 with DataStatus back at 0.
        TestDesk.Remove("card");
        Assert.Equal("-logout", ServiceDesk.LockAction());
        Assert.True(ServiceDesk.WaitFor(() => Hold("ActionType") == "17"));
        Assert.Equal("0", Hold("DataStatus"));
    }

    [Fact]
    public void M1CardTimeTableFromTheDatabaseEndsTheSessionOutOfHours()
    {
        CardReg.WriteValue(1, 4, 1);
        TestDesk.PutCard(ServiceDesk.CpuCard);
        CardMem mem = new CardMem("8888", "alice", "pw", "dom");
        // No period allows the current time, and this M1 card's data exists only in
        // LogonCards.CardInfoByte, encoded with M1Check, so the service has to fetch it from the
        // database.
        ServiceDesk.FillNeverInHours(mem.ValidTime);
        ServiceDesk.Rows("insert into LogonCards (CardNo, CardHolderName, CardInfoByte) values (@p0, 'Bob', @p1)", ServiceDesk.M1Card, mem.ToBytes(ServiceDesk.M1Check));
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.M1Card, "bob");

        // Out of hours gives -shutdownwindow, and the hold row closes as ActionType 15.
        Assert.Equal("-shutdownwindow", ServiceDesk.LockAction());
        Assert.True(ServiceDesk.WaitFor(() => Hold("ActionType") == "15"));
        Assert.Equal("0", Hold("DataStatus"));
    }

    [Fact]
    public void StartCompletesHoldRowsLeftByAnEarlierRun()
    {
        // A hold row with DataStatus 3, as a stopped run would leave it; the constructor alone
        // must set it to 0, since the check below runs at once without WaitFor.
        ServiceDesk.Rows("insert into LogonClient (CardNo, ActionType, DataStatus) values (@p0, 21, 3)", ServiceDesk.CpuCard);
        service = new ReadRecordSave();
        Assert.Equal("0", Hold("DataStatus"));
    }

    [Fact]
    public void TryUpdateGivesTheDatabaseItsMissingTables()
    {
        // With FileMon dropped, AddFileMon can only succeed if TryUpdate recreated the table; the
        // insert then returns 1.
        ServiceDesk.Rows("drop table FileMon");
        DataConn conn = new DataConn();
        conn.DBOpen();
        conn.TryUpdate();
        Assert.Equal(1, conn.AddFileMon("1", "alice", 256, "E:\\"));
        conn.DBClose();
    }

    [Fact]
    public void HoldRowIdStaysTheHoldRowsWhileFileEventsInsert()
    {
        // Seeding FileMon at ID 100000 keeps its ids far from LogonClient's, so an id from a file
        // insert on the shared connection handed back by AddRecord_Hold would show in the list.
        ServiceDesk.Rows("insert into FileMon (ID) values (100000)");
        DataConn conn = new DataConn();
        conn.DBOpen();
        var files = System.Threading.Tasks.Task.Run(() => { for (int i = 0; i < 200; i++) conn.AddFileMon("1", "alice", 1, "E:\\f"); });
        var ids = new System.Collections.Generic.List<long>();
        for (int i = 0; i < 100; i++) ids.Add(conn.AddRecord_Hold(ServiceDesk.CpuCard, "alice", "", "", 0, 0));
        files.Wait();
        conn.DBClose();
        // Every returned id must match the LogonClient ids exactly and in order, while 200 file
        // inserts run on the same DataConn from another task.
        Assert.Equal(ServiceDesk.Rows("select ID from LogonClient order by ID").ConvertAll(r => (long)r[0]), ids);
    }

    [Fact]
    public void LogArgumentWritesTheLogFile()
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
        File.Delete(log);
        // OnStart and OnStop are not public, so the test calls them through reflection as the
        // service host would.
        var start = typeof(ZENLETECClientSvr).GetMethod("OnStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var stop = typeof(ZENLETECClientSvr).GetMethod("OnStop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        try
        {
            var svc = new ZENLETECClientSvr();
            Assert.Equal("MIREVIK Logon", svc.ServiceName);
            // With the nolog argument no log.txt appears even after five seconds; with log it
            // appears and gains a RegTime: entry.
            start.Invoke(svc, new object[] { new[] { "nolog" } });
            Thread.Sleep(5000);
            Assert.False(File.Exists(log));
            stop.Invoke(svc, null);

            svc = new ZENLETECClientSvr();
            start.Invoke(svc, new object[] { new[] { "log" } });
            Assert.True(ServiceDesk.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("RegTime:")));
            stop.Invoke(svc, null);
            Thread.Sleep(4500);
        }
        finally
        {
            // NeedAddLog is static, so it is cleared here or later tests in the same process would
            // keep writing the log.
            lg.NeedAddLog = false;
        }
    }
}
