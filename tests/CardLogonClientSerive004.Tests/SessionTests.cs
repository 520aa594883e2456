using System;
using System.Threading;
using CardLogonClientSerive;
using Xunit;

public class SessionTests
{
    public SessionTests() => TestDesk.Reset();

    [Fact]
    public void SessionIsUnlockedUntilTheLockedFileExists()
    {
        Assert.True(Winstatus.GetWinStatusUnLocked());
        TestDesk.Write("locked", "");
        Assert.False(Winstatus.GetWinStatusUnLocked());
    }

    public static bool WaitFor(Func<bool> done, int seconds = 20)
    {
        for (int i = 0; i < seconds * 10 && !done(); i++) Thread.Sleep(100);
        return done();
    }

    [Theory]
    [InlineData("LockWindows", "-lockwindow")]
    [InlineData("Logout", "-logout")]
    [InlineData("LogoutByWindow", "-logoutwindow")]
    [InlineData("ShutDown", "-shutdown")]
    [InlineData("ShutDownByWindow", "-shutdownwindow")]
    public void EachActionRunsTheHelperWithItsSwitch(string action, string expected)
    {
        System.IO.File.Delete(RunExe.ExeFileName);
        typeof(RunExe).GetMethod(action).Invoke(null, null);

        Assert.True(System.IO.File.Exists(RunExe.ExeFileName));
        Assert.True(WaitFor(() => TestDesk.Has("locked")));
        string[] lines = TestDesk.Read("LockWin.log").Trim().Split('\n');
        Assert.Single(lines);
        Assert.EndsWith(" " + expected, lines[0]);
    }
}
