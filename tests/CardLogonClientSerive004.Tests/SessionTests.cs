/*
 * Covers Winstatus and RunExe on the simulated desk, where the file locked marks the session as
 * locked and each lock action starts the helper once.
 */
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

    [Theory]
    [InlineData("LockWindows", "-lockwindow")]
    [InlineData("Logout", "-logout")]
    [InlineData("LogoutByWindow", "-logoutwindow")]
    [InlineData("ShutDown", "-shutdown")]
    [InlineData("ShutDownByWindow", "-shutdownwindow")]
    public void EachActionRunsTheHelperWithItsSwitch(string action, string expected)
    {
        // Deleting the helper first shows that each action writes RunExe.ExeFileName out again
        // before starting it.
        System.IO.File.Delete(RunExe.ExeFileName);
        typeof(RunExe).GetMethod(action).Invoke(null, null);

        Assert.True(System.IO.File.Exists(RunExe.ExeFileName));
        Assert.True(ServiceDesk.WaitFor(() => TestDesk.Has("locked"), 20));
        // One log line means one start; the line ends with the switch because the helper writes
        // the time first.
        string[] lines = TestDesk.Read("LockWin.log").Trim().Split('\n');
        Assert.Single(lines);
        Assert.EndsWith(" " + expected, lines[0]);
    }
}
