/*
 * Runs ReadRecordSave against the simulated desk with both test cards bound to holder Alice, signs
 * in, and waits for the LogonClient rows and lock helper switch the service produces under the
 * policy each test writes through CardReg. Dispose stops the loop and waits for its last pass.
 */
using System;
using System.Threading;
using CardLogonClientSerive;
using CardReg = MIREVIK.CardLogon.CardManage.CardReg;
using CardMem = MIREVIK.CardLogon.CardManage.CardMem;
using Xunit;
using Lib = MIREVIK.CardLogon.CPUCard;

public class ServiceTests : IDisposable
{
    ReadRecordSave service;

    public ServiceTests()
    {
        ServiceDesk.Reset();
        // CurrentCardNo is static and would otherwise carry the previous test's card into this
        // one.
        Watch.CurrentCardNo = "";
        ServiceDesk.Rows("insert into LogonCards (CardNo, CardHolderName) values (@p0, 'Alice'), (@p1, 'Alice')", ServiceDesk.CpuCard, ServiceDesk.M1Card);
    }

    public void Dispose()
    {
        service.Working = false;
        Thread.Sleep(4500); // the loop's last pass
    }

    [Fact]
    public void SignInBecomesARecordWithTheHoldersNameAndIsCleared()
    {
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.CpuCard, "alice");

        // The record's DateTime vanishing shows the service consumed the sign-in; the single row
        // carries the holder name from LogonCards next to the logon name.
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.RecordValue("DateTime") == null));
        var rows = ServiceDesk.Rows("select CardHolderName, ComputerLogonName, ActionType from LogonClient");
        Assert.Equal(new object[] { "Alice", "alice", 1L }, Assert.Single(rows));
    }

    [Fact]
    public void CpuCardLeavingTheReaderRunsTheCardLeaveAction()
    {
        CardReg.WriteValue(0, 0, 2);
        TestDesk.PutCard(ServiceDesk.CpuCard);
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.CpuCard, "alice");
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.Rows("select ID from LogonClient").Count == 1));
        // Five seconds with the card still in place must leave the session unlocked; only removal
        // triggers the action.
        Thread.Sleep(5000);
        Assert.False(TestDesk.Has("locked"));

        TestDesk.Remove("card");
        Assert.Equal("-logout", ServiceDesk.LockAction());
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.Rows("select ID from LogonClient where ActionType = 17 and CardNo = @p0", ServiceDesk.CpuCard).Count == 1));
    }

    [Fact]
    public void CardTimeTableFromTheCardEndsTheSessionOutOfHours()
    {
        // Here the service checks the card's own data, written by the library with no period
        // allowing the current time; the result is -shutdown and a row with ActionType 14.
        CardReg.WriteValue(0, 3, 0);
        TestDesk.PutCard(ServiceDesk.CpuCard);
        Lib.CardMem mem = new Lib.CardMem("8888", "alice", "pw", "dom");
        ServiceDesk.FillNeverInHours(mem.ValidTime);
        Lib.Card.WriteFile(mem);
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.CpuCard, "alice");

        Assert.Equal("-shutdown", ServiceDesk.LockAction());
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.Rows("select ID from LogonClient where ActionType = 14").Count == 1));
    }

    [Fact]
    public void M1CardTimeTableFromTheRegistryEndsTheSessionOutOfHours()
    {
        // For the M1 card the data is stored in the registry under its number, encoded with
        // M1Check; out of hours it gives -lockwindow and a row with ActionType 12.
        CardReg.WriteValue(1, 1, 0);
        CardMem mem = new CardMem("8888", "alice", "pw", "dom");
        ServiceDesk.FillNeverInHours(mem.ValidTime);
        CardReg.WriteValue(ServiceDesk.M1Card, mem.ToBytes(ServiceDesk.M1Check));
        service = new ReadRecordSave();
        ServiceDesk.SignIn(ServiceDesk.M1Card, "alice");

        Assert.Equal("-lockwindow", ServiceDesk.LockAction());
        Assert.True(ServiceDesk.WaitFor(() => ServiceDesk.Rows("select ID from LogonClient where ActionType = 12").Count == 1));
    }
}
