/*
 * Drives the management window FrmMain through its FrmManage: toolbar pages, the policy and
 * password pages, the language setting, and the close check that registers the credential provider
 * filter. Open builds both for user admin and shows the window; the tests close it through
 * Screen.Answering, which supplies the answer to each question and returns the messages shown.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CardLogonCommercial;
using MIREVIK.CardLogon.CardManage;
using MIREVIK.Param;
using MIREVIK.Param.Button;
using MIREVIK.Param.FormManage;
using Xunit;

public class MainTests
{
    public MainTests() => Screen.Reset();

    static FrmMain Open(out FrmManage fm)
    {
        ZENLETECParam param = new ZENLETECParam { UserName = "admin" };
        fm = new FrmManage(param);
        FrmMain main = new FrmMain(fm);
        Screen.Show(main);
        return main;
    }

    /// <summary>
    /// Toolbar buttons are pressed by calling Control's protected OnClick through reflection, which
    /// raises Click as a real press would.
    /// </summary>
    static void Press(IMToolBarButton button) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { System.EventArgs.Empty });

    /// <summary>
    /// Finds the one page of type T hosted in panel5, where FrmMain places its pages.
    /// </summary>
    static MainFormBase Page<T>(FrmMain main) => main.Controls.Find("panel5", true).Single().Controls.OfType<T>().Cast<MainFormBase>().Single();

    [Fact]
    public void EachToolbarButtonSelectsItselfAloneAndShowsItsPage()
    {
        CardReg.WriteValue(1, 0, 0);
        FrmMain main = Open(out FrmManage fm);
        Assert.Equal("Windows智能卡登录管理(通用版)", main.Text);
        var shown = new System.Collections.Generic.Dictionary<string, bool>();
        // Keeps, per page name, the last flag OnFormShow passed; by the end only three pages have
        // been reported with true.
        fm.OnFormShow += (page, config) => shown[((Form)page).Name] = config;

        // btnExit is left out since pressing it would close the window; the other seven each open
        // a page.
        var buttons = main.Controls.Find("panel2", true).Single().Controls.OfType<IMToolBarButton>().Where(b => b.Name != "btnExit").ToList();
        Assert.Equal(7, buttons.Count);
        Panel pages = (Panel)main.Controls.Find("panel5", true).Single();
        foreach (IMToolBarButton button in buttons)
        {
            Press(button);
            // After each press exactly that button is selected and exactly one page in panel5 is
            // visible, named Frm plus the button's FormType.
            Assert.Equal(new[] { button }, buttons.Where(b => b.Selected));
            Form visible = pages.Controls.OfType<Form>().Single(f => f.Visible);
            Assert.Equal("Frm" + button.FormType, visible.Name);
        }
        Assert.Equal(new[] { "FrmConfig", "FrmFileMon", "FrmLogonForm" }, shown.Where(p => p.Value).Select(p => p.Key).OrderBy(n => n));
        Screen.Answering(DialogResult.Yes, main.Close);
    }

    [Fact]
    public void ConfigPageSavesThePolicyTheServiceReads()
    {
        FrmMain main = Open(out FrmManage fm);
        fm.ShowForm(MIREVIKForms.Config);
        Form config = Page<FrmConfig>(main);
        // The selected indexes are stored as they are: index 3 and 1 read back through
        // CardReg.GetValue as (3, 1), and a fresh ZENLETECParam still has Edition 0.
        Screen.Find<ComboBox>(config, "cbOutofTime").SelectedIndex = 3;
        Screen.Find<ComboBox>(config, "cbCardLeave").SelectedIndex = 1;
        Assert.Equal(new[] { "已保存" }, Screen.Click(config, "btnSave"));

        CardReg.GetValue(out int outOfTime, out int cardLeave);
        Assert.Equal((3, 1), (outOfTime, cardLeave));
        Assert.Equal(0, new ZENLETECParam().Edition);
        Screen.Answering(DialogResult.Yes, main.Close);
    }

    [Fact]
    public void UserPageChangesThePasswordOnlyWithTheOldOneAndAMatchingRepeat()
    {
        FrmMain main = Open(out FrmManage fm);
        fm.ShowForm(MIREVIKForms.User);
        Form user = Page<FrmUser>(main);
        void Fill(string old, string pwd, string repeat)
        {
            Screen.Find<TextBox>(user, "edtOldPwd").Text = old;
            Screen.Find<TextBox>(user, "edtNewPwd").Text = pwd;
            Screen.Find<TextBox>(user, "edtRepeatPwd").Text = repeat;
        }
        // The old password is checked before the repeat, and only a right old password with
        // matching new ones changes it; afterwards a new ZENLETECParam accepts new1 and refuses
        // admin.
        Fill("wrong", "new1", "new1");
        Assert.Equal(new[] { "原密码错误" }, Screen.Click(user, "btnOK"));
        Fill("admin", "new1", "new2");
        Assert.Equal(new[] { "两次输入的新密码不一致" }, Screen.Click(user, "btnOK"));
        Fill("admin", "new1", "new1");
        Assert.Equal(new[] { "密码已修改" }, Screen.Click(user, "btnOK"));
        Screen.Answering(DialogResult.Yes, main.Close);

        ZENLETECParam next = new ZENLETECParam();
        Assert.Equal(0, next.UserLogon("admin", "admin"));
        Assert.True(next.UserLogon("admin", "new1") > 0);
    }

    [Fact]
    public void LanguageChosenOnTheInterfacePageAppliesAtTheNextStart()
    {
        FrmMain main = Open(out FrmManage fm);
        fm.ShowForm(MIREVIKForms.LogonForm);
        Form page = Page<FrmLogonForm>(main);
        // Index 1 is English; the open window keeps its Chinese title, and only forms built
        // afterwards from a new ZENLETECParam come up in English.
        Screen.Find<ComboBox>(page, "cbLanguage").SelectedIndex = 1;
        Screen.Click(page, "btnSave");
        Assert.StartsWith("Windows智能卡登录管理", main.Text);
        Screen.Answering(DialogResult.Yes, main.Close);

        ZENLETECParam param = new ZENLETECParam();
        FrmLogon logon = new FrmLogon(param);
        Screen.Show(logon);
        Assert.Equal(("RFID Logon For Windows(Professional)", "Login"), (logon.Text, Screen.Find<Button>(logon, "btnOK").Text));
        logon.Close();
        FrmMain english = new FrmMain(new FrmManage(param));
        Screen.Show(english);
        Assert.Equal("RFID Logon For Windows(Professional)", english.Text);
        // Skip(1) passes over the first message so only the English exit question is compared.
        Assert.Equal(new[] { "Exit Now?" }, Screen.Answering(DialogResult.Yes, english.Close).Skip(1));
    }

    [Fact]
    public void ClosingAsksFirstAndWarnsOrRegistersTheFilter()
    {
        const string filter = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Provider Filters\{F617AF08-2856-419F-B4E5-2889C6B71EA9}";
        Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
        // The filter key is deleted first so that finding it later proves closing the window
        // created it.
        hklm.DeleteSubKeyTree(filter, false);
        FrmMain main = Open(out _);
        // With no card bound, closing warns and then asks; answering No keeps the window open and
        // writes no filter key.
        Assert.Equal(new[] { "没有邦定卡，智能卡登录没有生效。", "是否要退出？" }, Screen.Answering(DialogResult.No, main.Close));
        Assert.True(main.Visible);
        Assert.Null(hklm.OpenSubKey(filter));

        // Once a card is bound the warning is gone, and answering Yes closes the window and
        // registers the filter with ZENLETECCredProvider as its default value.
        ServiceDesk.Rows("insert into LogonCards (CardNo, CardHolderName) values (@p0, 'Alice')", ServiceDesk.CpuCard);
        Assert.Equal(new[] { "是否要退出？" }, Screen.Answering(DialogResult.Yes, main.Close));
        Assert.False(main.Visible);
        Assert.Equal("ZENLETECCredProvider", hklm.OpenSubKey(filter).GetValue(""));
    }
}
